/*
 * Posts a client's 1–5 rating and remarks for one complaint as JSON to SaveComplaintFeedback with
 * the stored bearer token. The complaint ID comes from the ComplaintID preference as it stood when
 * the page was created, so that preference must be set before construction. Success alerts and
 * opens a new ClientMainPage; an error status or an exception leaves the message in ResultLabel.
 */
using MauiApp1.Models;
using MauiApp1.Services;
using Newtonsoft.Json;
using System.Text;

namespace MauiApp1.Client
{
    public partial class ClientFeedback : ContentPage
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Field initializers run before the constructor, so this value is fixed for the page's
        /// lifetime and also feeds ComplaintLabel.
        /// </summary>
        string ComplaintId = Preferences.Get("ComplaintID", "");

        public ClientFeedback()
        {
            InitializeComponent();
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            string UserName = Preferences.Get("UserName", "User");
            _httpClient = new HttpClient();
            Logininfo.Text = "Welcome, " + UserName + "!";
            ComplaintLabel.Text = $"Feedback for Complaint No. {ComplaintId}";
        }

        /// <summary>
        /// Only pushes a new ClientMainPage onto the stack; nothing stored is cleared.
        /// </summary>
        private async void Button_Logout_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientMainPage());
        }

        private async void SubmitFeedback_Clicked(object sender, EventArgs e)
        {
            string Remarks = EditorRemarks.Text?.Trim();
            // Fractions pass, so "4.5" is accepted, while "0" or "6" stop here before the remarks
            // are checked.
            if (!double.TryParse(EntryRating.Text, out double rating) || rating < 1 || rating > 5)
            {
                ResultLabel.Text = "Please enter a rating from 1 to 5.";
                return;
            }
            if (string.IsNullOrWhiteSpace(Remarks))
            {
                ResultLabel.Text = "Please enter your remarks.";
                return;
            }

            try
            {
                var content = new StringContent(
                    JsonConvert.SerializeObject(new ComplaintFeedback { ComplaintId = ComplaintId, rating = rating, Remarks = Remarks }),
                    Encoding.UTF8,
                    "application/json");
                string accessToken = Preferences.Get("UserToken", "token");
                // Reassigned on every submit, so each request carries the token stored at that
                // moment.
                _httpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
                var response = await _httpClient.PostAsync($"{ApiConfig.BaseUrl}/API/SaveComplaintFeedback", content);
                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Success", "Thank you for your feedback.", "OK");
                    await Navigation.PushAsync(new ClientMainPage());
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
