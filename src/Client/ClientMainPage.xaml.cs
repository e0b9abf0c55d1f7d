/*
 * Code-behind for the client home page. The constructor hides back navigation, greets the user by
 * the name stored in Preferences and builds a fixed five-item image list for the carousel. The
 * click handlers push other pages onto the navigation stack, and logout starts a fresh login
 * stack. When the carousel moves, the centered image is scaled to full size and visible neighbors
 * are shrunk.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Maui.Storage;
namespace MauiApp1.Client;
public partial class ClientMainPage : ContentPage
{
	public class ImageItem
	{
		public string ImageSource { get; set; }
		public string Caption { get; set; }
	}
	public ObservableCollection<ImageItem> ImageItems { get; set; }
	public ClientMainPage()
	{
		InitializeComponent();
		Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
        NavigationPage.SetHasBackButton(this, false);
		NavigationPage.SetHasNavigationBar(this, false);
        string userId = Preferences.Get("Id", "User");
        // If no name was stored, the "User" default makes the label read "Welcome, User!".
        string userName = Preferences.Get("UserName", "User");
        WelcomeLabel.Text = "Welcome, " + userName + "!";
        // Images
        ImageItems = new ObservableCollection<ImageItem>
		{
		new ImageItem { ImageSource = "com_first.png", Caption = "First Image" },
		new ImageItem { ImageSource = "com_second.png", Caption = "Second Image" },
		new ImageItem { ImageSource = "com_third.png", Caption = "Third Image" },
		new ImageItem { ImageSource = "com_four.png", Caption = "Fourth Image" },
		new ImageItem { ImageSource = "com_first.png", Caption = "Fifth Image" } };
        // ImageItems raises no change notice, so it has to be filled before the page becomes its
        // own binding context.
        BindingContext = this;
	}
	// Disable Back Button
	protected override bool OnBackButtonPressed()
	{
		// Returning true marks the hardware back press as handled, so the page is not popped.
		return true;
	}
	
	private async void ImageButton_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new RegisterComplaint());
	}
	private void Button_Logout_Clicked(object sender, EventArgs e)
	{
		// This removes every stored key, including the user name.
		Preferences.Clear(); // make session login out 
		// Setting a new root page drops the whole navigation stack, so back cannot return here.
		Application.Current.MainPage = new NavigationPage(new LoginPage());
	}
	private async void ImageShowComplaint_Clicked(object sender, EventArgs e)
	{
        await Navigation.PushAsync(new ShowComplaint());
    }

    private async void ImageUpdateClient_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ClientProfileUpdate());
    }

    private async void ImageCreateNewProfile_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ClientFeedbackView());
    }

    private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {
        var carousel = sender as CarouselView;

        foreach (var item in carousel.VisibleViews)
        {
            if (item is Grid grid)
            {
                var frame = grid.FindByName<Frame>("imageFrame");
                if (frame != null)
                {
                    // Subtle scale animation
                    var index = carousel.ItemsSource.Cast<object>().ToList().IndexOf(frame.BindingContext);
                    // ImageItem has no Equals override, so the lookup matches by reference. For
                    // example, at position 2 the "Third Image" frame scales to 1 and the others to
                    // 0.8.
                    if (index == e.CurrentPosition)
                    {
                        frame.ScaleTo(1, 250, Easing.SinInOut);
                    }
                    else
                    {
                        frame.ScaleTo(0.8, 250, Easing.SinInOut);
                    }
                }
            }
        }
    }
}
