// Stand-in for what the app's Android head (MainApplication, MainActivity, MyEntryHandler) uses of Android and
// of MAUI's Android base classes: the manifest attributes, which nothing reads here, and the start that Android
// runs: the application's OnCreate builds the MauiApp, then the launcher activity's OnCreate makes the App from it.
namespace Android.App
{
    public sealed class ApplicationAttribute : Attribute { }

    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public string Label { get; set; }
    }
}

namespace Android.Content.PM
{
    /// <summary>
    /// These flag values are not Android's own; only the names match it.
    /// </summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 1,
        ScreenLayout = 2,
        UiMode = 4,
        ScreenSize = 8,
        SmallestScreenSize = 16,
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer,
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication
    {
        // The stand-in has no Java object, so the handle is not kept.
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) { }

        internal static MauiApplication Current { get; private set; }

        internal Hosting.MauiApp MauiApp { get; private set; }

        protected abstract Hosting.MauiApp CreateMauiApp();

        public void OnCreate()
        {
            Current = this;
            MauiApp = CreateMauiApp();
        }
    }

    public class MauiAppCompatActivity
    {
        // Opening the window: the App that the MauiApp registers is made, and becomes Application.Current.
        public void OnCreate() => MauiApplication.Current.MauiApp.CreateApplication();
    }
}
