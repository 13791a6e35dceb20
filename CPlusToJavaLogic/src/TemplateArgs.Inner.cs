internal static partial class TemplateArgs
{
    /// <summary>
    /// The element type inside "&lt;T&gt;" (the value type of "&lt;K, V&gt;"), e.g. "int" for
    /// "&lt;int&gt;".
    /// </summary>
    public static string Inner(string templateArguments) => GetTemplateArgsSection(templateArguments);
}
