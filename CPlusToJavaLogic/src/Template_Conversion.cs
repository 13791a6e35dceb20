/// <summary>
/// Rewrites C++ template argument lists as Java generic argument lists.
/// </summary>
internal static class Template_Conversion
{
    /// <summary>
    /// Finds the first template argument list in text and returns the text with that list in
    /// Java form, e.g. "Foo&lt;unsigned int&gt;" gives "Foo&lt;Integer&gt;". Returns false, with
    /// streamlined set to text, when there is no complete list.
    /// </summary>
    public static bool FindTemplateSpecializerAndReplaceWithGenericSpecifier(string text, out string streamlined)
    {
        streamlined = text;
        int openAngle = text.IndexOf('<');
        if (openAngle < 1)
            return false;
        int closeAngle = Brackets.FindClosingAngleBracket(text, openAngle);
        if (closeAngle == -1)
            return false;
        string specifier = text.Substring(openAngle, closeAngle - openAngle + 1);
        TypeConversion.ConvertType(ref specifier);
        streamlined = text.Substring(0, openAngle) + specifier + text.Substring(closeAngle + 1);
        return true;
    }
}
