/*
 * Admin page code-behind that greets the saved user name on load and, when its logout button is
 * clicked, pushes the admin dashboard onto the navigation stack.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using MauiApp1.MVVM;
using System.Net.Http;

namespace MauiApp1.admin
{
    public partial class ForwardComplaint : ContentPage
    {
        private readonly HttpClient _httpClient;

        public ForwardComplaint()
        {
            InitializeComponent();
            _httpClient = new HttpClient();
            var userID = Preferences.Get("Id", "User");
            var userName = Preferences.Get("UserName", "User");
            // Shows "User" when no user name has been saved in preferences.
            Logininfo.Text = $"Welcome, {userName}!";
        }

        private async void Button_Logout_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AdminDashboard());
        }
    }
}
