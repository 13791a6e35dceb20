/// <summary>
/// C++ type text split into its parts: "const std::vector&lt;int&gt;*" has IsConst true, Name
/// "std::vector", TemplateArguments "&lt;int&gt;" and Modifiers "*".
/// </summary>
public sealed class CppTypeName
{
    public string Text { get; }
    public bool IsConst { get; }
    public string Name { get; }
    public string TemplateArguments { get; }
    public string Modifiers { get; }

    public bool IsPointer => Modifiers.IndexOf('*') > -1;
    public bool IsReference => Modifiers.IndexOf('&') > -1;

    public CppTypeName(string text, bool isConst, string name, string templateArguments, string modifiers)
    {
        Text = text;
        IsConst = isConst;
        Name = name;
        TemplateArguments = templateArguments;
        Modifiers = modifiers;
    }

    public static CppTypeName Parse(string typeText)
    {
        // A null input parses like "", giving empty Name, TemplateArguments and Modifiers.
        string text = (typeText ?? "").Trim();
        string rest = text;
        bool isConst = false;
        if (rest.StartsWith("const "))
        {
            isConst = true;
            rest = rest.Substring("const ".Length).TrimStart();
        }
        // A trailing const also sets IsConst, so "char* const" gives Name "char" and Modifiers
        // "*".
        if (rest.EndsWith(" const"))
        {
            isConst = true;
            rest = rest.Substring(0, rest.Length - " const".Length).TrimEnd();
        }

        // Walks back over '*', '&', '^' and spaces; spaces are then dropped, so "int * &" gives
        // Modifiers "*&".
        int modifiersStart = rest.Length;
        while (modifiersStart > 0 && (rest[modifiersStart - 1] == '*' || rest[modifiersStart - 1] == '&' || rest[modifiersStart - 1] == ' ' || rest[modifiersStart - 1] == '^'))
            modifiersStart--;
        string modifiers = rest.Substring(modifiersStart).Replace(" ", "");
        rest = rest.Substring(0, modifiersStart);

        string templateArguments = "";
        // The split is at the first '<', and only when the rest ends with '>': "std::map<int,
        // std::vector<int>>" gives Name "std::map". Otherwise the '<' stays in Name.
        int angle = rest.IndexOf('<');
        if (angle > -1 && rest.EndsWith(">"))
        {
            templateArguments = rest.Substring(angle);
            rest = rest.Substring(0, angle).TrimEnd();
        }

        // Text is the whole trimmed input, const and modifiers included, which is what ToString
        // returns.
        return new CppTypeName(text, isConst, rest, templateArguments, modifiers);
    }

    public override string ToString() => Text;
}
