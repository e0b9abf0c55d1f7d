/*
 * Lets a signed-in client file a complaint. Complaint categories are loaded from the API into a
 * bound collection, and subcategories are reloaded each time a category is picked. On submit, the
 * page posts the category, a subcategory ID derived from the category, the description and the
 * stored user ID. One HttpClient serves every request, and each call re-reads the stored bearer
 * token and sets it on the client's default headers just before sending. On success the returned
 * complaint number appears in a popup and the client main page is pushed.
 */
using CommunityToolkit.Maui.Views;
using MauiApp1.Models;
using MauiApp1.Services;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace MauiApp1.Client;

public partial class RegisterComplaint : ContentPage
{
    /// <summary>
    /// Shared by all requests on this page; because headers live on DefaultRequestHeaders, each
    /// request method sets Authorization again right before it sends.
    /// </summary>
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Set only by the register handler from the selected category's ID, then posted as the
    /// complaint's SubCategoryID field.
    /// </summary>
    string SubCategoryID;
    private ObservableCollection<ComplaintCategory> _complaintCategories;
    /// <summary>
    /// Raises change notification when the whole collection is swapped; adds and clears inside it
    /// are reported by the collection itself.
    /// </summary>
    public ObservableCollection<ComplaintCategory> ComplaintCategories
    {
        get => _complaintCategories;
        set
        {
            _complaintCategories = value;
            OnPropertyChanged(nameof(ComplaintCategories));
        }
    }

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
    /// Hides both the Shell and NavigationPage back controls, greets the stored user and binds the
    /// page to itself; the category load starts without being awaited, so the picker fills only
    /// after the constructor has returned and the request completes.
    /// </summary>
    public RegisterComplaint()
    {

        InitializeComponent();
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior
        {
            IsVisible = false
        });
        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, false);
        string userId = Preferences.Get("Id", "User");
        string userName = Preferences.Get("UserName", "User");
        string token = Preferences.Get("UserToken", "token");
        // Preferences.Get returns its second argument when the key was never stored, so a missing
        // name shows as "Welcome, User!".
        Logininfo.Text = $"Welcome, {userName}!";
        _httpClient = new HttpClient();

        // Initialize collections
        ComplaintCategories = new ObservableCollection<ComplaintCategory>();
        // Both collections must exist before the load below, which clears and appends to them
        // rather than replacing them.
        ComplaintSubCategories = new ObservableCollection<ComplaintSubCategory>();

        // Set binding context
        BindingContext = this;

        // Initial API call to populate first dropdown
        LoadComplaintCategories();
    }

    /// <summary>
    /// The body is JSON whose Data field is itself a JSON string, so it is deserialized twice and
    /// the inner Table list returned; a missing Table gives an empty list, while a failed status or
    /// a null Data throws.
    /// </summary>
    private async Task<List<ComplaintCategory>> GetComplaintCategoriesAsync()
    {
        string accessToken = Preferences.Get("UserToken", "token");
        _httpClient.DefaultRequestHeaders.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

        _httpClient.DefaultRequestHeaders.Accept.Add(
            new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        try
        {
            var response = await _httpClient.GetAsync(
                $"{ApiConfig.BaseUrl}/API/BindComplaintCategory");
            if (response.IsSuccessStatusCode)
            {

                var jsonResponse = await response.Content.ReadAsStringAsync();

                // Deserialize the outer JSON response
                var outerResponse = JsonSerializer.Deserialize<OuterResponseCategory>(jsonResponse, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // Check if the outer response and "Data" are not null
                if (outerResponse?.Data != null)
                {
                    // Deserialize the inner JSON string in the "Data" field
                    var innerResponse = JsonSerializer.Deserialize<ApiResponseCategory>(outerResponse.Data, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // Return the list of ComplaintCategory from the "Table" property
                    return innerResponse?.Table ?? new List<ComplaintCategory>();
                }
            }
            // Reached on a non-success status or a null Data, then caught just below and wrapped,
            // so a 404 surfaces as "Error fetching complaint categories: API Error: NotFound" and
            // a 200 without Data as "... API Error: OK".
            throw new Exception($"API Error: {response.StatusCode}");
        }
        catch (Exception ex)
        {
            throw new Exception("Error fetching complaint categories: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Every failure is caught here and shown as an alert, since an exception leaving an async void
    /// method would reach no caller.
    /// </summary>
    private async void LoadComplaintCategories()
    {
        try
        {
            var categories = await GetComplaintCategoriesAsync();
            // Clear runs only after the fetch succeeds, so on failure the previous entries stay in
            // the picker.
            ComplaintCategories.Clear();
            foreach (var category in categories)
            {
                ComplaintCategories.Add(category);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }

    /// <summary>
    /// Reads the picker at call time, so it follows the latest selection; with nothing selected it
    /// returns an empty list without any request.
    /// </summary>
    private async Task<List<ComplaintSubCategory>> GetComplaintSubCategoriesAsync()
    {
        string accessToken = Preferences.Get("UserToken", "token");
        var selectedCategory = categoryPicker.SelectedItem as ComplaintCategory;
        if (selectedCategory == null)
        {
            return new List<ComplaintSubCategory>();
        }

        // URL encode the category name to handle spaces and special characters
        string encodedCategoryName = Uri.EscapeDataString(selectedCategory.CategoryName);
        // The category name, not its ID, is the query value, escaped so that "Water Supply" is
        // sent as "Water%20Supply".
        string url = $"{ApiConfig.BaseUrl}/API/BindComplaintSubCategory?CategoryName={encodedCategoryName}";
        _httpClient.DefaultRequestHeaders.Authorization =
                 new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

        // Clearing first leaves a single application/json entry on the shared client for this
        // request.
        _httpClient.DefaultRequestHeaders.Accept.Clear();
        _httpClient.DefaultRequestHeaders.Accept.Add(
            new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        try
        {
            var response = await _httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var jsonResponse = await response.Content.ReadAsStringAsync();

                // Deserialize the outer JSON response
                var outerResponse = JsonSerializer.Deserialize<OuterResponseSubCategory>(
                       jsonResponse,
                       new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                   );
                if (outerResponse?.Data != null)
                {
                    // Deserialize the inner JSON string in the "Data" field
                    var innerResponse = JsonSerializer.Deserialize<ApiResponseSubCategory>(outerResponse.Data, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    // Return the list of ComplaintSubCategory from the "Table" property
                    return innerResponse?.Table ?? new List<ComplaintSubCategory>();
                }
            }
            // Wrapped like the category call, so the alert text begins "Error fetching
            // subcategories: ".
            throw new Exception($"API Error: {response.StatusCode}");
        }
        catch (Exception ex)
        {
            throw new Exception("Error fetching subcategories: " + ex.Message, ex);
        }
    }

    private async void LoadComplaintSubCategories()
    {
        try
        {
            var subCategories = await GetComplaintSubCategoriesAsync();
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

    /// <summary>
    /// Each change of category starts a fresh subcategory request that is not awaited here.
    /// </summary>
    private void categoryPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadComplaintSubCategories();
    }


    private void subCategoryPicker_SelectedIndexChanged(object sender, EventArgs e)
    {

    }


    private async void ComplaintRegister_Clicked(object sender, EventArgs e)
    {
        var selectedCategory = categoryPicker.SelectedItem as ComplaintCategory;
        if (selectedCategory == null)
        {
            ResultLabel.Text = "Please select a category.";
            return;
        }
        // SubCategoryID comes from the category ID alone through this fixed table, not from the
        // subcategory picker: category 2 gives "6", category 12 gives "17", and an unlisted ID
        // such as 4 falls through to "1".
        if (selectedCategory.CategoryID == 1)
        {
            SubCategoryID = "3";
        }
        else if (selectedCategory.CategoryID == 2)
        {
            SubCategoryID = "6";
        }
        else if (selectedCategory.CategoryID == 3)
        {
            SubCategoryID = "7";
        }
        else if (selectedCategory.CategoryID == 9)
        {
            SubCategoryID = "14";
        }
        else if (selectedCategory.CategoryID == 10)
        {
            SubCategoryID = "15";
        }
        else if (selectedCategory.CategoryID == 11)
        {
            SubCategoryID = "16";
        }
        else if (selectedCategory.CategoryID == 12)
        {
            SubCategoryID = "17";
        }
        else
        {
            SubCategoryID = "1";
        }
        var Desc = descriptionEditor.Text;
        string userId = Preferences.Get("Id", "User");
        // CategoryID is an int and SubCategoryID was just assigned a non-empty value, so in
        // practice only a null, empty or whitespace description stops the submit here.
        if (string.IsNullOrWhiteSpace(selectedCategory.CategoryID.ToString()) || string.IsNullOrWhiteSpace(SubCategoryID)|| string.IsNullOrWhiteSpace(Desc))
        {
            ResultLabel.Text = "Please enter both email and password.";
            return;
        }

        try
        {
            // Newtonsoft.Json writes the property names as given; CategoryID goes out as a number
            // while SubCategoryID and CreatedBy go out as strings.
            var content = new StringContent(
   JsonConvert.SerializeObject(new
   {
       CategoryID = selectedCategory.CategoryID,
       SubCategoryID = SubCategoryID,
       Description = Desc,
       CreatedBy = userId
   }),
         Encoding.UTF8,
         "application/json"
     );
            string accessToken = Preferences.Get("UserToken", "token");
            string uri = $"{ApiConfig.BaseUrl}/API/SaveClientComplaint";
            _httpClient.DefaultRequestHeaders.Authorization =
                   new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

            _httpClient.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            var response = await _httpClient.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {


                var jsonResponse = await response.Content.ReadAsStringAsync();

                // Parse the JSON string
                var jsonDoc = JsonDocument.Parse(jsonResponse);
                // The complaint number must sit in a lower-case "data" property holding an
                // integer; a missing property or another type throws, and the catch below puts
                // that message in ResultLabel.
                var root = jsonDoc.RootElement;

                // Extract the 'data' field
               int complaintID = root.GetProperty("data").GetInt32();


              

                // The popup call is awaited before navigation, so the main page is pushed only
                // after it returns.
                var popup = new CustomPopup($"Your complaint has been registered successfully.\nComplaint No. is: {complaintID}");
                await this.ShowPopupAsync(popup);

                await Navigation.PushAsync(new ClientMainPage());
            }
            else
            {
                // On a failed status the raw response body is shown after "Error: ".
                ResultLabel.Text = "Error: " + await response.Content.ReadAsStringAsync();
            }
        }
        catch (Exception ex)
        {
            ResultLabel.Text = "Error: " + ex.Message;
        }
    }
    /// <summary>
    /// Pushes a new client main page; the stored Id, UserName and UserToken preferences are left as
    /// they are.
    /// </summary>
    private async void Button_Logout_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ClientMainPage());
    }

    /// <summary>
    /// Builds a plain-text message with the complaint ID in subject and body and sends it over SMTP
    /// on port 587 with SSL, using explicit credentials instead of the machine's defaults.
    /// </summary>
    private void SendComplaintEmail(int complaintID)
    {
        var fromAddress = new MailAddress("verified@yourdomain.com", "Complaint System");  // Use a verified sender here
        var toAddress = new MailAddress("recipient@example.com");
        string subject = $"New Complaint Registered: {complaintID}";
        string body = $"Complaint ID: {complaintID}";

        var smtp = new SmtpClient
        {
            Host = "smtp.sendgrid.net",
            Port = 587,
            EnableSsl = true,
            DeliveryMethod = SmtpDeliveryMethod.Network,
            UseDefaultCredentials = false,
            Credentials = new NetworkCredential("apikey", "SENDGRID_API_KEY")
        };

        using (var message = new MailMessage(fromAddress, toAddress)
        {
            Subject = subject,
            Body = body
        })
        {
            // Send blocks the calling thread until the server accepts the message or an
            // SmtpException is thrown; the using block then disposes the message.
            smtp.Send(message);
        }
    }
}
