// Stand-in for MAUI's app host, the Community Toolkit's and Syncfusion's registration calls, and the entry
// handler's mapper. The builder remembers the App that UseMauiApp names; MauiApp.CreateApplication makes it,
// as the platform does when it starts the app.
using Microsoft.Maui.Controls;

namespace Microsoft.Maui.Hosting
{
    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string alias);
    }

    public sealed class MauiAppBuilder : IFontCollection
    {
        internal Func<Application> CreateApp;

        public MauiAppBuilder UseMauiApp<TApp>() where TApp : Application, new()
        {
            CreateApp = () => new TApp();
            return this;
        }

        // Nothing is drawn, so fonts are not loaded.
        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configure)
        {
            configure(this);
            return this;
        }

        IFontCollection IFontCollection.AddFont(string filename, string alias) => this;

        public MauiApp Build() => new(CreateApp);
    }

    public sealed class MauiApp
    {
        readonly Func<Application> _createApp;
        internal MauiApp(Func<Application> createApp) => _createApp = createApp;

        public static MauiAppBuilder CreateBuilder() => new();

        public Application CreateApplication() => _createApp();
    }
}

namespace Microsoft.Maui.Handlers
{
    public class EntryHandler
    {
        public static PropertyMapper Mapper { get; } = new();
    }

    public sealed class PropertyMapper
    {
        // The stand-in makes no platform views, so there is nothing to map onto.
        public void AppendToMapping(string key, Action<EntryHandler, Entry> method) { }
    }
}

namespace Microsoft.Maui.Platform
{
    // The platform views' namespace; the stand-in has no platform views.
    internal static class PlatformViews { }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        // The toolkit's Popup needs no registration in the stand-in.
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiCommunityToolkit(this Microsoft.Maui.Hosting.MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Views
{
    // The toolkit's popup: shown over the page until Close() is called.
    public class Popup : Element
    {
        View _content;
        internal TaskCompletionSource<object> Closed { get; } = new();

        public View Content { get => _content; set { _content = value; Adopt(value); } }
        public override IEnumerable<Element> LogicalChildren => _content == null ? [] : [_content];

        public void Close()
        {
            Application.Current.Overlays.Remove(this);
            Closed.TrySetResult(null);
        }
    }

    public static class PopupExtensions
    {
        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            Application.Current.Overlays.Add(popup);
            return popup.Closed.Task;
        }
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class SyncfusionCoreExtensions
    {
        // The app places no Syncfusion control, so there is nothing to register.
        public static Microsoft.Maui.Hosting.MauiAppBuilder ConfigureSyncfusionCore(this Microsoft.Maui.Hosting.MauiAppBuilder builder) => builder;
    }
}
