/// <summary>
/// Whether the code being converted defines its own function with a library function's name, in
/// which case the library call is not rewritten. Uses the symbol table's method list.
/// </summary>
internal static class UserFunctions
{
    /// <summary>A function of that name and arity declared in the given namespace or class.</summary>
    public static bool IsDefined(string name, string scopeName, int parameterCount)
    {
        SymbolTable table = SymbolTable.Instance;
        if (table == null)
            return false;
        string bareName = BareName(name);
        return table.HasMethod(bareName, parameterCount, scopeName) || table.HasMethod(bareName, parameterCount, "");
    }

    /// <summary>A global (or std) function of that name and arity.</summary>
    public static bool IsDefined(string name, int parameterCount)
    {
        return IsDefined(name, "std", parameterCount);
    }

    private static string BareName(string name)
    {
        int scope = name.LastIndexOf("::");
        return scope == -1 ? name : name.Substring(scope + 2);
    }
}
