/// <summary>
/// Chooses the method name an operator use is converted to.
/// </summary>
internal static class MethodNames
{
    /// <summary>
    /// An explicitly given method name wins; otherwise the operator's own method name is used.
    /// </summary>
    public static string GetMethodName(string operatorMethodName, string explicitMethodName)
    {
        return string.IsNullOrEmpty(explicitMethodName) ? operatorMethodName : explicitMethodName;
    }
}
