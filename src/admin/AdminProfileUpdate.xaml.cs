/*
 * Lets a signed-in admin change their password. The constructor reads saved preferences to greet
 * the user and fill the email field. The update handler checks that the two entries match, posts
 * the new password with the saved Id to the API, and on success pushes a new dashboard page.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using MauiApp1.Services;

namespace MauiApp1.admin;

public partial class AdminProfileUpdate : ContentPage
{
    private readonly HttpClient _httpClient;
    public AdminProfileUpdate()
	{
		InitializeComponent();
        _httpClient = new HttpClient();
        var Id = Preferences.Get("Id", "User");
        var UserName = Preferences.Get("UserName", "User");
        Logininfo.Text = $"Welcome, {UserName}!";
        // Preferences.Get returns its default "User" when the key is absent, so the field shows
        // "User" if no email was saved.
        EntryEmailID.Text = Preferences.Get("Email", "User");
    }


    private async void Button_Logout_Clicked(object sender, EventArgs e)
    {

        await Navigation.PushAsync(new AdminDashboard());
    }

    private async void UpdateClientPassword_Clicked(object sender, EventArgs e)
    {
        var Id = Preferences.Get("Id", "User");
        var pass = EntryPasword.Text?.Trim() ?? "";
        var cpass = EntryConfirmPasword.Text?.Trim() ?? "";

        // Trimmed input is compared, so whitespace-only entries count as empty, and "abc" against
        // "abd" stops here with no request sent.
        if (pass == "" || pass != cpass)
        {
            await DisplayAlert("Success", "Please enter both Password and Confirm password should be Same.", "OK");
            return;
        }
        try
        {
            string url = $"{ApiConfig.BaseUrl}/API/UpdateClientLogin";

            HttpResponseMessage response = await _httpClient.PostAsJsonAsync(url, new { CleintID = Id, CPassword = cpass });

            if (response.IsSuccessStatusCode)
            {
                string responseContent = await response.Content.ReadAsStringAsync();
                using var document = JsonDocument.Parse(responseContent);
                // GetProperty and GetInt32 throw if "data" is missing or not a number, so a 2xx
                // reply with an unexpected body lands in the catch below.
                var result = document.RootElement.GetProperty("data");
                var empid = result.GetInt32();
                await DisplayAlert("Success", "Your Password update successfully!.", "OK");
                await Navigation.PushAsync(new AdminDashboard());
            }
            else
            {
                await DisplayAlert("Error", await response.Content.ReadAsStringAsync(), "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Success", ex.Message??"", "OK");
        }
    }

}
