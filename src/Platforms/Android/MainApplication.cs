/*
 * Android application class whose handle constructor the runtime calls; it builds the app through
 * MauiProgram.
 */
using Android.App;
using Android.Runtime;

namespace MauiApp1
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp()
        {
            return MauiProgram.CreateMauiApp();
        }
    }
}
