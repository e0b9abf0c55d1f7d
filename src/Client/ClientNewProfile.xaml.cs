/*
 * Collects a new client's profile from entry fields, adjusts input as it is typed, and posts it as
 * JSON to the API. The two TextChanged handlers only filter the contact number and recolor the
 * email text. The click handler reads and trims every field, stops unless each is non-blank, then
 * sends them with the bearer token read when the page was created. A success reply must carry an
 * integer "data" property before the alert and navigation to the client main page run. Failures
 * show the response body or exception message in the result label.
 */
using System.Net.Http.Headers;
using System.Reflection.Metadata;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Microsoft.Maui.Graphics;
using MauiApp1.Client;
using static System.Net.WebRequestMethods;
using MauiApp1.Services;

namespace MauiApp1.Client;

public partial class ClientNewProfile : ContentPage
{
    /// <summary>
    /// Read once when the page is built, falling back to the literal "token" when no UserToken
    /// preference exists, so a later change to the preference is not seen here.
    /// </summary>
    private string token = Preferences.Get("UserToken", "token");

    private readonly HttpClient _httpClient;

    public ClientNewProfile()
	{
		InitializeComponent();
		_httpClient = new HttpClient();

        string user_id = Preferences.Get("Id", "User");
        string user_uniqueid = Preferences.Get("UserName", "User");

    }

    private void EntryContactNo_TextChanged(object sender, TextChangedEventArgs e)
    {
        var entry = (Entry)sender;
        string text = e.NewTextValue;

        // Strips every non-digit, e.g. "09-12 3" becomes "09123"; setting Text raises TextChanged
        // again, but that pass finds only digits and changes nothing.
        if (!string.IsNullOrEmpty(text) && !text.All(char.IsDigit))
            entry.Text = new string([.. text.Where(char.IsDigit)]);
    }

    private void EntryEmailaddress_TextChanged(object sender, TextChangedEventArgs e)
    {
        var entry = (Entry)sender;
         string emailPattern = e.NewTextValue;

        if (!string.IsNullOrWhiteSpace(emailPattern))
        {
            bool containsAtSymbol = emailPattern.Contains("@");
            bool containsDot = emailPattern.Contains(".");
            bool isWithinLimit = emailPattern.Length <= 50;

            if (!containsAtSymbol || !containsDot || !isWithinLimit)
                entry.TextColor = Colors.Red;
            else
                entry.TextColor = Colors.Black;
        }

    }

    private async void InsertNewClient_Clicked(object sender, EventArgs e)
    {
        string FirstName = EntryFirstName.Text?.Trim();
        string LastName = EntryLastName.Text?.Trim();
        string CompanyName = EntryCompanyName.Text?.Trim();
        string CompanyAddress = EntryCompanyAddress.Text?.Trim();
        string FullName = FirstName + " " + LastName?.Trim();
        string ContactNo = EntryContactNo.Text?.Trim();
        string Email = EntryEmailaddress.Text?.Trim();
        string Password = EntryEmailpassword.Text?.Trim();

        string user_id = Preferences.Get("Id", "User"); 


        if (string.IsNullOrWhiteSpace(FirstName)
            || string.IsNullOrWhiteSpace(LastName)
            || string.IsNullOrWhiteSpace(CompanyName)
            || string.IsNullOrWhiteSpace(CompanyAddress)
            || string.IsNullOrWhiteSpace(FullName)
            || string.IsNullOrWhiteSpace(ContactNo)
            || string.IsNullOrWhiteSpace(Email)
            || string.IsNullOrWhiteSpace(Password))
        {
            ResultLabel.Text = "Please enter both email and password.";
            return;
        }

        try
        {
            // The anonymous object's property names become the JSON keys the API receives.
            var content = new StringContent(JsonConvert.SerializeObject(new { FirstName, LastName, CompanyName, CompanyAddress, FullName, ContactNo, Email, Password }),
                Encoding.UTF8,
                "application/json");

            string url = $"{ApiConfig.BaseUrl}/API/InesrtClientLogin";

            // Set on the shared HttpClient's defaults, so they apply to this and every later
            // request from this page.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            HttpResponseMessage response = await _httpClient.PostAsync(url, content);


            if (response.IsSuccessStatusCode)
            {
               
                string resultJson = await response.Content.ReadAsStringAsync();
                var result = JsonDocument.Parse(resultJson).RootElement;
                // GetProperty throws if "data" is missing or not a number, sending a successful
                // request into the catch below.
                int clientId = result.GetProperty("data").GetInt32();

                await DisplayAlert("Success", $"Your Profile Update successfully.", "OK");
                await Navigation.PushAsync(new ClientMainPage());
            }
            else
            {
                ResultLabel.Text = "Error: " + await response.Content.ReadAsStringAsync();
            }
        }
        catch(Exception ex) 
        {
            ResultLabel.Text = "Error: " + ex.Message;
        }


    }
}
