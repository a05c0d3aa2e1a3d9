using System.Reflection;
using System.Windows;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            // The version is the one the build stamps on this assembly.
            versionLbl.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
