// Stand-in for MAUI's item views (ListView, CollectionView, CarouselView) and DataTemplate: each item of the
// source gets a view made anew from the template, with the item as its binding context.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Microsoft.Maui.Controls;

public class DataTemplate(Func<object> loadTemplate)
{
    public object CreateContent() => loadTemplate();
}

public class ViewCell : Element
{
    View _view;
    public View View { get => _view; set { _view = value; Adopt(value); } }
    public override IEnumerable<Element> LogicalChildren => _view == null ? [] : [_view];
}

public class ItemsView : View
{
    IEnumerable _itemsSource;
    DataTemplate _itemTemplate;

    public IEnumerable ItemsSource
    {
        get => _itemsSource;
        set
        {
            if (_itemsSource is INotifyCollectionChanged old)
                old.CollectionChanged -= SourceChanged;
            _itemsSource = value;
            if (value is INotifyCollectionChanged source)
                source.CollectionChanged += SourceChanged;
            Realize();
        }
    }

    public DataTemplate ItemTemplate { get => _itemTemplate; set { _itemTemplate = value; Realize(); } }

    // The views made for the items, in the source's order.
    public ObservableCollection<View> ItemViews { get; } = new();

    public IList<object> Items => _itemsSource?.Cast<object>().ToList() ?? [];

    public override IEnumerable<Element> LogicalChildren => ItemViews;

    void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Realize();

    void Realize()
    {
        // Any change to the source rebuilds every item view from the template, so earlier views
        // are dropped. MAUI updates only the items that changed.
        ItemViews.Clear();
        if (_itemTemplate == null)
            return;
        foreach (var item in Items)
        {
            var content = _itemTemplate.CreateContent();
            var view = content as View ?? ((ViewCell)content).View;
            view.Parent = this;
            view.BindingContext = item;
            ItemViews.Add(view);
        }
    }
}

public class ListView : ItemsView
{
    public object SelectedItem { get; set; }
    public event EventHandler<ItemTappedEventArgs> ItemTapped;

    public void SendItemTapped(object item)
    {
        SelectedItem = item;
        ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
    }
}

public class CollectionView : ItemsView
{
    object _selectedItem;
    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

    public object SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            // This raises SelectionChanged even when the same item is set again; MAUI raises it
            // only when the selection changes.
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(value == null ? [] : [value]));
        }
    }
}

public class CarouselView : ItemsView
{
    int _position;
    public event EventHandler<PositionChangedEventArgs> PositionChanged;

    public ObservableCollection<View> VisibleViews => ItemViews;

    public int Position
    {
        get => _position;
        set
        {
            // This raises PositionChanged even when the position stays the same; MAUI raises it
            // only on a change.
            _position = value;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(value));
        }
    }
}

public class ItemTappedEventArgs(object item) : EventArgs
{
    public object Item { get; } = item;
}

public class SelectionChangedEventArgs(IReadOnlyList<object> currentSelection) : EventArgs
{
    public IReadOnlyList<object> CurrentSelection { get; } = currentSelection;
}

public class PositionChangedEventArgs(int currentPosition) : EventArgs
{
    public int CurrentPosition { get; } = currentPosition;
}
