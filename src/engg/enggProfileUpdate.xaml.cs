/*
 * Sends an engineer's chosen category and optional firm to UpdateEnggProfile as GET query
 * parameters with the bearer token, then reports the category name the API returns. The reply's
 * data field holds a JSON string, so it is parsed twice: first the outer object, then its Data
 * into rows, the first of which gives the name.
 */
using MauiApp1.Models;
using MauiApp1.Services;
using System.Text.Json;

namespace MauiApp1.engg
{
    public partial class enggProfileUpdate : ContentPage
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Read once when the page is created; a token saved later is not used by this page.
        /// </summary>
        string token = Preferences.Get("UserToken", "token");

        public enggProfileUpdate()
        {
            InitializeComponent();
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            string UserName = Preferences.Get("UserName", "User");
            _httpClient = new HttpClient();
            Logininfo.Text = "Welcome, " + UserName + "!";
        }

        private async void Button_Logout_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new enggDashboard());
        }

        private async void UpdateEnggProfile_Clicked(object sender, EventArgs e)
        {
            var selectedCategory = categoryPicker.SelectedItem as ComplaintCategory;
            if (selectedCategory == null)
            {
                ResultLabel.Text = "Please select a category.";
                return;
            }
            // No firm selected sends FirmID=0; a category is required, so its absence stops before
            // any request.
            int firmId = (firmPicker.SelectedItem as FirmName)?.Id ?? 0;
            string EnggID = Preferences.Get("Id", "User");
            // For engineer 2, category 9 and no firm this ends in ?EnggID=2&CategoryID=9&FirmID=0.
            string url = $"{ApiConfig.BaseUrl}/API/UpdateEnggProfile?EnggID={Uri.EscapeDataString(EnggID)}&CategoryID={selectedCategory.CategoryID}&FirmID={firmId}";
            _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            try
            {
                var response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseEnggUpdate>(jsonString,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    // An empty or missing Table makes profile null, and the alert then shows no
                    // category name instead of failing; a null outer object throws and lands in
                    // the catch.
                    var profile = JsonSerializer.Deserialize<ApiResponseEnggUpdate>(outerResponse.Data,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true })?.Table?.FirstOrDefault();
                    await DisplayAlert("Success", $"Your profile now serves {profile?.CategoryName}.", "OK");
                    await Navigation.PushAsync(new enggDashboard());
                }
                else
                {
                    ResultLabel.Text = "Error: " + await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                ResultLabel.Text = "Error: " + ex.Message;
            }
        }
    }
}
