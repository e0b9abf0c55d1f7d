/*
 * Lets a logged-in client change their password. The constructor greets the user and fills the
 * email field from stored preferences, and hides the back controls. The update handler checks that
 * the two password entries match. It then posts them with the stored bearer token and reports the
 * server's answer. On success, and on logout, it pushes ClientMainPage.
 */
using System;
using System.Net.Http.Json;
using System.Text.Json;
using MauiApp1.Services;

namespace MauiApp1.Client;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClientProfileUpdate : ContentPage
{

    private readonly HttpClient _httpClient;
    /// <summary>
    /// Read once when the page is built, so a token saved later is not seen by this instance; it
    /// falls back to "token" if none is stored.
    /// </summary>
    string token = Preferences.Get("UserToken", "token");
    public ClientProfileUpdate()
    {
        InitializeComponent();
        // Hides back navigation in both Shell and NavigationPage hosts, leaving the page's own
        // buttons as the way out.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, false);
        _httpClient = new HttpClient();

        string Id = Preferences.Get("Id", "User");
        string UserName = Preferences.Get("UserName", "User");
        Logininfo.Text = "Welcome, " + UserName + "!";
        EntryEmailID.Text = Preferences.Get("Email", "User");
    }
    private async void Button_Logout_Clicked(object sender, EventArgs e)
    {
        // Pushes a new ClientMainPage onto the stack instead of popping this page.
        await Navigation.PushAsync(new ClientMainPage());
    }
    private async void UpdateClientPassword_Clicked(object sender, EventArgs e)
    {
        string Id = Preferences.Get("Id", "User");
        string CPassword = EntryPasword.Text?.Trim() ?? "";
        string CPasswordConfirm = EntryConfirmPasword.Text?.Trim() ?? "";

        // Both entries are trimmed first, so "abc " and "abc" match and pass; an empty or
        // mismatched entry shows an alert and returns before any request.
        if(CPassword == "" || CPassword != CPasswordConfirm)
        {
            await DisplayAlert("Success", "Please enter both Password and Confirm password should be Same.", "OK");
            return;
        }

        try
        {
            string url = $"{ApiConfig.BaseUrl}/API/UpdateClientLogin";


            _httpClient.DefaultRequestHeaders.Authorization =
                                   new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(
                      new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json")
            );
            // The anonymous object serializes to JSON with the property names CleintID and
            // CPassword exactly as written.
            var response = await _httpClient.PostAsJsonAsync(url, new { CleintID = Id, CPassword = CPasswordConfirm });
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                using var result = JsonDocument.Parse(content);
                await DisplayAlert("Success", "Your Password update successfully!.", "OK");
                await Navigation.PushAsync(new ClientMainPage());
            }
            else
            {
                // On a non-success status, the raw response body is shown as the alert text.
                await DisplayAlert("Error", await response.Content.ReadAsStringAsync(), "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Success", ex.Message, "OK");
        }

    }
}
