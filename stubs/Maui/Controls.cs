// Stand-in for MAUI's controls and layouts: the properties and events that ServiceDesk's pages set, read and
// handle. Layout maths, fonts and drawing are left out.
using System.Collections;
using System.Collections.ObjectModel;

namespace Microsoft.Maui.Controls;

public enum FontAttributes { None, Bold, Italic }

public class Keyboard
{
    public static Keyboard Numeric { get; } = new();
    public static Keyboard Email { get; } = new();
}

/// <summary>
/// This stub only takes a uniform thickness. MAUI's Thickness also takes horizontal and vertical
/// values, or all four sides.
/// </summary>
public readonly record struct Thickness(double Uniform)
{
    public static implicit operator Thickness(double uniform) => new(uniform);
}

public class Label : View
{
    public string Text { get; set; }
}

public class InputView : View
{
    string _text;

    public event EventHandler<TextChangedEventArgs> TextChanged;

    public string Text
    {
        get => _text;
        set
        {
            if (value != null && value.Length > MaxLength)
                value = value[..MaxLength];
            if (value == _text)
                return;
            var old = _text;
            _text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
        }
    }

    public string Placeholder { get; set; }
    public int MaxLength { get; set; } = int.MaxValue;
    public Color TextColor { get; set; }
    public FontAttributes FontAttributes { get; set; }
    public Keyboard Keyboard { get; set; }
}

public class Entry : InputView
{
    public bool IsPassword { get; set; }
    public event EventHandler Completed;
    public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
}

public class Editor : InputView { }

public class Button : View
{
    public string Text { get; set; }
    public Color TextColor { get; set; }
    public event EventHandler Clicked;
    public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
}

public class Picker : View
{
    int _selectedIndex = -1;
    IList _itemsSource;

    public event EventHandler SelectedIndexChanged;

    public string Title { get; set; }
    public IList<string> Items { get; } = new List<string>();
    public BindingBase ItemDisplayBinding { get; set; }
    public Color TextColor { get; set; }
    public FontAttributes FontAttributes { get; set; }

    public IList ItemsSource
    {
        get => _itemsSource;
        set { _itemsSource = value; SelectedIndex = -1; }
    }

    // What the picker lists: the source's items through ItemDisplayBinding, else Items.
    public IList<string> DisplayedItems => _itemsSource == null ? Items
        : _itemsSource.Cast<object>().Select(item => ((ItemDisplayBinding as Binding)?.ValueFor(item) ?? item)?.ToString()).ToList();

    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            // MAUI clamps SelectedIndex to the item range; this stub stores any value it is given,
            // such as -5 or an index past the last item.
            if (value == _selectedIndex)
                return;
            _selectedIndex = value;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public object SelectedItem
    {
        get => _selectedIndex < 0 ? null : _itemsSource != null ? _itemsSource[_selectedIndex] : Items[_selectedIndex];
        set => SelectedIndex = _itemsSource != null ? _itemsSource.IndexOf(value) : Items.IndexOf(value as string);
    }
}

public class Image : View
{
    public string Source { get; set; }
}

public class ActivityIndicator : View
{
    public bool IsRunning { get; set; }
}

public class BoxView : View { }

public class WebView : View
{
    public WebViewSource Source { get; set; }
}

// The address a WebView shows; the stand-in loads nothing.
public class WebViewSource
{
    public string Url { get; init; }
    public static implicit operator WebViewSource(string url) => new() { Url = url };
}

public class Layout : View
{
    public Layout() => Children.CollectionChanged += (sender, e) =>
    {
        foreach (Element child in e.NewItems ?? Array.Empty<Element>())
            Adopt(child);
    };

    public ObservableCollection<View> Children { get; } = new();
    public double Spacing { get; set; }
    public Thickness Padding { get; set; }
    public override IEnumerable<Element> LogicalChildren => Children;
}

public class StackLayout : Layout { }

public class VerticalStackLayout : Layout { }

public class Grid : Layout { }

public class ContentView : View
{
    View _content;
    public View Content { get => _content; set { _content = value; Adopt(value); } }
    public override IEnumerable<Element> LogicalChildren => _content == null ? [] : [_content];
}

public class Frame : ContentView { }

public class Border : ContentView { }

public class ScrollView : ContentView { }

public class TapGestureRecognizer : BindableObject
{
    public event EventHandler<TappedEventArgs> Tapped;
    public void SendTapped(View sender) => Tapped?.Invoke(sender, new TappedEventArgs());
}

public class TappedEventArgs : EventArgs { }

public class TextChangedEventArgs(string oldTextValue, string newTextValue) : EventArgs
{
    public string OldTextValue { get; } = oldTextValue;
    public string NewTextValue { get; } = newTextValue;
}
