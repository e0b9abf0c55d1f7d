/*
 * Lists an engineer's in-progress complaints; tapping one asks whether to mark it solved and, on
 * Yes, stores its ID in the ComplaintID preference and opens enggComplaintSolved.
 */
using MauiApp1.Models;

namespace MauiApp1.engg
{
    public partial class enggInProgressComplaint : ContentPage
    {
        public enggInProgressComplaint()
        {
            InitializeComponent();
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            string UserName = Preferences.Get("UserName", "User");
            Logininfo.Text = "Welcome, " + UserName + "!";
        }

        private async void Button_Logout_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new enggDashboard());
        }

        /// <summary>
        /// A null item, or one that is not an EnggAcceptComplaint, returns before the selection is
        /// cleared.
        /// </summary>
        private async void enggInProgress_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Check if any item is tapped
            if (e.Item == null)
                return;

            // Get the tapped complaint item
            var tappedComplaint = e.Item as EnggAcceptComplaint;

            // Ensure the tapped item is valid
            if (tappedComplaint == null)
                return;
            // Asked through Application.Current.MainPage; answering No only clears the selection.
            var result = await Application.Current.MainPage.DisplayAlert("Confirmation", "Do you want to mark the complaint as 'Solved'?", "Yes", "No");
            if (result)
            {
                // Stored before the next page is constructed, so a page that reads ComplaintID at
                // construction sees this complaint.
                Preferences.Set("ComplaintID", Convert.ToString(tappedComplaint.ComplaintID));
                await Navigation.PushAsync(new enggComplaintSolved());
            }

            // Deselect the item to avoid issues
            ((ListView)sender).SelectedItem = null;
        }
    }
}
