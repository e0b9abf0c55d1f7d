/*
 * Android launcher activity with the splash theme; the listed configuration changes, such as
 * rotation, don't recreate it.
 */
using Android.App;
using Android.Content.PM;

namespace MauiApp1
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, Label = "ServiceDesk")]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
