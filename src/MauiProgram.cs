using Syncfusion.Maui.Core.Hosting;
using CommunityToolkit.Maui;

namespace MauiApp1
{
    public static class MauiProgram
    {

        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureSyncfusionCore()
                .UseMauiCommunityToolkit()

                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("Poppins-Regular.ttf", "PoppinsRegular");
                    fonts.AddFont("Poppins-Bold.ttf", "PoppinsBold");
                });
            builder.ConfigureSyncfusionCore();
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("RemoveUnderline", (handler, view) =>
            {
#if ANDROID
                    if (handler.PlatformView is { } editText)
                        editText.Background = null;
#endif
            });
            return builder.Build();
        }
    }

}
