/*
 * Lets a signed-in client pick a complaint from a list and, after a Yes/No prompt, open the
 * feedback page for it. The ListView tap handler and the CollectionView selection handler follow
 * the same path: confirm, then call CallApiAsync, which writes the complaint ID to Preferences
 * under "ComplaintID" and pushes ClientFeedback. The ID reaches that page only through
 * Preferences. Each handler clears the selection afterwards so the same item can be chosen again.
 */
using MauiApp1.Models;
using Microsoft.Maui.Storage;
using System.CodeDom.Compiler;
using MauiApp1.MVVM;

namespace MauiApp1.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientFeedbackView : ContentPage
    {
        #region Declare Variables
        bool _isPanelTranslated = false;
        private readonly HttpClient _httpClient;

        #endregion
        #region Constructor
        public ClientFeedbackView()
        {
            InitializeComponent();

            // Hides the back button and navigation bar under both Shell and NavigationPage
            // hosting, so the logout button is the visible way off this page.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            var Id = Preferences.Get("Id", "User");
            string UserName = Preferences.Get("UserName", "User");
            _httpClient = new HttpClient();
            // Falls back to "Welcome, User!" when no user name has been stored.
            Logininfo.Text = "Welcome, " + UserName + "!";
        }
        #endregion
        #region Buttonlogout
        private async void Button_Logout_Clicked(object sender, EventArgs e)
        {
            // Pushes a new ClientMainPage onto the stack instead of popping this one.
            await Navigation.PushAsync(new ClientMainPage());
        }
        #endregion
        #region CollectionListView-Tapped
        private async void enggrec_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var tappedComplaint = e.Item as MauiApp1.Models.EnggAcceptComplaint;
            if (tappedComplaint == null)
                return;
            bool confirm = await Application.Current.MainPage.DisplayAlert(
                "Confirmation",
                "Do you want to feedback this complaint",
                "Yes",
                "No"
            );
            if (confirm)
            {
                await CallApiAsync(tappedComplaint.ComplaintID);
            }
            // Deselect the tapped item
            ((ListView)sender).SelectedItem = null;
        }
        public async Task CallApiAsync(int Id)
        {
            string ComId = Convert.ToString(Id);
            if (string.IsNullOrWhiteSpace(ComId))
                return;
            try
            {
                // Written before PushAsync so the value is already stored when the pushed page is
                // created.
                Preferences.Set("ComplaintID", ComId);

                await Application.Current.MainPage.Navigation.PushAsync(new ClientFeedback());
            }
            catch (Exception)
            {
            }

        }
        private async void enggrecCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cv = sender as CollectionView;
            // Clearing SelectedItem below raises SelectionChanged again with nothing selected;
            // this check ends that second call.
            if (cv?.SelectedItem == null)
                return;
            var tapped = e.CurrentSelection.FirstOrDefault() as MauiApp1.Models.EnggAcceptComplaint;
            if (tapped == null)
                return;
            bool confirm = await Application.Current.MainPage.DisplayAlert(
                "Confirmation",
                "Do you want to feedback this complaint?",
                "Yes",
                "No"
            );
            if (confirm)
            {
                await CallApiAsync(tapped.ComplaintID);
            }
            // Deselect the tapped item
            cv.SelectedItem = null;
        }
        #endregion
    }
}
