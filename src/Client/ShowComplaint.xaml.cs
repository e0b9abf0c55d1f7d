/*
 * Shows a welcome message built from the stored user name and hides back navigation. Tapping a
 * complaint in the list asks for confirmation. On "Yes", the complaint's id is saved to
 * Preferences and ClientMainPage is pushed. The logout button also pushes ClientMainPage.
 */
using Microsoft.Maui.Storage;
using MauiApp1.MVVM;
using MauiApp1.Client;
using MauiApp1;
using System.Net.Http.Json;
using System.Text.Json;
using MauiApp1.Models;

namespace MauiApp1.Client;

public partial class ShowComplaint : ContentPage
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Read once when the page is constructed; falls back to "token" if no value is stored.
    /// </summary>
    string token = Preferences.Get("UserToken", "token");
    
    public ShowComplaint()
    {
        InitializeComponent();
        // Hides the back button whether the page is hosted in Shell or in a NavigationPage.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, false);
        _httpClient = new HttpClient();
        var custid = Preferences.Get("Id", "User");
        var username = Preferences.Get("UserName", "User");
        Logininfo.Text = $"Welcome, {username}!";

    }


    private async void Button_Logout_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ClientMainPage());

    }


    private async void enggInProgress_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Check if any item is tapped
        if (e.Item == null)
            return;

        // Get the tapped complaint item
        var tappedComplaint = e.Item as EnggAcceptComplaint;

        // Ensure the tapped item is valid
        if (tappedComplaint == null)
            return;
        // DisplayAlert returns true only when the user picks "Yes".
        var result = await Application.Current.MainPage.DisplayAlert("Confirmation", "Do you want to mark the complaint as 'Solved'?", "Yes", "No");
        if (result)
        {
            await CallApiAsync(tappedComplaint.ComplaintID);
        }

        // Deselect the item to avoid issues
        ((ListView)sender).SelectedItem = null;
    }

    public async Task CallApiAsync(int Id)
    {
        string ComplaintID = Convert.ToString(Id);
        // Saved as text, so Id 42 is stored as "42".
        Preferences.Set("ComplaintID", ComplaintID);
        if (string.IsNullOrWhiteSpace(ComplaintID))
        {
            return;
        }
        // Any navigation exception is swallowed, so a failed push leaves the user on this page
        // with no message.
        try
        {
            await Navigation.PushAsync(new ClientMainPage());

        }
        catch (Exception)
        {
        }
    }

}
