/*
 * Records the stock an engineer issues against a complaint and shows the engineer's current
 * location on a map. Each stock row has three parts: a picker bound to the shared
 * ComplaintSubCategories collection, a quantity entry and a remove button. Choosing a subcategory
 * fetches its balance from the API and caches it in Preferences under "Balance" plus the
 * subcategory ID. The entry's Completed check and the submit handler both read that cached value
 * back. Submit builds one IssueStock for each row that has a selection, checks every quantity
 * against its balance, posts the whole list and then opens the dashboard.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text;
using MauiApp1.MVVM;
namespace MauiApp1.engg;
using MauiApp1.Models;
using MauiApp1.Services;
public partial class enggComplaintSolved : ContentPage
{
    /// <summary>
    /// Rows in the order they were added. Submit reads Children[0] as the Picker and Children[1] as
    /// the Entry, so the add order in AddStockEntry must stay the same.
    /// </summary>
    private List<StackLayout> stockEntries = new List<StackLayout>();
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Read once when the page is built and defaults to "token" if no login token is stored.
    /// </summary>
    private string token = Preferences.Get("UserToken", "token");
    /// <summary>
    /// One collection instance is shared by every row's picker as its ItemsSource, so it is
    /// refilled in place rather than replaced.
    /// </summary>
    private ObservableCollection<ComplaintSubCategory> _complaintSubCategories;

    public ObservableCollection<ComplaintSubCategory> ComplaintSubCategories
    {
        get => _complaintSubCategories;
        set
        {
            _complaintSubCategories = value;
            OnPropertyChanged(nameof(ComplaintSubCategories));
        }
    }

    /// <summary>
    /// The collection is created before AddStockEntry so that the first picker binds to a live
    /// instance. The two loaders are async void and keep running after the constructor returns.
    /// </summary>
    public enggComplaintSolved()
    {
        InitializeComponent();
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior
        {
            IsVisible = false // Hides back button
        });

        NavigationPage.SetHasBackButton(this, false);

        // Hide navigation bar for this page
        NavigationPage.SetHasNavigationBar(this, false);

        string Id = Preferences.Get("Id", "User");
        string UserName = Preferences.Get("UserName", "User");

        Logininfo.Text = "Welcome, " + UserName + "!";


        // All requests share this client. Each method sets its default headers, so later requests
        // carry whatever headers earlier ones left.
        _httpClient = new HttpClient();
        ComplaintSubCategories = new ObservableCollection<ComplaintSubCategory>();
        AddStockEntry();

        LoadComplaintSubCategories();
        LoadGoogleMap();
    }
    public class ComplaintSubCategory2
    {
        public int Id { get; set; }  // Match the SQL property name
        public string SubCategoryName { get; set; }
    }

    /// <summary>
    /// The response is double-encoded: the outer JSON carries a Data string, which is itself JSON
    /// whose Table holds the rows. A null inner result or a null Table gives an empty list. A
    /// non-success status or a null Data reaches the throw, and the catch wraps that error too,
    /// giving messages such as "Error fetching subcategories: API Error: NotFound".
    /// </summary>
    private async Task<List<ComplaintSubCategory>> GetComplaintSubCategoriesAsync()
    {
        var apiEndpoint = $"{ApiConfig.BaseUrl}/API/GetAllComplaintSubCategory";

        _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        try
        {
            var response = await _httpClient.GetAsync(apiEndpoint);
            if (response.IsSuccessStatusCode)
            {
                var jsonResponse = await response.Content.ReadAsStringAsync();
                var outerResponse = JsonSerializer.Deserialize<OuterResponseSubCategory>(jsonResponse, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                if (outerResponse?.Data != null)
                {
                    var innerResponse = JsonSerializer.Deserialize<ApiResponseSubCategory>(outerResponse.Data, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });
                    return innerResponse?.Table ?? new List<ComplaintSubCategory>();
                }
            }
            throw new Exception($"API Error: {response.StatusCode}");
        }
        catch (Exception ex)
        {
            throw new Exception("Error fetching subcategories: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Errors end up as an alert rather than propagating, because this is async void.
    /// </summary>
    private async void LoadComplaintSubCategories()
    {
        try
        {
            var subCategories = await GetComplaintSubCategoriesAsync();
            // Clearing and adding, instead of assigning a new collection, lets pickers already
            // bound to this instance see the new items.
            ComplaintSubCategories.Clear();
            foreach (var subCategory in subCategories)
            {
                ComplaintSubCategories.Add(subCategory);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }

    private async void Button_Logout_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new enggDashboard());
    }

    // Add stock entry dynamically
    private void AddStockEntry()
    {
        var stockLayout = new StackLayout
        {
            Spacing = 10,
            Padding = 10,
            BackgroundColor = Colors.White
        };

        var stockPicker = new Picker
        {
            Title = "Select Type",
            ItemsSource = ComplaintSubCategories,
            ItemDisplayBinding = new Binding(nameof(ComplaintSubCategory.SubCategoryName)),
            TextColor = Color.FromRgb(255, 0, 0), // Set TextColor in the code
            FontAttributes = FontAttributes.Bold
        };

        stockPicker.SelectedIndexChanged += async (sender, args) =>
        {
            // SelectedIndex is -1 when nothing is chosen. Any other index is valid for
            // ComplaintSubCategories because that collection is this picker's ItemsSource.
            if (stockPicker.SelectedIndex != -1) // Ensure a valid item is selected
            {
                var selectedItem = ComplaintSubCategories[stockPicker.SelectedIndex];
                int subCategoryId = selectedItem.SubCategoryID; // Get SubCategoryId from selected item

                // Fetch and update balance dynamically
                await GetBalanceAsync(subCategoryId);
            }
        };

        var stockEntry = new Entry
        {
            Placeholder = "Enter Stock Quantity",
            Keyboard = Keyboard.Numeric,
            TextColor = Color.FromRgb(255, 0, 0), // Set TextColor in the code
            FontAttributes = FontAttributes.Bold
        };
        stockEntry.Completed += (sender, e) =>
        {
            // Looks up the balance cached by GetBalanceAsync. While a fetch is in progress, or
            // after it fails, the key is absent and the balance reads as 0, so any positive
            // quantity is rejected. Example: a cached "12.5" with input "13" fails because 13 >
            // 12.5. Input "abc" fails int parsing and takes the else branch.
            if (decimal.TryParse(Preferences.Get("Balance" + (stockPicker.SelectedItem as ComplaintSubCategory)?.SubCategoryID, "0"), out decimal balance) && int.TryParse(stockEntry.Text, out int quantity))
            {
                if (quantity > balance)
                {
                    // The alert is not awaited, so the text is cleared straight away.
                    Application.Current.MainPage.DisplayAlert("Invalid Input", $"Stock quantity cannot exceed the balance ({balance}).", "OK");
                    stockEntry.Text = string.Empty; // Clear invalid input
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Success", $"Stock quantity accepted: {quantity}.", "OK");
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Invalid Input", "Please enter a valid numeric stock quantity.", "OK");
                stockEntry.Text = string.Empty; // Clear invalid input
            }
        };

        // The first row is added while stockEntries is empty, so its remove button is hidden.
        // Every later row shows one.
        var removeButton = new Button
        {
            Text = "Remove",
            BackgroundColor = Colors.Red,
            TextColor = Colors.White,
            IsVisible = stockEntries.Count > 0 // Show remove button for additional entries
        };

        // The row is removed from both the list and the container, so submit no longer sees it.
        removeButton.Clicked += (sender, e) =>
        {
            stockEntries.Remove(stockLayout);
            StockContainer.Children.Remove(stockLayout);
        };

        stockLayout.Children.Add(stockPicker);
        stockLayout.Children.Add(stockEntry);
        stockLayout.Children.Add(removeButton);

        stockEntries.Add(stockLayout);
        StockContainer.Children.Add(stockLayout);
    }

    // Model class

    public class BalanceResponse
    {
        public decimal BalanceAmount { get; set; } // Make sure it matches the JSON structure
    }

    /// <summary>
    /// Does not rethrow. Every failure becomes an alert, and the caller simply continues.
    /// </summary>
    private async Task GetBalanceAsync(int subCategoryId)
    {
        var apiEndpoint = $"{ApiConfig.BaseUrl}/API/GetSubCategoryBalance?SubCategoryID={subCategoryId}";
        // The old balance is removed first, so a failed or empty fetch never leaves a stale value.
        // Readers then fall back to "0".
        Preferences.Remove("Balance" + subCategoryId);

        // Configure headers
        _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        // Accept is cleared before adding the header here, so this request carries a single
        // application/json entry.
        _httpClient.DefaultRequestHeaders.Accept.Clear();
        _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        try
        {
            // Make the API request
            var response = await _httpClient.GetAsync(apiEndpoint);

            if (response.IsSuccessStatusCode)
            {
                // Read the JSON response
                var jsonResponse = await response.Content.ReadAsStringAsync();

                // Deserialize the JSON response into the OuterResponseSubCategory object
                var responseObject = JsonSerializer.Deserialize<OuterResponseSubCategory>(jsonResponse, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true // Handle case mismatch in properties
                });

                // Check if the "Data" field is not null
                if (responseObject?.Data != null)
                {
                    // Deserialize the Data string into the ApiResponseSubCategory object
                    var innerResponse = JsonSerializer.Deserialize<ApiResponseSubCategory>(responseObject.Data, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true // Handle case mismatch in properties
                    });

                    // Check if balance data is available and update the Preferences
                    var balance = innerResponse?.Table?.Count > 0 && innerResponse.Table[0]?.bal != null
                                    ? innerResponse.Table[0].bal.Value.ToString()
                                    : "0";
                    // The value is stored as a string in the current culture. The readers parse it
                    // with decimal parsing in the same culture.
                    Preferences.Set("Balance" + subCategoryId, balance);
                }
                else
                {
                    // Display error if "Data" is null
                    await Application.Current.MainPage.DisplayAlert("Error", "No balance data available.", "OK");
                }
            }
            else
            {
                // This is caught by the catch below and shown as "An error occurred: API Error:
                // …".
                throw new Exception($"API Error: {response.StatusCode}");
            }
        }
        catch (Exception ex)
        {
            // Display any exceptions that occur during the API call
            await Application.Current.MainPage.DisplayAlert("Error", $"An error occurred: {ex.Message}", "OK");
        }
    }
    

    private void AddStockEntry_Clicked(object sender, EventArgs e)
    {
        AddStockEntry();
    }

    /// <summary>
    /// Validation is all-or-nothing. The first invalid row shows an alert and returns before
    /// anything is posted.
    /// </summary>
    private async void SubmitEntries_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Stays 0, 0 when no location can be obtained.
            double lat = 0, lng = 0;

            // Fetch Location
            var location = await Geolocation.GetLastKnownLocationAsync() ??
                           await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

            if (location != null)
            {
                lat = location.Latitude;
                lng = location.Longitude;
            }

            // Prepare the Stock Entries
            var EnggId = Preferences.Get("Id", "0");
            // Falls back to 0 when the key is missing. A stored value that is not numeric makes
            // Convert.ToInt32 throw, and the outer catch reports it.
            var complintId = Preferences.ContainsKey("ComplaintID") ? Convert.ToInt32(Preferences.Get("ComplaintID", "0")) : 0;

            var stockEntriesToInsert = new List<IssueStock>();

            // Rows with no subcategory selected are skipped without any message. If no row has a
            // selection, an empty list is posted.
            foreach (var stockLayout in stockEntries)
            {
                var stockPicker = (Picker)stockLayout.Children[0];
                var stockEntry = (Entry)stockLayout.Children[1];

                if (stockPicker.SelectedItem is ComplaintSubCategory selectedSubCategory)
                {
                    var typeId = selectedSubCategory.SubCategoryID.ToString(); // Get the ID instead of the name
                    // decimal.Parse throws on a value it cannot parse, which the outer catch
                    // reports. A missing key gives 0.
                    var balance = decimal.Parse(Preferences.Get("Balance" + typeId, "0"));
                    // Example: with a balance of 5, "5" passes, while "6" and "2.5" both fail.
                    // "2.5" fails because only whole numbers are accepted.
                    if (!int.TryParse(stockEntry.Text, out var quantity) || quantity > balance)
                    {
                        await DisplayAlert("Invalid Input", $"{selectedSubCategory.SubCategoryName}: enter a whole stock quantity within the balance ({balance}).", "OK");
                        return;
                    }


                    stockEntriesToInsert.Add(new IssueStock
                    {
                        Id = typeId,
                        IssueQuantity = quantity,
                        Latitude = lat,
                        Longitude = lng,
                        EnggId = EnggId,
                        ComplaintID = complintId
                    });
                }
            }


            string token = Preferences.Get("UserToken", "token");

            var apiEndpoint = $"{ApiConfig.BaseUrl}/API/InsertIssueStock";

            // Set Authorization Header
            if (!_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            {
                _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            }

            // The header is added only if it is missing, so repeated submits do not stack entries.
            if (!_httpClient.DefaultRequestHeaders.Accept.Any(h => h.MediaType == "application/json"))
            {
                _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            }

            // Create Content
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(stockEntriesToInsert), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(apiEndpoint, content);

            // Handle Response
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("Success", "Stock entries inserted successfully!", "OK");
                // Success and failure both push a new dashboard page onto the navigation stack.
                await Navigation.PushAsync(new enggDashboard());
            }
            else
            {
                var errorMessage = await response.Content.ReadAsStringAsync();
                await DisplayAlert("Error", $"Failed to insert stock entries.\n{errorMessage}", "OK");
                // The server's response body is included in the message before the page leaves.
                await Navigation.PushAsync(new enggDashboard());
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Exception", ex.Message, "OK");
        }
    }


    /// <summary>
    /// Tries the last known location first and only then requests a fresh medium-accuracy fix. If
    /// neither is available, the label stays hidden and the map is not loaded.
    /// </summary>
    private async void LoadGoogleMap()
    {
        try
        {
            var location = await Geolocation.GetLastKnownLocationAsync() ??
                           await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

            if (location != null)
            {
                // Invariant culture keeps the decimal separator a dot, so the coordinates form a
                // valid query in the map URL on any device locale.
                var lat = location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var lng = location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);

                lblLocation.Text = $"Latitude: {lat}, Longitude: {lng}";
                lblLocation.IsVisible = true;
                MapWebView.Source = $"https://maps.google.com/maps?q={lat},{lng}&z=15&output=embed";
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Exception", ex.Message, "OK");
        }
    }
}
