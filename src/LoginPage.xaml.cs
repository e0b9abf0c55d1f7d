/*
 * Signs a user in by posting the email and password fields as JSON to the login endpoint under
 * ApiConfig.BaseUrl, then unpacks a nested reply: the outer object's Data is itself a JSON string,
 * parsed again into ApiResponse, whose first Table row is the user. That user's details and the
 * outer token are stored in Preferences, and the role string picks which dashboard page is pushed.
 * A loading overlay covers the page while this runs. A tap gesture opens the client registration
 * page instead.
 */
using System.Net.Http.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

using MauiApp1.Models;
using System.Text.Json;
using System.Web;
using MauiApp1.Services;

namespace MauiApp1
{
    public partial class LoginPage : ContentPage
    {


        /// <summary>
        /// Created once in the constructor and reused for every login attempt made from this page.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly string _baseUrl;
            public LoginPage()
        {
            InitializeComponent();
            _httpClient = new HttpClient();

        }

        /// <summary>
        /// Any exception is caught below, so none escapes this async void handler.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoaderOverlay.IsVisible = true;
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;

                // استخراج القيم من الحقول
                string email = EmailEntry.Text;
                string password = PasswordEntry.Text;

                // Returning here still runs the finally block, so the overlay is hidden again.
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
                {
                    ResultLabel.Text = "Please enter both email and password.";
                    return;
                }

                // بناء العنوان
                string apiUrl = $"{ApiConfig.BaseUrl}/API/GetLoginAuth";

                // إرسال الطلب POST
                HttpResponseMessage response = await _httpClient.PostAsJsonAsync(apiUrl, new { email, passowrd = password });

                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();



                    var outerResponse = JsonSerializer.Deserialize<OuterResponse>(json, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    if (outerResponse?.Data != null)
                    {
                        // Data holds JSON text rather than an object, so it needs this second
                        // parse; case-insensitive matching lets the reply's property names differ
                        // in case from the model's.
                        var apiResponse = JsonSerializer.Deserialize<ApiResponse>(outerResponse.Data, new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                        // Only the first row is used; a missing or empty Table gives null and the
                        // invalid-response message.
                        var user = apiResponse?.Table?.FirstOrDefault();

                        if (user != null)
                        {
                            // The token arrives on the outer object, not on the row, so it is
                            // copied onto the user before being stored.
                            user.token = outerResponse.token;

                            Preferences.Set("IsLoggedIn", true);
                            Preferences.Set("UserName", user.Conpersonname);
                            Preferences.Set("UserRole", user.Role);
                            Preferences.Set("Email", user.Email);
                            Preferences.Set("Mobile", user.Contactpernumber);
                            Preferences.Set("Id", Convert.ToString(user.Id));
                            Preferences.Set("UserToken", user.token);
                            // The comparison is exact and case-sensitive, so a role such as
                            // "Admin" reaches the else branch.
                            if (user.Role == "engg")
                            {
                                await Navigation.PushAsync(new MauiApp1.engg.enggDashboard());
                            }
                            else if (user.Role == "client")
                            {
                                await Navigation.PushAsync(new MauiApp1.Client.ClientMainPage());
                            }
                            else if (user.Role == "admin")
                            {
                                await Navigation.PushAsync(new MauiApp1.admin.AdminDashboard());
                            }
                            else
                            {
                                ResultLabel.Text = "Invalid role. Please contact support.";
                            }

                        }
                        else
                        {
                            ResultLabel.Text = "Invalid login response.";
                        }
                    }
                }
                else
                {
                    ResultLabel.Text = "Login failed. Please check credentials.";
                }
            }
            catch (Exception ex)
            {
                ResultLabel.Text = $"Error: {ex.Message}";
            }
            finally
            {
                // Runs on every path, including the early return and any exception.
                LoadingIndicator.IsRunning = false;
                LoadingIndicator.IsVisible = false;
                LoaderOverlay.IsVisible = false;
            }

        }
        /// <summary>
        /// Opens the registration page without any login step.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // Navigate to the registration page
            await Navigation.PushAsync(new MauiApp1.Client.ClientNewProfile());
        }
    }
}
