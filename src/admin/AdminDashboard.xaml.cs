using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace MauiApp1.admin
{
    public partial class AdminDashboard : ContentPage
    {
        public AdminDashboard()
        {
            InitializeComponent();

            string userId = Preferences.Get("Id", "User");
            // The greeting is set only here, so a name changed later appears only on a new
            // dashboard; with no saved name it reads "Welcome, User!".
            string userName = Preferences.Get("UserName", "User");
            WelcomeLabel.Text = $"Welcome, {userName}!";

            // ✅ Hide back button
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        }

        protected override bool OnBackButtonPressed()
        {
            // ✅ Prevent Android back button from navigating back
            return true; // returning true disables back action
        }

        private async void ComplaintAction_Clicked(object sender, EventArgs e)
        {
           
        }

        private async void ProfileUpdate_Clicked(object sender, EventArgs e)
        {
            // Navigate to profile update page
            await Navigation.PushAsync(new AdminProfileUpdate());
        }

        /// <summary>
        /// Clear removes every stored preference, not just login keys, and replacing MainPage drops
        /// the navigation stack so back cannot return here.
        /// </summary>
        private void Logout_Clicked(object sender, EventArgs e)
        {
            // Clear saved login
            Preferences.Clear();

            // Navigate back to login page
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        private async void ForwardComplaint_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ForwardComplaint());
        }

    }
}
