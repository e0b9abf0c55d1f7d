/*
 * Lists complaints an engineer may accept; tapping one asks for confirmation, and on Yes
 * CallApiAsync sends AcceptComplaint with the complaint ID and the engineer's Id preference.
 * Success alerts and opens enggDashboard; an error status or an exception is shown in an alert
 * instead of a label.
 */
using MauiApp1.Models;
using MauiApp1.Services;

namespace MauiApp1.engg
{
    public partial class enggReceviedComplaint : ContentPage
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Read once at page creation and set on the client before each request.
        /// </summary>
        string token = Preferences.Get("UserToken", "token");

        public enggReceviedComplaint()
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

        private async void enggrec_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var tappedComplaint = e.Item as EnggAcceptComplaint;
            if (tappedComplaint == null)
                return;
            bool confirm = await Application.Current.MainPage.DisplayAlert(
                "Confirmation",
                "Do you want to accept this complaint?",
                "Yes",
                "No"
            );
            if (confirm)
            {
                // Awaited, so the selection is cleared only after the request and its alert
                // finish.
                await CallApiAsync(tappedComplaint.ComplaintID);
            }
            // Deselect the tapped item
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Reports every outcome by alert; exceptions from the request or from reading the reply
        /// are caught here.
        /// </summary>
        public async Task CallApiAsync(int Id)
        {
            string EnggID = Preferences.Get("Id", "User");
            // Accepting complaint 7 as engineer 2 gives AcceptComplaint?ComplaintID=7&EnggID=2;
            // the engineer ID is escaped because the preference holds a string.
            string url = $"{ApiConfig.BaseUrl}/API/AcceptComplaint?ComplaintID={Id}&EnggID={Uri.EscapeDataString(EnggID)}";
            _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            try
            {
                var response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Success", $"Complaint No. {Id} accepted.", "OK");
                    await Navigation.PushAsync(new enggDashboard());
                }
                else
                {
                    // The response body is shown as the reason, after a line break.
                    var errorMessage = await response.Content.ReadAsStringAsync();
                    await DisplayAlert("Error", $"Failed to accept the complaint.\n{errorMessage}", "OK");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Exception", ex.Message, "OK");
            }
        }
    }
}
