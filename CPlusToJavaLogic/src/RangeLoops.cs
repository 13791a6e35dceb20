/// <summary>
/// Tests on the range expression of a range-based for loop.
/// </summary>
internal static class RangeLoops
{
    /// <summary>
    /// True when the expression can be iterated: a braced list, a string, or a variable whose type
    /// is a standard container or an array.
    /// </summary>
    public static bool IsIterable(string expression)
    {
        string text = (expression ?? "").Trim();
        if (text.Length == 0)
            return false;
        if (text[0] == '{' || text[0] == '"')
            return true;

        if (CPlusToJavaLogic.CPlusCodeAnalysis.IsCollectionVariable(text, int.MaxValue - 1))
            return true;
        TypeEntry entry = SymbolTable.Instance?.FindType(text, int.MaxValue - 1);
        if (entry == null)
            return false;
        string type = entry.Type.Trim();
        return type.EndsWith("]") || TypeHelper.TypeFromName(type) == BasicType.String;
    }
}
