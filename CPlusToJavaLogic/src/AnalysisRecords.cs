using System.Collections.Generic;

/// <summary>The namespaces met while reading the code, in the order first seen.</summary>
internal static class SeenNamespaces
{
    private static readonly List<string> namespaces = new List<string>();

    public static IReadOnlyList<string> Namespaces => namespaces;

    /// <summary>Records a namespace (dotted); the empty global namespace is not recorded.</summary>
    public static void RecordNamespace(string namespaceName)
    {
        string name = (namespaceName ?? "").Replace("::", ".");
        if (name.Length > 0 && !namespaces.Contains(name))
        {
            namespaces.Add(name);
        }
    }

    public static void Clear() => namespaces.Clear();
}

/// <summary>How many types of each kind the analysis registered.</summary>
internal static class RegisteredTypeCounts
{
    private static readonly Dictionary<UserDefinedTypeKind, int> counts = new Dictionary<UserDefinedTypeKind, int>();

    /// <summary>Counts one registered type of the kind.</summary>
    public static void CountType(UserDefinedTypeKind kind)
    {
        counts.TryGetValue(kind, out int count);
        counts[kind] = count + 1;
    }

    public static int Count(UserDefinedTypeKind kind) => counts.TryGetValue(kind, out int count) ? count : 0;

    public static void Clear() => counts.Clear();
}

/// <summary>How many code lines the analysis has read (comments and blank lines excluded).</summary>
internal static class CodeLineCounter
{
    public static int LinesRead { get; private set; }

    /// <summary>Counts one code line.</summary>
    public static void CountLine() => LinesRead++;

    public static void Clear() => LinesRead = 0;
}

/// <summary>Removes a leading attribute ("[[maybe_unused]] x = 1" gives "x = 1").</summary>
internal static class TypeReplacerTransformer
{
    public static void RemoveLeadingAttributes(ref string text)
    {
        string trimmed = text.TrimStart();
        while (trimmed.StartsWith('['))
        {
            int depth = 0;
            int end = -1;
            for (int i = 0; i < trimmed.Length; i++)
            {
                if (trimmed[i] == '[')
                {
                    depth++;
                }
                else if (trimmed[i] == ']')
                {
                    depth--;
                    if (depth == 0)
                    {
                        end = i;
                        break;
                    }
                }
            }
            if (end == -1)
            {
                break;
            }
            trimmed = trimmed.Substring(end + 1).TrimStart();
        }
        text = trimmed;
    }

    /// <summary>
    /// Drops the C++ integer suffixes (u, l, ul, ll, ull in any case) from the numbers in the value
    /// after "=" ("1u &lt;&lt; 3" gives "1 &lt;&lt; 3"); the text before "=" is unchanged.
    /// </summary>
    public static void RemoveIntegerSuffixes(ref string text)
    {
        int equals = text.IndexOf('=');
        int start = equals + 1;
        System.Text.StringBuilder result = new System.Text.StringBuilder(text.Substring(0, start));
        int i = start;
        while (i < text.Length)
        {
            char c = text[i];
            if (char.IsDigit(c) && (i == 0 || !(char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_' || text[i - 1] == '.')))
            {
                int end = i;
                bool hex = c == '0' && i + 1 < text.Length && (text[i + 1] == 'x' || text[i + 1] == 'X');
                if (hex)
                {
                    end += 2;
                }
                while (end < text.Length && (char.IsDigit(text[end]) || hex && System.Uri.IsHexDigit(text[end]) || text[end] == '\''))
                {
                    end++;
                }
                result.Append(text, i, end - i);
                int suffixEnd = end;
                while (suffixEnd < text.Length && "uUlL".IndexOf(text[suffixEnd]) > -1)
                {
                    suffixEnd++;
                }
                bool suffixOnly = suffixEnd == text.Length || !(char.IsLetterOrDigit(text[suffixEnd]) || text[suffixEnd] == '_');
                if (!suffixOnly)
                {
                    result.Append(text, end, suffixEnd - end);
                }
                i = suffixEnd;
                continue;
            }
            result.Append(c);
            i++;
        }
        text = result.ToString();
    }
}

/// <summary>
/// The members of unscoped enums, which C++ code names without the enum; the converted code
/// qualifies them with their enum ("RED" becomes "Color.RED").
/// </summary>
internal static class EnumValueQualifier
{
    private static readonly Dictionary<string, string> enumByMember = new Dictionary<string, string>();

    /// <summary>Records that a member of an unscoped enum can be named alone.</summary>
    public static void AddUnscopedMember(string enumName, string memberName, string qualifier)
    {
        if (string.IsNullOrEmpty(memberName) || string.IsNullOrEmpty(enumName))
        {
            return;
        }
        string qualifiedEnum = string.IsNullOrEmpty(qualifier) ? enumName : qualifier + "." + enumName;
        enumByMember[memberName] = qualifiedEnum;
    }

    /// <summary>The qualified enum an unscoped member belongs to, or null.</summary>
    public static string GetEnumOf(string memberName) => enumByMember.TryGetValue(memberName, out string qualifiedEnum) ? qualifiedEnum : null;

    public static IReadOnlyDictionary<string, string> Members => enumByMember;

    public static void Clear() => enumByMember.Clear();

    /// <summary>
    /// Qualifies, in an enum value expression, the members of other unscoped enums with their
    /// enum ("RED + 1" in enum Shade gives "Color.RED + 1"); members of the enum itself (named
    /// enumName, inside qualifier) are left as they are.
    /// </summary>
    public static void QualifyEnumMembers(ref string text, string qualifier, string enumName)
    {
        if (string.IsNullOrEmpty(text) || enumByMember.Count == 0)
        {
            return;
        }
        string ownEnum = string.IsNullOrEmpty(qualifier) ? enumName : qualifier + "." + enumName;
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                int end = StatementScan.SkipLiteral(text, i) + 1;
                result.Append(text, i, end - i);
                i = end;
                continue;
            }
            if ((char.IsLetter(c) || c == '_') && (i == 0 || !(char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_')))
            {
                int end = i;
                while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                {
                    end++;
                }
                string word = text.Substring(i, end - i);
                bool qualified = i > 0 && (text[i - 1] == '.' || text[i - 1] == ':');
                if (!qualified && enumByMember.TryGetValue(word, out string memberEnum) && memberEnum != ownEnum && memberEnum != enumName)
                {
                    result.Append(memberEnum).Append('.');
                }
                result.Append(word);
                i = end;
                continue;
            }
            result.Append(c);
            i++;
        }
        text = result.ToString();
    }
}
