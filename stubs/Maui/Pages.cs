// Stand-in for MAUI's pages, navigation, alerts and Application: a page stack, alerts that wait for the user's
// answer, and the application that holds the main page. Nothing is drawn; the device stand-in prints them.
namespace Microsoft.Maui.Controls;

public interface INavigation
{
    Task PushAsync(Page page);
}

public class Page : VisualElement
{
    public INavigation Navigation => this as NavigationPage ?? (Parent as Page)?.Navigation;

    public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        var alert = new Alert(title, message, accept, cancel);
        Application.Current.Overlays.Add(alert);
        return alert.Answer.Task;
    }

    protected virtual bool OnBackButtonPressed() => false;

    public bool SendBackButtonPressed() => OnBackButtonPressed();
}

// An open DisplayAlert, shown over the page until the user taps one of its buttons.
public sealed class Alert(string title, string message, string accept, string cancel)
{
    public string Title { get; } = title;
    public string Message { get; } = message;
    public string Accept { get; } = accept;
    public string Cancel { get; } = cancel;
    internal TaskCompletionSource<bool> Answer { get; } = new();

    public void Choose(bool accept)
    {
        Application.Current.Overlays.Remove(this);
        Answer.SetResult(accept);
    }
}

public class ContentPage : Page
{
    View _content;
    public View Content { get => _content; set { _content = value; Adopt(value); } }
    public override IEnumerable<Element> LogicalChildren => _content == null ? [] : [_content];
}

public class NavigationPage : Page, INavigation
{
    readonly List<Page> _stack = new();

    public NavigationPage(Page root) => PushAsync(root);

    public Page CurrentPage => _stack[^1];
    public override IEnumerable<Element> LogicalChildren => _stack;

    public Task PushAsync(Page page)
    {
        Adopt(page);
        _stack.Add(page);
        return Task.CompletedTask;
    }

    public Task<Page> PopAsync()
    {
        var top = CurrentPage;
        if (_stack.Count > 1)
            _stack.RemoveAt(_stack.Count - 1);
        return Task.FromResult(top);
    }

    // The stand-in draws no navigation bar, so there is nothing to hide.
    public static void SetHasBackButton(Page page, bool value) { }
    public static void SetHasNavigationBar(Page page, bool value) { }
}

public class Shell : Page
{
    // The app runs in a NavigationPage, so a Shell's back button has nothing to act on.
    public static void SetBackButtonBehavior(BindableObject page, BackButtonBehavior behavior) { }
}

public class BackButtonBehavior : BindableObject
{
    public bool IsVisible { get; set; } = true;
}

public static class Routing
{
    // Routes serve Shell navigation; the app navigates with a NavigationPage.
    public static void RegisterRoute(string route, Type type) { }
}

public class Application : Element
{
    Page _mainPage;

    public Application() => Current = this;

    public static Application Current { get; private set; }
    public ResourceDictionary Resources { get; set; } = new();
    public Page MainPage { get => _mainPage; set { _mainPage = value; Adopt(value); } }

    // Alerts and popups open over the pages, the last one on top.
    public List<object> Overlays { get; } = new();
}

public class ResourceDictionary : Dictionary<string, object>
{
    public IList<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();
}
