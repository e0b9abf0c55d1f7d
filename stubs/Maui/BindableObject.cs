// Stand-in for MAUI's BindableObject and Binding: a binding context that children inherit, property-change
// notification, and one-way {Binding Path} from the context to a property, following the context's PropertyChanged.
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls;

public class BindableObject : INotifyPropertyChanged
{
    object _bindingContext;
    bool _contextSetHere;
    readonly List<(PropertyInfo Target, string Path)> _bindings = new();

    public event PropertyChangedEventHandler PropertyChanged;

    public object BindingContext
    {
        get => _bindingContext;
        set { _contextSetHere = true; ApplyContext(value); }
    }

    internal void InheritContext(object value)
    {
        if (!_contextSetHere)
            ApplyContext(value);
    }

    void ApplyContext(object value)
    {
        if (_bindingContext is INotifyPropertyChanged old)
            old.PropertyChanged -= SourceChanged;
        _bindingContext = value;
        if (value is INotifyPropertyChanged source)
            source.PropertyChanged += SourceChanged;
        foreach (var binding in _bindings)
            Apply(binding);
        OnBindingContextChanged();
    }

    protected virtual void OnBindingContextChanged() { }

    internal void SetBinding(PropertyInfo target, string path)
    {
        _bindings.Add((target, path));
        Apply(_bindings[^1]);
    }

    void SourceChanged(object sender, PropertyChangedEventArgs e)
    {
        // MAUI refreshes every binding when PropertyChanged carries a null or empty name. This
        // stub matches only the exact path, so such a notification updates nothing.
        foreach (var binding in _bindings.Where(b => b.Path == e.PropertyName))
            Apply(binding);
    }

    // A path the context lacks leaves the property as it was.
    void Apply((PropertyInfo Target, string Path) binding)
    {
        var property = _bindingContext?.GetType().GetProperty(binding.Path);
        if (property == null)
            return;
        var value = property.GetValue(_bindingContext);
        binding.Target.SetValue(this, binding.Target.PropertyType == typeof(string) ? value?.ToString() : value);
    }

    /// <summary>
    /// MAUI declares OnPropertyChanged as protected virtual; this stub's version cannot be
    /// overridden.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public class BindingBase { }

public class Binding : BindingBase
{
    public Binding(string path) => Path = path;
    public string Path { get; }

    internal object ValueFor(object source) => source?.GetType().GetProperty(Path)?.GetValue(source);
}
