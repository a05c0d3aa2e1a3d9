using System.Windows;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for DiamondWindow.xaml
    /// </summary>
    public partial class DiamondWindow : Window
    {
        /// <summary>
        /// User's choice of purchasing the diamond information
        /// </summary>
        public bool IsAccept { get; set; }

        /// <summary>
        /// Initialize the window and sets its default properties
        /// </summary>
        public DiamondWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Closing the window by its frame leaves this false, so anything but Accept counts as
            // declining.
            IsAccept = false;
        }

        /// <summary>
        /// Set if purchase accepted is true.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            IsAccept = true;
            // Setting DialogResult closes the window; this only works when shown with ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// Set if purchase accepted is false.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            IsAccept = false;
            // Reject also ends ShowDialog with false, so callers may read either this or IsAccept.
            DialogResult = false;
        }
    }
}
