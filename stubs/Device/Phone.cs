// Stand-in for the phone that runs ServiceDesk: it does Android's part of the start (creates MainApplication and
// calls its OnCreate, then the launcher activity MainActivity's), runs the app's work on one UI thread,
// takes a user's commands and prints the page on top, with any open alert or popup, as text.
using System.Collections.Concurrent;
using System.Text;
using Android.Runtime;
using CommunityToolkit.Maui.Views;
using MauiApp1;
using Microsoft.Maui.Controls;

namespace Device;

public sealed class Phone
{
    readonly UiLoop _loop = new();

    public Phone(string dataFolder, string location) => DeviceServices.Install(dataFolder, location);

    public Application App { get; private set; }

    public Page Top => App.MainPage is NavigationPage navigation ? navigation.CurrentPage : App.MainPage;

    public string Start() => OnUi(() =>
    {
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        new MainActivity().OnCreate();
        App = Application.Current;
        return null;
    });

    // One command: tap, type, pick, item, enter, swipe or back. Returns what it says, then the screen.
    public string Do(string command) => OnUi(() => Execute(command.Trim()));

    string OnUi(Func<string> work)
    {
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(_loop);
        try
        {
            var said = work();
            _loop.RunUntilIdle(() => App.Overlays.Count);
            return (said == null ? "" : said + "\n") + Screen();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    string Execute(string command)
    {
        var verb = command.Split(' ')[0];
        var rest = command[verb.Length..].Trim();
        switch (verb)
        {
            case "tap":
                if (App.Overlays.LastOrDefault() is Alert alert && (rest == alert.Accept || rest == alert.Cancel))
                    alert.Choose(rest == alert.Accept);
                else if (Find<View>(rest, v => v is Button || v.GestureRecognizers.Count > 0) is not { } tapped)
                    return $"Nothing to tap: {rest}";
                else if (tapped is Button button)
                    button.SendClicked();
                else
                    foreach (var recognizer in tapped.GestureRecognizers)
                        recognizer.SendTapped(tapped);
                return null;
            case "type":
                if (Split<InputView>(rest) is not ({ } input, var text))
                    return $"No entry in: {rest}";
                input.Text = text;
                return null;
            case "pick":
                if (Split<Picker>(rest) is not ({ } picker, var item) || picker.DisplayedItems.IndexOf(item) is var index && index < 0)
                    return $"No such picker or item: {rest}";
                picker.SelectedIndex = index;
                return null;
            case "enter":
                if (Find<Entry>(rest) is not { } entry)
                    return $"No entry: {rest}";
                entry.SendCompleted();
                return null;
            case "item":
                var list = Find<ItemsView>(null, _ => true);
                if (list == null || !int.TryParse(rest, out var n) || n < 1 || n > list.Items.Count)
                    return $"No item {rest}";
                if (list is ListView listView)
                    listView.SendItemTapped(list.Items[n - 1]);
                else if (list is CollectionView collectionView)
                    collectionView.SelectedItem = list.Items[n - 1];
                return null;
            case "swipe":
                if (Split<CarouselView>(rest) is not ({ } carousel, var to) || !int.TryParse(to, out var position))
                    return $"No carousel or position: {rest}";
                carousel.Position = position;
                return null;
            case "back":
                // On Android a back press on the root page leaves the app. Here PopAsync keeps the
                // last page, so the root page stays on screen.
                if (!Top.SendBackButtonPressed() && App.MainPage is NavigationPage navigation)
                    navigation.PopAsync();
                return null;
            default:
                return $"Unknown command: {command}";
        }
    }

    // A target and a text: the target is the longest start of the line that names something on screen.
    (T, string) Split<T>(string line) where T : View
    {
        for (int space = line.Length; space > 0; space = line.LastIndexOf(' ', space - 1))
            if (Find<T>(line[..space]) is { } found)
                return (found, line[Math.Min(space + 1, line.Length)..]);
        return (null, null);
    }

    // An x:Name or the text shown; "#2" after it takes the second match.
    T Find<T>(string target, Func<T, bool> accepts = null) where T : View
    {
        int nth = 1, hash = target?.LastIndexOf('#') ?? -1;
        if (hash > 0 && int.TryParse(target[(hash + 1)..], out var parsed))
            (target, nth) = (target[..hash], parsed);
        var overlay = App.Overlays.LastOrDefault();
        if (overlay is Alert)
            return default; // an open alert takes only its own buttons
        return Visible(overlay as Element ?? Top).OfType<T>()
            .Where(v => (target == null || v.StyleId == target || Shown(v) == target) && (accepts == null || accepts(v)))
            .Skip(nth - 1).FirstOrDefault();
    }

    static IEnumerable<Element> Visible(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        if (element is ItemsView)
            yield break;
        foreach (var descendant in element.LogicalChildren.SelectMany(Visible))
            yield return descendant;
    }

    // The text shown, from its first letter or digit on (so "➕ Add More" is "Add More").
    static string Shown(Element element) => (element switch
    {
        Label label => label.Text,
        Button button => button.Text,
        InputView input => input.Placeholder,
        Picker picker => picker.Title,
        View view when view.GestureRecognizers.Count > 0 => string.Join(" ", Visible(view).OfType<Label>().Select(l => l.Text?.Trim())),
        _ => null,
    }) is { } text ? string.Concat(text.SkipWhile(c => !char.IsLetterOrDigit(c))).TrimEnd() : null;

    public string Screen()
    {
        var screen = new StringBuilder($"=== {Top.GetType().Name}\n");
        Print(Top, screen);
        foreach (var overlay in App.Overlays)
            if (overlay is Alert alert)
                screen.AppendLine($"!! Alert {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]".Replace(" []", ""));
            else
            {
                screen.AppendLine("!! Popup");
                Print((Popup)overlay, screen);
            }
        return screen.ToString();
    }

    static void Print(Element element, StringBuilder screen)
    {
        var name = element.StyleId == null ? "" : " " + element.StyleId;
        switch (element)
        {
            case VisualElement { IsVisible: false }:
                return;
            case View view when view.GestureRecognizers.Count > 0:
                screen.AppendLine($"[tap] {Shown(view)}");
                return;
            case Label label when !string.IsNullOrEmpty(label.Text):
                screen.AppendLine($"Label{name}: {label.Text}");
                return;
            case InputView input:
                var text = input is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text;
                var color = input.TextColor == null ? "" : $" ({input.TextColor.ToArgbHex()})";
                screen.AppendLine($"{input.GetType().Name}{name} \"{input.Placeholder}\": {text}{color}");
                return;
            case Button button:
                screen.AppendLine($"Button{name}: {button.Text}");
                return;
            case WebView { Source: not null } web:
                screen.AppendLine($"WebView{name}: {web.Source.Url}");
                return;
            case Picker picker:
                var items = picker.DisplayedItems.Select((item, i) => i == picker.SelectedIndex ? $"[{item}]" : item);
                screen.AppendLine($"Picker{name} \"{picker.Title}\": {string.Join(" | ", items)}");
                return;
            case ItemsView list:
                screen.AppendLine($"{list.GetType().Name}{name}: {list.ItemViews.Count} items");
                for (int i = 0; i < list.ItemViews.Count; i++)
                    screen.AppendLine($"  {i + 1}. {string.Join(" | ", ItemParts(list.ItemViews[i]))}");
                return;
        }
        foreach (var child in element.LogicalChildren)
            Print(child, screen);
    }

    static IEnumerable<string> ItemParts(Element view) => Visible(view).SelectMany(e => new[]
    {
        (e as Label)?.Text,
        (e as Image)?.Source,
        e is VisualElement { Scale: not 1 } scaled ? $"scale {scaled.Scale}" : null,
    }).Where(part => !string.IsNullOrEmpty(part));
}

// The UI thread: the work the app posts runs here, one item at a time, until the app waits on the user,
// that is, when every async handler still running awaits an open alert or popup.
sealed class UiLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();
    int _running;

    public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));
    public override void OperationStarted() => Interlocked.Increment(ref _running);
    public override void OperationCompleted() => Interlocked.Decrement(ref _running);

    public void RunUntilIdle(Func<int> awaitingUser)
    {
        // A real UI thread runs for the app's whole life. This loop returns once the app is idle
        // or 30 seconds have passed, and any work still queued waits for the next command.
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
        {
            if (_queue.TryTake(out var work, _queue.Count > 0 || Volatile.Read(ref _running) > awaitingUser() ? 50 : 0))
                work.Callback(work.State);
            else if (Volatile.Read(ref _running) <= awaitingUser())
                return;
        }
    }
}
