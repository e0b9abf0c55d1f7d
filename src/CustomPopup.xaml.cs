/*
 * Shows a popup whose label holds the message passed to the constructor; the OK handler closes it.
 */
using CommunityToolkit.Maui.Views;

namespace MauiApp1
{
    public partial class CustomPopup : Popup
    {
        public CustomPopup(string message)
        {
            InitializeComponent();
            MessageLabel.Text = message;
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            Close();
        }
    }
}
