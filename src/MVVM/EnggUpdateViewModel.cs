/*
 * Loads two dropdown lists, complaint categories and firms, from the API as soon as the view model
 * is constructed, and exposes each as a bindable collection with a selected item. Both loaders
 * share one HttpClient and the bearer token read from preferences. Each loader unwraps a doubly
 * encoded response: an outer object whose Data string is itself JSON holding a Table array. A
 * failure in either load is shown as an alert on the main page.
 */
using MauiApp1.Models;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text.Json;
using MauiApp1.Services;

namespace MauiApp1.MVVM
{
    public class EnggUpdateViewModel : BindableObject
        {
        private ObservableCollection<ComplaintCategory> _categories;
        /// <summary>
        /// Replaced wholesale after a successful load, so bindings pick up the new instance through
        /// the PropertyChanged raised by this setter.
        /// </summary>
        public ObservableCollection<ComplaintCategory> Categories
        {
            get => _categories;
            set { _categories = value; OnPropertyChanged(nameof(Categories)); }
        }

        private ComplaintCategory _selectedCategory;
        public ComplaintCategory SelectedCategory
        {
            get => _selectedCategory; set { _selectedCategory = value; OnPropertyChanged(nameof(SelectedCategory)); }
        }

        /// <summary>
        /// Shared by both loaders, and each rewrites its default headers before requesting, so
        /// header changes made by one apply to the other's later requests.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Read once when the object is created; if no UserToken was stored, the literal default
        /// "token" is sent as the bearer value.
        /// </summary>
        private string token = Preferences.Get("UserToken", "token");

        /// <summary>
        /// Sets empty collections before starting each load so bindings have something to show;
        /// both loads are async void, so the constructor returns without waiting and their results
        /// arrive later through the property setters.
        /// </summary>
        public EnggUpdateViewModel()
            {
            Categories = new ObservableCollection<ComplaintCategory>();
            // Runs synchronously up to its first await, so its header setup finishes before
            // LoadFirmName starts.
            LoadComplaintCategories();


            FirmName = new ObservableCollection<FirmName>();
            LoadFirmName();

            }

        /// <summary>
        /// Catches every exception from the request, the status check and the parsing, and shows it
        /// as an alert, because an async void method has no caller to receive them.
        /// </summary>
        private async void LoadComplaintCategories()
            {
            var apiUrl = $"{ApiConfig.BaseUrl}/API/BindComplaintCategory";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
                {
                var response = await _httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                    {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    // The payload is JSON inside JSON, e.g.
                    // {"Data":"{\"Table\":[{\"CategoryID\":3,\"CategoryName\":\"Power\"}]}"}; this
                    // first pass yields only the Data string, and the second pass turns that into
                    // the Table list.
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseCategory>(jsonString,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // A missing Data leaves Categories as it was, with no alert.
                    if (outerResponse?.Data != null)
                        {
                            var complaintCategory = JsonSerializer.Deserialize<ApiResponseCategory>(outerResponse.Data,
                                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                        // Update observable collection
                        Categories = new ObservableCollection<ComplaintCategory>(complaintCategory?.Table ?? new List<ComplaintCategory>());
                        }
                    }
                else
                    {
                    // Thrown only to reach the catch below, so a non-success status is reported
                    // the same way as a network or parse failure, e.g. "API Error: Unauthorized".
                    throw new Exception($"API Error: {response.StatusCode}");
                    }
                }
            catch (Exception ex)
                {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching complaint categories: " + ex.Message, "OK");
                }


            }

        /// <summary>
        /// Named the same as the model type, so code in this class writes Models.FirmName when it
        /// means the type.
        /// </summary>
        private ObservableCollection<FirmName> _firmName;
        public ObservableCollection<FirmName> FirmName
        {
            get => _firmName;
            set
                {
                _firmName = value;
                OnPropertyChanged(nameof(FirmName));
                }
        }
        private FirmName _selectedFirmName;
        public FirmName SelectedFirmName
        {
            get => _selectedFirmName;
            set
                {
                _selectedFirmName = value;
                OnPropertyChanged(nameof(SelectedFirmName));
                }
        }




        /// <summary>
        /// Same flow as LoadComplaintCategories, against the firm dropdown endpoint, filling
        /// FirmName instead.
        /// </summary>
        private async void LoadFirmName()
            {
            var apiUrl = $"{ApiConfig.BaseUrl}/API/GetFirmDropdown";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Clears Accept before adding, so the json entry that LoadComplaintCategories added on
            // the shared client is not listed twice.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
                {
                var response = await _httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                    {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    var outerResponse = JsonSerializer.Deserialize<OuterResponseFirmName>(jsonString,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    if (outerResponse?.Data != null)
                        {
                            // This local shadows the FirmName property, which is why the
                            // assignment below goes through this.FirmName.
                            var FirmName = JsonSerializer.Deserialize<ApiResponseFirmName>(outerResponse.Data,
                                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                        // Update observable collection
                        this.FirmName = new ObservableCollection<Models.FirmName>(FirmName?.Table ?? new List<Models.FirmName>());
                        }
                    }
                else
                    {
                    throw new Exception($"API Error: {response.StatusCode}");
                    }
                }
            catch (Exception ex)
                {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching firms: " + ex.Message, "OK");
                }
            }


        }


}
