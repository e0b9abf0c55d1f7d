/*
 * Loads the pending complaints for the stored user from the API when constructed and exposes them
 * as a bindable collection with a selected complaint. The response is an outer object whose Data
 * string holds JSON with a Table array, parsed in two passes. The items are copied into the
 * existing collection rather than replacing it. Any failure is shown as an alert on the main page.
 */
using MauiApp1.Models;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Nodes;
using MauiApp1.Services;

namespace MauiApp1.MVVM
{
    public class ForwardComplaintViewModel : BindableObject
    {
        private ObservableCollection<ForwardComplaint> _ForwardComplaint;
        public ObservableCollection<ForwardComplaint> ForwardComplaint
        {
            get => _ForwardComplaint;
            set { _ForwardComplaint = value; OnPropertyChanged(nameof(ForwardComplaint)); }
        }

        private ForwardComplaint _selectedForwardComplaint;
        public ForwardComplaint SelectedForwardComplaint
        {
            get => _selectedForwardComplaint; set { _selectedForwardComplaint = value; OnPropertyChanged(nameof(SelectedForwardComplaint)); }
        }

        private readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Read once at construction; without a stored UserToken the literal "token" is sent as the
        /// bearer value.
        /// </summary>
        private string token = Preferences.Get("UserToken", "token");

        public ForwardComplaintViewModel()
        {
            // Created once here; later loads only clear and refill this instance, so this setter's
            // PropertyChanged fires just this once.
            ForwardComplaint = new ObservableCollection<ForwardComplaint>();
            LoadForwardComplaint();

        }

        private async void LoadForwardComplaint()
        {
            // If no Id preference exists, the literal default "User" is sent as the user ID.
            string userid = Preferences.Get("Id", "User");
            var apiUrl = $"{ApiConfig.BaseUrl}/API/BindPendingComplaintGrid";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The ID is appended without encoding, e.g. Id 42 gives
            // .../API/BindPendingComplaintGrid?UserID=42.
            var url = apiUrl + "?UserID=" + userid;

            try
            {
                var response = await _httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseForwardComplaint>(
                      jsonString,
                      new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    if (outerResponse?.Data != null)
                    {
                        // Deserialize Data (inner JSON string) -> ApiResponse
                        var complaintResponse = JsonSerializer.Deserialize<ApiResponseForwardComplaint>(
                                     outerResponse.Data,
                                                  new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                        // A null Table leaves the current items in place; otherwise each item is
                        // added in turn, and each Add raises its own collection change
                        // notification.
                        if (complaintResponse?.Table != null)
                        {
                            ForwardComplaint.Clear();
                            foreach (var complaint in complaintResponse.Table)
                            {
                                ForwardComplaint.Add(complaint);
                            }
                        }
                    }
                }
                else
                {
                    // Routes a non-success status into the catch below so it gets the same alert
                    // as other failures.
                    throw new Exception($"API Error: {response.StatusCode}");

                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching pending complaints: " + ex.Message, "OK");
            }
        }

    }
}
