/*
 * Supplies two dropdown sources for a complaint form, complaint categories and firms, each with a
 * bindable selected item. The constructor starts both loads without awaiting them, one after the
 * other, on one shared HttpClient. Both requests can be in flight at once, and either may finish
 * first. Each load unwraps a two-layer JSON reply and then swaps in a fresh collection through the
 * property setter. The setter raises PropertyChanged, so bound pickers rebind to the new list.
 * Failures surface only as alerts naming the list that failed.
 */
using MauiApp1.Models;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Text.Json;
using MauiApp1.Services;

namespace MauiApp1.MVVM
{
    public class ComplaintViewModel : BindableObject
    {
        private ObservableCollection<ComplaintCategory> _categories;
        private ComplaintCategory _selectedCategory;
        private ObservableCollection<FirmName> _firmName;
        private FirmName _selectedFirmName;

        // In your ComplaintViewModel
        public ObservableCollection<ComplaintCategory> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories)); // must notify
            }
        }

        public ComplaintCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        private readonly HttpClient _httpClient = new();
        /// <summary>
        /// Read once at construction; with no stored token, the literal "token" is sent as the
        /// bearer value.
        /// </summary>
        string token = Preferences.Get("UserToken", "token");





        public ComplaintViewModel()
        {
            Categories = new ObservableCollection<ComplaintCategory>();
            LoadComplaintCategories();

            // Assigned after the category load has already started; bindings to FirmName see an
            // empty list until the firm reply arrives.
            FirmName = new ObservableCollection<FirmName>();
            LoadFirmName();
        }

        

        /// <summary>
        /// Runs fire-and-forget from the constructor; nothing awaits it, so every exception has to
        /// be caught inside.
        /// </summary>
        private async void LoadComplaintCategories()
        {
            string url = $"{ApiConfig.BaseUrl}/API/BindComplaintCategory";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            

            try
            {
                var response = await _httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    // 1. Deserialize outer wrapper
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseCategory>(jsonString, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // A reply without Data leaves the current category list, which is empty at
                    // first, in place.
                    if (outerResponse?.Data != null)
                    {
                        // 2. Deserialize inner Data -> ApiResponseCategory
                        var innerResponse = JsonSerializer.Deserialize<ApiResponseCategory>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // The whole collection is replaced rather than filled in place; a null
                        // Table gives an empty list, so a reply without rows empties the category
                        // choices.
                        Categories = new ObservableCollection<ComplaintCategory>(innerResponse?.Table ?? new List<ComplaintCategory>());
                    }
                }
                else
                {
                    // Sent to the catch below, e.g. a 404 shows "Error fetching complaint
                    // categories: API Error: NotFound".
                    throw new Exception($"API Error: {response.StatusCode}");
                }


            }

            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching complaint categories: " + ex.Message, "OK");
            }
        }


        // In your ComplaintViewModel
        public ObservableCollection<FirmName> FirmName
        {
            get => _firmName;
            set
            {
                _firmName = value;
                OnPropertyChanged(nameof(FirmName)); // must notify
            }
        }

        public FirmName SelectedFirmName
        {
            get => _selectedFirmName;
            set
            {
                _selectedFirmName = value;
                OnPropertyChanged(nameof(SelectedFirmName));
            }
        }

        private async void LoadFirmName()
        {
            string url = $"{ApiConfig.BaseUrl}/API/GetFirmDropdown";
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // The category load has already added an Accept entry on this shared client, so
            // clearing first leaves exactly one application/json value.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            try
            {
                var response = await _httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();

                    // 1. Deserialize outer wrapper
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseFirmName>(jsonString, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    if (outerResponse?.Data != null)
                    {
                        // 2. Deserialize inner Data -> ApiResponseFirmName
                        var innerResponse = JsonSerializer.Deserialize<ApiResponseFirmName>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // Same replace-and-notify step as for categories: a null Table yields an
                        // empty firm list, and the setter tells bindings the instance changed.
                        FirmName = new ObservableCollection<FirmName>(innerResponse?.Table ?? new List<FirmName>());
                    }
                }
                else
                {
                    // Handled below, e.g. a 403 shows "Error fetching firms: API Error:
                    // Forbidden".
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
