/*
 * Engineer home page that greets the stored user name, blocks every back route, and pushes
 * complaint or profile pages onto the navigation stack; logout wipes stored preferences and swaps
 * in a fresh login root.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace MauiApp1.engg
{
    public partial class enggDashboard : ContentPage
    {
        public enggDashboard()
        {
            InitializeComponent();

            // Hidden under both Shell and NavigationPage, so no back arrow appears whichever
            // container hosts the page.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            string id = Preferences.Get("Id", "User");
            // Shows "Welcome, User!" when no name was saved.
            string name = Preferences.Get("UserName", "User");

            WelcomeLabel.Text = $"Welcome, {name}!";
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        }

        /// <summary>
        /// Returning true swallows the hardware back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true; // Disable back button
        }
        private async void AcceptComplaint_Clicked(object sender, EventArgs e)
        {            
            await Navigation.PushAsync(new enggReceviedComplaint());

        }
        private async void ComplaintAction_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new enggInProgressComplaint());
        }

        private async void ProfileUpdate_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new enggProfileUpdate());
        }
        private void Logout_Clicked(object sender, EventArgs e)
        {
            // Clears every saved key, not only login data.
            Preferences.Clear();
            // Replacing MainPage discards the whole navigation stack, so nothing can navigate back
            // here.
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

    }
}
