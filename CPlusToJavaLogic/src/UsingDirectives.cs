/// <summary>
/// What the using directives of the current file bring into scope.
/// </summary>
internal static class UsingDirectives
{
    /// <summary>
    /// True when std members may be written unqualified: the file has "using namespace std" (or
    /// it is assumed for snippets). A non-empty name that is already qualified also counts.
    /// </summary>
    public static bool IsStdNamespaceInScope(string name) => CPlusCodeAnalysis.IsStdNamespaceAssumed(name ?? "");
}
