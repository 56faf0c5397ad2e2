// Stand-in for the MAUI XAML loader behind InitializeComponent(), as far as opening a screen needs: it finds the
// class's .xaml among the embedded resources of the class's assembly (by its x:Class, else by the file name) and fails
// when the file is missing or not well-formed. Nothing is built or rendered from it.
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Maui.Stub;

static class XamlResources
{
    static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
    static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> ByClass = new();

    public static void Load(Type type)
    {
        var assembly = type.Assembly;
        var byClass = ByClass.GetOrAdd(assembly, Index);
        var name = byClass.GetValueOrDefault(type.FullName!)
                   ?? assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith($".{type.Name}.xaml"))
                   ?? throw new InvalidOperationException($"No XAML resource for {type.FullName}");
        Parse(assembly, name);
    }

    /// <summary>x:Class to resource name, for the well-formed .xaml resources.</summary>
    static Dictionary<string, string> Index(Assembly assembly)
    {
        var index = new Dictionary<string, string>();
        foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
        {
            try
            {
                if (Parse(assembly, name).Root?.Attribute(X + "Class")?.Value is { } cls) index[cls] = name;
            }
            catch (XmlException) { }
        }
        return index;
    }

    static XDocument Parse(Assembly assembly, string name)
    {
        using var stream = assembly.GetManifestResourceStream(name)!;
        return XDocument.Load(stream);
    }
}
