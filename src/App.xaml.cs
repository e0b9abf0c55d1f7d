/*
 * Picks the app's first page at startup from two saved preferences, a login flag and a role
 * string. Each chosen page is wrapped in a NavigationPage so it can push further pages.
 */
using MauiApp1.admin;
using MauiApp1.Client;
using MauiApp1.engg;

namespace MauiApp1
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Check Preferences for login state
            bool isLoggedIn = Preferences.Get("IsLoggedIn", false);
            // A missing role reads as an empty string and falls to the default branch, so a user
            // marked logged in but with no saved role still lands on the login page.
            string role = Preferences.Get("UserRole", ""); // Get the user role from Preferences

            if (isLoggedIn)
            {
                // Navigate to role-specific dashboard
                switch (role)
                {
                    // Role matching is exact and case-sensitive: "Admin" would not match "admin"
                    // and would fall back to the login page.
                    case "engg":
                        MainPage = new NavigationPage(new MauiApp1.engg.enggDashboard());
                        break;
                    case "client":
                        MainPage = new NavigationPage(new ClientMainPage());
                        break;
                    case "admin":
                        MainPage = new NavigationPage(new AdminDashboard());
                        break;
                    default:
                        MainPage = new NavigationPage(new LoginPage()); // Fallback
                        break;
                }
            }
            else
            {
                MainPage = new NavigationPage(new LoginPage());
            }
        }
    }
}
