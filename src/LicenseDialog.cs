using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Asks for a licence key, stores a valid one and refuses any other.
    /// </summary>
    internal sealed class LicenseDialog
    {
        /// <summary>Shows the key window; true when a valid key was entered.</summary>
        internal bool RequestLicenseKey()
        {
            var keyBox = new TextBox { MinWidth = 360, Margin = new Thickness(8) };
            var registerButton = new Button { Content = "Register", IsDefault = true, Margin = new Thickness(8) };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = "Licence key:", Margin = new Thickness(8, 8, 8, 0) });
            panel.Children.Add(keyBox);
            panel.Children.Add(registerButton);
            var window = new Window { Title = "Register", Content = panel, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            registerButton.Click += (sender, e) =>
            {
                if (TryRegister(keyBox.Text))
                {
                    window.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(window, "This licence key is not valid.", "Register", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            };
            return window.ShowDialog() == true;
        }

        /// <summary>Stores a valid key at CommonKeyFilePath; an invalid one is refused.</summary>
        internal bool TryRegister(string key)
        {
            key = key.Trim();
            if (!AppLifecycle.IsValidKey(key))
            {
                return false;
            }
            Directory.CreateDirectory(AppSettings.CommonPath);
            File.WriteAllText(AppSettings.CommonKeyFilePath, key);
            AppLifecycle.IsRegistered = true;
            return true;
        }
    }
}
