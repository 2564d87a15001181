/*
 * Derives the company address, then runs the WPF application with the main window.
 */
using System;
using System.Windows;

namespace App
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            AppSettings.CompanyUrl = new Uri(AppSettings.xmlFileUrl).GetLeftPart(UriPartial.Authority);
            new Application().Run(new MainWindow());
        }
    }
}
