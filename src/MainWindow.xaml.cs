/*
 * Main window that binds itself to the shared view model and runs the update, ffmpeg and licensing
 * startup steps during construction. It then defers the app's start call until the window has
 * loaded. On closing, it asks for confirmation when any listed video shows a percentage in its
 * status, and cancels current downloads unless the user chose to keep the window open.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using YouViewer;

namespace App
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow
    {
        #region Constructor, properties, event-handlers

        /// <summary>
        /// Static, so every window instance binds to the same object returned by GetInstance.
        /// </summary>
        internal static MainViewModel ViewModel = MainViewModel.GetInstance();

        public MainWindow()
        {
            // Any exception from component setup or the startup steps is swallowed, so the window
            // is still created and the remaining steps in the block are skipped.
            try
            {
                InitializeComponent();
                ServicePointManager.DefaultConnectionLimit = AppSettings.DefaultConnectionLimit;
                DataContext = ViewModel;

                StartupTasks.UpdateCheck();
                StartupTasks.UpdateFfmpeg();
                AppLifecycle.InitLicensing();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the button's own context menu directly below it on a normal click.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            bool downloadRunning = false;

            foreach (VideoInfoViewModel video in ViewModel.VideoList)
            {
                // A percent sign in the status text is the only indication of a running download.
                if (video.DownloadStatus.Contains("%"))
                {
                    downloadRunning = true;
                    break;
                }
            }

            if (downloadRunning)
            {
                    MessageBoxResult result = MessageBox.Show(Properties.Resources.cancel_downloads_text, Properties.Resources.cancel_downloads_title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No)
                    {
                        // Cancelling the close also skips the download cancellation below.
                        e.Cancel = true;
                        return;
                    }
            }

            // Reached when no download is running or the user answered Yes.
            FormatStringHelper.CancelCurrentDownloads();
        }
        #endregion


        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Threading.Dispatcher myDispatch = Dispatcher;
            // Queued at Loaded priority so the start call runs after the current layout and load
            // work.
            myDispatch.BeginInvoke(new Action(() => AppLifecycle.AttemptStart()), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void btnRegisterLicenseClick(object sender, RoutedEventArgs e)
        {
            LicenseDialog keyregister = new LicenseDialog();
            keyregister.RequestLicenseKey();
            // Marks the routed event handled so parent elements do not react to the same click.
            e.Handled = true;
        }
    }
}
