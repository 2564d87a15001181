// Stand-in for MahApps.Metro (not served by NuGet here): only the MetroWindow the main window
// derives from, a plain WPF Window, mapped to the controls XML namespace the XAML uses.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
