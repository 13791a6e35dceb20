using System.Collections.Generic;

/// <summary>
/// The type and namespace lookups used by the statement converters
/// (Repositories.Types and TypeRegistry.Scopes are the same object). Types come from the symbol
/// table; namespaces are registered here as their declarations and uses are met.
/// </summary>
internal sealed class TypeRepository
{
    private readonly Dictionary<string, NamespaceEntry> namespaces = new Dictionary<string, NamespaceEntry>();

    public TypeEntry FindType(string typeName)
    {
        return SymbolTable.Instance?.FindType(typeName ?? "");
    }

    public bool TryFindType(string typeName, out TypeEntry entry)
    {
        entry = FindType(typeName);
        return entry != null;
    }

    /// <summary>The namespace entry for a name ("a::b" or "a.b"), or null if never registered.</summary>
    public NamespaceEntry FindNamespace(string name)
    {
        namespaces.TryGetValue(NormalizeScope(name), out NamespaceEntry entry);
        return entry;
    }

    /// <summary>Registers a namespace (once) and returns its entry.</summary>
    public NamespaceEntry AddNamespace(string name)
    {
        string key = NormalizeScope(name);
        if (!namespaces.TryGetValue(key, out NamespaceEntry entry))
        {
            entry = new NamespaceEntry(key);
            namespaces.Add(key, entry);
        }
        return entry;
    }

    public void Clear() => namespaces.Clear();

    /// <summary>
    /// True for "Color::Red" or "Color.Red" where Color is a known enum type.
    /// </summary>
    public bool IsQualifiedEnumValue(string expression)
    {
        string text = (expression ?? "").Trim().Replace(".", "::");
        int scope = text.LastIndexOf("::");
        if (scope <= 0 || scope + 2 >= text.Length)
            return false;
        string enumName = text.Substring(0, scope);
        string valueName = text.Substring(scope + 2);
        foreach (char c in valueName)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_'))
                return false;
        }
        TypeEntry entry = FindType(enumName);
        return entry != null && entry.Kind == TypeKind.EnumType;
    }

    /// <summary>
    /// True for a literal (number, string, character, true/false, nullptr), a constant-style name
    /// (CodeParsing.IsConstant: MAX_SIZE, Color::RED) or a name defined as a macro.
    /// </summary>
    public bool IsConstant(string expression)
    {
        string text = (expression ?? "").Trim();
        if (text.Length == 0)
            return false;
        if (text == "true" || text == "false" || text == "nullptr" || text == "NULL")
            return true;
        if (text[0] == '"' || text[0] == '\'' || text.StartsWith("L\"") || text.StartsWith("L'") || text.StartsWith("u8\""))
            return true;
        if (char.IsDigit(text[0]) || text[0] == '-' && text.Length > 1 && char.IsDigit(text[1]))
            return true;
        return CodeParsing.IsConstant(text) || SymbolTable.Instance != null && SymbolTable.Instance.IsUserMacro(text);
    }

    private static string NormalizeScope(string name) => (name ?? "").Trim().Replace(".", "::");
}

/// <summary>Access to the shared type repository.</summary>
internal static class Repositories
{
    public static readonly TypeRepository Types = new TypeRepository();
}

/// <summary>Scope lookups: the same repository as Repositories.Types.</summary>
internal static class TypeRegistry
{
    public static TypeRepository Scopes => Repositories.Types;
}

/// <summary>The names of special scopes.</summary>
internal static class ScopeNames
{
    /// <summary>The scope name of the global namespace: empty, as in TypeEntry.Scope.Name.</summary>
    public const string GlobalNamespace = "";
}
