/*
 * Fetches the client's solved complaints from the web API into a bindable list and holds the item
 * a page selects. The constructor sets an empty collection and starts an unawaited load, so it
 * returns before any rows exist. Rows arrive later through the collection's change events. The
 * load sends the stored user Id with a bearer token, unwraps a two-layer JSON reply and copies the
 * inner Table rows in. Any failure shows an alert and leaves the list as it was.
 */
using MauiApp1.Models;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text.Json;
using MauiApp1.Services;

namespace MauiApp1.MVVM
{
    public class ClientViewFeedbackViewModel : BindableObject
    {
        private ObservableCollection<EnggAcceptComplaint> _Acceptcomplaint;
        private EnggAcceptComplaint _selectedAcceptComplaint;





        // In your ClientViewFeedbackViewModel
        public ObservableCollection<EnggAcceptComplaint> Acceptcomplaint

        {
            get => _Acceptcomplaint;
            set
            {
                _Acceptcomplaint = value;
                OnPropertyChanged(nameof(Acceptcomplaint)); // must notify
            }
        }


        public EnggAcceptComplaint SelectedAcceptComplaint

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
        /// Read once at construction; with no stored token, the literal "token" is sent as the
        /// bearer value.
        /// </summary>
        string token = Preferences.Get("UserToken", "token");





        public ClientViewFeedbackViewModel()
        {
            Acceptcomplaint = new ObservableCollection<EnggAcceptComplaint>();
            LoadEnggAcceptComplaint();

        }



        private async void LoadEnggAcceptComplaint()
        {
            string UserID = Preferences.Get("Id", "User");
            string url = $"{ApiConfig.BaseUrl}/API/BindSolvedComplaintforFeedback";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The Id is appended as stored, e.g. Id 42 gives
            // .../BindSolvedComplaintforFeedback?UserID=42; with no stored Id, the literal "User"
            // is sent.
            string urlWithParam = url + "?UserID=" + UserID;

            try
            {
                var response = await _httpClient.GetAsync(urlWithParam);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    // 1. Deserialize outer wrapper
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseEnggAcceptComplaint>(jsonString, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // Data holds a second JSON payload that is deserialized on its own; if it is
                    // absent, nothing changes.
                    if (outerResponse?.Data != null)
                    {
                        // 2. Deserialize inner Data -> ApiResponseEnggAcceptComplaint
                        var innerResponse = JsonSerializer.Deserialize<ApiResponseEnggAcceptComplaint>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // A null Table keeps the current rows; otherwise the collection is cleared
                        // and refilled in place, so bound views stay attached to the same
                        // instance.
                        if (innerResponse?.Table != null)
                        {
                            // Clear existing collection to avoid duplicates
                            Acceptcomplaint.Clear();

                            // Add each item to the ObservableCollection
                            foreach (var category in innerResponse.Table)
                            {
                                Acceptcomplaint.Add(category);
                            }
                        }
                    }
                }
                else
                {
                    // Routed into the catch below, e.g. a 500 shows "Error fetching solved
                    // complaints: API Error: InternalServerError".
                    throw new Exception($"API Error: {response.StatusCode}");
                }


            }

            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching solved complaints: " + ex.Message, "OK");
            }
        }



    }
}
