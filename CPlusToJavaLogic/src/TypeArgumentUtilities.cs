using System.Collections.Generic;
using System.Text;

/// <summary>Helpers for type argument lists ("&lt;A, B&lt;C&gt;&gt;") and qualified type names.</summary>
internal static class TypeArgumentUtilities
{
    /// <summary>
    /// Looks up the type that declares a member: the class named definingClassName, else the
    /// interface named definingInterfaceName, else the candidate class passed in. On success the
    /// candidates receive the type's qualified name and its first base name.
    /// </summary>
    public static bool FindDeclaringType<TFlags>(string definingClassName, TFlags flags, string definingInterfaceName, ref string className, ref string typeSuffix, ref string baseName, bool exactArity)
    {
        int arity = exactArity ? CountTypeArguments(typeSuffix) : -1;
        UserTypeInfo found = null;
        foreach (string candidate in new[] { definingClassName, definingInterfaceName, className })
        {
            if (!string.IsNullOrEmpty(candidate))
            {
                found = CPlusToJavaLogic.ClassMembers.Instance.ResolveUserType(candidate, arity);
                if (found != null)
                {
                    break;
                }
            }
        }
        if (found == null)
        {
            return false;
        }
        className = found.QualifiedName;
        if (found.BaseTypes.Count > 0)
        {
            baseName = found.BaseTypes[0].FullName;
        }
        return true;
    }

    /// <summary>The class part of a dotted member name: "A.B.m" gives "A.B"; no dot gives "".</summary>
    public static string GetClassPart(string name)
    {
        int dot = name.LastIndexOf('.');
        return dot > 0 ? name.Substring(0, dot) : "";
    }

    /// <summary>
    /// Counts the top-level type arguments of an argument list, with or without its angle
    /// brackets: "&lt;int, long&gt;" gives 2, "" gives 0.
    /// </summary>
    public static int CountTypeArguments(string typeArguments) => TemplateArgs.GetTemplateArgCount(typeArguments);

    /// <summary>
    /// The element type of an array type: the text without its last "[...]" rank, or "" when the
    /// text does not end with one ("int[][]" gives "int[]").
    /// </summary>
    public static string GetArrayElementType(string typeText)
    {
        if (string.IsNullOrEmpty(typeText))
        {
            return "";
        }
        string trimmed = typeText.TrimEnd();
        if (!trimmed.EndsWith(']'))
        {
            return "";
        }
        int depth = 0;
        for (int i = trimmed.Length - 1; i >= 0; i--)
        {
            if (trimmed[i] == ']')
            {
                depth++;
            }
            else if (trimmed[i] == '[')
            {
                depth--;
                if (depth == 0)
                {
                    return trimmed.Substring(0, i).TrimEnd();
                }
            }
        }
        return "";
    }

    /// <summary>
    /// Splits a type argument list at its top-level commas: "&lt;A, B&lt;C, D&gt;&gt;" gives "A" and
    /// "B&lt;C, D&gt;".
    /// </summary>
    public static IReadOnlyList<string> SplitTypeArguments(string typeArguments)
    {
        string text = (typeArguments ?? "").Trim();
        return text.Trim('<', '>').Trim().Length == 0 ? new List<string>() : TemplateArgs.GetTypeArgs(text.StartsWith('<') ? text : "<" + text + ">");
    }
}
