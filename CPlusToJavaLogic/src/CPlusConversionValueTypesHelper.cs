/// <summary>
/// Splits C++ type text such as "std::map&lt;int, std::string&gt;" into its parts.
/// </summary>
internal static class CPlusConversionValueTypesHelper
{
    /// <summary>
    /// Takes the first type name off typeText. For "map&lt;int, string&gt;" subType is "map" and
    /// remaining is "int, string" (the type arguments, then whatever followed the closing '&gt;');
    /// for "int, string" subType is "int" and remaining is " string". separator is the character
    /// that ended the name ('&lt;', ',' or '\0' at the end of the text).
    /// </summary>
    public static void BreakIntoSubTypes(string typeText, out string subType, out string remaining, out char separator)
    {
        typeText = typeText ?? "";
        int depth = 0;
        for (int i = 0; i < typeText.Length; i++)
        {
            char c = typeText[i];
            if (c == '(' || c == '[')
                depth++;
            else if (c == ')' || c == ']')
                depth--;
            else if (depth == 0 && c == '<')
            {
                int close = MethodHeaderReader.MatchingClose(typeText, i, '<', '>');
                subType = typeText.Substring(0, i).Trim();
                separator = '<';
                if (close == -1)
                {
                    remaining = typeText.Substring(i + 1).Trim();
                    return;
                }
                string inner = typeText.Substring(i + 1, close - i - 1).Trim();
                string after = typeText.Substring(close + 1).Trim();
                if (after.StartsWith(","))
                    after = after.Substring(1);
                remaining = after.Trim().Length == 0 ? inner : inner + ", " + after.Trim();
                return;
            }
            else if (depth == 0 && (c == ',' || c == '>'))
            {
                subType = typeText.Substring(0, i).Trim();
                remaining = typeText.Substring(i + 1);
                if (remaining.Trim().Length == 0)
                    remaining = "";
                separator = c;
                return;
            }
        }

        subType = typeText.Trim();
        remaining = "";
        separator = '\0';
    }

    /// <summary>
    /// The unqualified name of a type without pointer, reference or cv decoration:
    /// "const std::string&amp;" gives "string" and "java.util.ArrayList" gives "ArrayList".
    /// </summary>
    public static string GetSimpleTypeName(string typeName)
    {
        string name = (typeName ?? "").Trim().TrimEnd('*', '&', '^', ' ');
        foreach (string qualifier in new[] { "const ", "volatile ", "struct ", "class ", "enum ", "typename " })
        {
            while (name.StartsWith(qualifier))
                name = name.Substring(qualifier.Length).TrimStart();
        }
        if (name.EndsWith(" const"))
            name = name.Substring(0, name.Length - " const".Length).TrimEnd('*', '&', ' ');

        int scope = name.LastIndexOf("::");
        if (scope > -1)
            name = name.Substring(scope + 2);
        int dot = name.LastIndexOf('.');
        if (dot > -1)
            name = name.Substring(dot + 1);
        // "unsigned int" and similar multi-word built-in names become one word ("unsignedInt").
        string[] words = name.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 1)
        {
            name = words[0];
            for (int i = 1; i < words.Length; i++)
                name += char.ToUpperInvariant(words[i][0]) + words[i].Substring(1);
        }
        return name;
    }
}
