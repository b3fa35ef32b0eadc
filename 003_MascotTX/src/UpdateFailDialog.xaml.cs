using System;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// The UpdateFailDialog xaml
/// </summary>
namespace Mascot_TX
{
    /// <summary>
    /// Interaction logic for UpdateFailDialog.xaml
    /// </summary>
    public partial class UpdateFailDialog : Window
    {
        /// <summary>
        /// The UpdateFailDialog constructer
        /// </summary>
        public UpdateFailDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the BTN_Click event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void BTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Buttons are told apart by their x:Name from the XAML, so renaming either button
                // there makes its click do nothing.
                Button clickBn = sender as Button;

                /// If Retry_BTN was clicked, then flag for update again, hide this subwindow
                if(clickBn.Name == "Retry_BTN")
                {
                    // Hide rather than Close keeps this dialog reusable, since a closed WPF window
                    // cannot be shown again. If the update call throws, the dialog stays open and
                    // the error is only logged.
                    MainWindow.tempMainWindow.ManualUpdateStart();
                    this.Hide();
                }
                /// If Cancel_BTN was clicked, then hide this subwindow
                else if(clickBn.Name == "Cancel_BTN")
                {
                    this.Hide();
                }
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }

        }
    }
}
