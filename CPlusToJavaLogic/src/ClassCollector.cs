using System.Collections.Generic;

/// <summary>
/// One namespace import seen in a scope: "using namespace Namespace;", a using declaration of a
/// class (StaticClass), or "namespace Alias = Namespace;".
/// </summary>
internal sealed class UsingDetails
{
    public string Namespace { get; }
    public string StaticClass { get; }
    public string Alias { get; }

    public UsingDetails(string namespaceName, string staticClass, string alias)
    {
        Namespace = namespaceName;
        StaticClass = staticClass;
        Alias = alias;
    }
}

/// <summary>
/// The namespace imports made inside one namespace.
/// </summary>
internal sealed class NamespaceUsage
{
    public List<UsingDetails> Namespaces { get; } = new List<UsingDetails>();
}

/// <summary>
/// What the analysis passes collected about the user's classes and the namespace imports of each
/// namespace.
/// </summary>
internal sealed class ClassCollector
{
    public static ClassCollector Instance { get; } = new ClassCollector();

    private readonly Dictionary<string, NamespaceUsage> namespaceUsages = new Dictionary<string, NamespaceUsage>();

    private ClassCollector()
    {
    }

    /// <summary>
    /// True when the name (qualified with '.' or "::") is a class declared in the converted code.
    /// </summary>
    public bool IsCustomClass(string className) => ClassMembers.Instance.ResolveUserType(className.Replace("::", ".")) != null;

    /// <summary>
    /// Records an import made inside namespaceName ("" for the global namespace).
    /// </summary>
    public void AddNamespaceUsage(string namespaceName, UsingDetails details)
    {
        namespaceName = namespaceName.Replace("::", ".");
        if (!namespaceUsages.TryGetValue(namespaceName, out NamespaceUsage usage))
        {
            usage = new NamespaceUsage();
            namespaceUsages.Add(namespaceName, usage);
        }
        usage.Namespaces.Add(details);
    }

    public bool TryGetNamespaceUsage(string namespaceName, out NamespaceUsage usage) => namespaceUsages.TryGetValue(namespaceName.Replace("::", "."), out usage);

    public void Reset() => namespaceUsages.Clear();
}
