// Stand-in for MAUI's Element, VisualElement and View: the parent chain, x:Name scopes, visibility, colour and scale.
namespace Microsoft.Maui.Controls;

public class Element : BindableObject
{
    public Element Parent { get; internal set; }

    // The x:Name given in XAML.
    public string StyleId { get; set; }

    internal Dictionary<string, object> NameScope;

    // What this element holds: the stand-in's way for the binding context and the device to walk the tree.
    public virtual IEnumerable<Element> LogicalChildren => [];

    /// <summary>
    /// A found element of another type gives default here, where MAUI's cast throws.
    /// </summary>
    public T FindByName<T>(string name)
    {
        for (var element = this; element != null; element = element.Parent)
            if (element.NameScope != null)
                return element.NameScope.TryGetValue(name, out var found) && found is T typed ? typed : default;
        return default;
    }

    protected override void OnBindingContextChanged()
    {
        foreach (var child in LogicalChildren)
            child.InheritContext(BindingContext);
    }

    internal void Adopt(Element child)
    {
        if (child == null)
            return;
        child.Parent = this;
        child.InheritContext(BindingContext);
    }
}

public class VisualElement : Element
{
    public bool IsVisible { get; set; } = true;
    public Color BackgroundColor { get; set; }
    public double Scale { get; set; } = 1;

    // No animation: the scale is set at once.
    public Task<bool> ScaleTo(double scale, uint length = 250, Easing easing = null)
    {
        Scale = scale;
        return Task.FromResult(true);
    }
}

public class View : VisualElement
{
    public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
}

public class Easing
{
    public static readonly Easing SinInOut = new();
}
