// Stand-in for MAUI's run-time XAML loading: builds the elements of a page's XAML onto the page, converts
// attributes to property types, wires event attributes to the x:Class's methods, applies {Binding Path},
// fills x:Name scopes and makes DataTemplates. Visual-only properties the stand-in does not model are skipped.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml
{
    public enum XamlCompilationOptions { Skip, Compile }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        // Pages are loaded at run time in the stand-in, whatever is asked here.
        public XamlCompilationAttribute(XamlCompilationOptions compilationOptions) { }
    }

    public class XamlParseException(string message) : Exception(message) { }

    public static class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Load(object root, string xaml)
        {
            var scope = new Dictionary<string, object>();
            if (root is Element element)
                element.NameScope = scope;
            Fill(root, XDocument.Parse(xaml).Root, root, scope);
        }

        static void Fill(object target, XElement node, object root, Dictionary<string, object> scope)
        {
            var type = target.GetType();
            foreach (var attribute in node.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (attribute.Name.NamespaceName == X)
                {
                    if (name == "Name")
                    {
                        scope[value] = target;
                        ((Element)target).StyleId = value;
                    }
                }
                else if (name.Contains('.'))
                    continue; // attached property (Grid.Row, Shell.NavBarIsVisible …)
                else if (target is ResourceDictionary dictionary && name == "Source")
                    LoadSource(dictionary, root, value);
                else if (type.GetEvent(name) is { } handlerEvent)
                {
                    var method = root.GetType().GetMethod(value, Instance)
                        ?? throw new XamlParseException($"{root.GetType().Name} has no method {value} for {type.Name}.{name}");
                    handlerEvent.AddEventHandler(target, Delegate.CreateDelegate(handlerEvent.EventHandlerType, root, method));
                }
                else if (type.GetProperty(name) is { CanWrite: true } property)
                {
                    var path = Regex.Match(value, @"^\{Binding\s+(?:Path=)?(\w+)\s*\}$");
                    if (path.Success && property.PropertyType == typeof(BindingBase))
                        property.SetValue(target, new Binding(path.Groups[1].Value));
                    else if (path.Success)
                        ((BindableObject)target).SetBinding(property, path.Groups[1].Value);
                    else if (TryConvert(value, property.PropertyType, out var converted))
                        property.SetValue(target, converted);
                }
            }
            foreach (var child in node.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, Create(child, root, scope));
                    continue;
                }
                var owner = child.Name.LocalName[..dot];
                var property = type.GetProperty(child.Name.LocalName[(dot + 1)..]);
                if (property == null || !IsOrDerives(type, owner))
                    continue; // a visual-only property element (Shadow, StrokeShape, RowDefinitions, ItemsLayout …)
                if (!property.CanWrite && property.GetValue(target) is IList list)
                    foreach (var item in child.Elements())
                        list.Add(Create(item, root, scope));
                else
                    property.SetValue(target, Create(child.Elements().Single(), root, scope));
            }
        }

        static object Create(XElement node, object root, Dictionary<string, object> scope)
        {
            // Each item made from the template gets its own name scope, so an x:Name inside the
            // template registers in that scope and not in the page's.
            if (node.Name.LocalName == nameof(DataTemplate))
            {
                var content = node.Elements().Single();
                return new DataTemplate(() =>
                {
                    var templateScope = new Dictionary<string, object>();
                    var made = Create(content, root, templateScope);
                    ((Element)made).NameScope = templateScope;
                    return made;
                });
            }
            var type = Resolve(node.Name) ?? throw new XamlParseException($"The stand-in has no element {node.Name.LocalName}");
            var created = Activator.CreateInstance(type);
            Fill(created, node, root, scope);
            return created;
        }

        static void AddContent(object target, object content)
        {
            if (target is Layout layout)
                layout.Children.Add((View)content);
            else if ((target.GetType().GetProperty("Content") ?? target.GetType().GetProperty("View")) is { } property)
                property.SetValue(target, content);
            else
                throw new XamlParseException($"{target.GetType().Name} takes no content");
        }

        static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                var full = ns["clr-namespace:".Length..].Split(';')[0] + "." + name.LocalName;
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
            }
            var prefix = ns.EndsWith("/toolkit") ? "CommunityToolkit.Maui.Views." : "Microsoft.Maui.Controls.";
            return typeof(Element).Assembly.GetType(prefix + name.LocalName);
        }

        static bool IsOrDerives(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.Name == name)
                    return true;
            return false;
        }

        // A merged dictionary's Source: the XAML file embedded in the app's assembly under that path.
        static void LoadSource(ResourceDictionary dictionary, object root, string source)
        {
            var assembly = root.GetType().Assembly;
            var suffix = "." + source.Replace('/', '.');
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix))
                ?? throw new XamlParseException($"No resource {source} in {assembly.GetName().Name}");
            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
            Fill(dictionary, XDocument.Parse(reader.ReadToEnd()).Root, root, new());
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
                value = text;
            else if (type.IsEnum)
                value = Enum.Parse(type, text, true);
            else if (type == typeof(Color))
                value = Color.Parse(text);
            else if (type == typeof(Keyboard))
                value = typeof(Keyboard).GetProperty(text).GetValue(null);
            else if (type.IsPrimitive)
                value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            // Types with no case above, such as Thickness, give false, and the attribute is
            // dropped without notice, where MAUI would convert it with the type's converter.
            return value != null;
        }
    }
}
