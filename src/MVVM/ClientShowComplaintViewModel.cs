/*
 * Loads the signed-in client's complaints from the web API into a bindable list for a page to
 * show, and holds the item the page selects. The constructor creates an empty collection and
 * starts an unawaited load, so it returns before any data arrives. Rows appear later through the
 * collection's change events. The load reads the stored user Id and bearer token, sends a GET,
 * unwraps a two-layer JSON reply and copies the inner Table rows in. Any failure, including a
 * non-success status, ends in an alert rather than an exception.
 */
using MauiApp1.Models;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text.Json;
using MauiApp1.Services;

namespace MauiApp1.MVVM
{
    public class ClientShowComplaitViewModel : BindableObject
    {
        private ObservableCollection<ComplaintInformation> _showcomplaint;
        private ComplaintInformation _selectedAcceptComplaint;





        // In your ClientShowComplaitViewModel
        public ObservableCollection<ComplaintInformation> showcomplaint

        {
            get => _showcomplaint;
            set
            {
                _showcomplaint = value;
                OnPropertyChanged(nameof(showcomplaint)); // must notify
            }
        }


        public ComplaintInformation SelectedAcceptComplaint

        {
            get => _selectedAcceptComplaint;
            set
            {

                _selectedAcceptComplaint = value;
                OnPropertyChanged(nameof(SelectedAcceptComplaint));
            }
        }

        private readonly HttpClient _httpClient = new();
        /// <summary>
        /// Read once, when the instance is built; if no token is stored, the literal "token" is
        /// sent as the bearer value.
        /// </summary>
        string token = Preferences.Get("UserToken", "token");





        public ClientShowComplaitViewModel()
        {
            showcomplaint = new ObservableCollection<ComplaintInformation>();
            LoadClientShowComplaint();

        }



        private async void LoadClientShowComplaint()
        {
            string UserID = Preferences.Get("Id", "User");
            // Escaping keeps the Id intact inside the query, e.g. "a b&c" becomes "a%20b%26c"; if
            // no Id is stored, the literal "User" is sent.
            string UserIDReady = Uri.EscapeDataString(UserID);
            string url = $"{ApiConfig.BaseUrl}/API/BindComplaintInfo";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            string urlWithParam = url + "?UserID=" + UserIDReady;

            try
            {
                var response = await _httpClient.GetAsync(urlWithParam);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    // 1. Deserialize outer wrapper
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseCleintComplaintInfo>(jsonString, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // Data carries a second JSON payload that gets its own pass; without it the
                    // list stays as it was, which right after construction means empty.
                    if (outerResponse?.Data != null)
                    {
                        // 2. Deserialize inner Data -> ApiResponseCleintComplaintInfo
                        var innerResponse = JsonSerializer.Deserialize<ApiResponseCleintComplaintInfo>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // A missing Table also leaves the old rows; otherwise rows are replaced in
                        // place, so bindings keep the same collection instance.
                        if (innerResponse?.Table != null)
                        {
                            // Clear existing collection to avoid duplicates
                            showcomplaint.Clear();

                            // Add each item to the ObservableCollection
                            foreach (var category in innerResponse.Table)
                            {
                                showcomplaint.Add(category);
                            }
                        }
                    }
                }
                else
                {
                    // Thrown only to reach the catch below, e.g. a 401 yields the alert "Error
                    // fetching complaints: API Error: Unauthorized".
                    throw new Exception($"API Error: {response.StatusCode}");
                }


            }

            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching complaints: " + ex.Message, "OK");
            }
        }



    }
}
