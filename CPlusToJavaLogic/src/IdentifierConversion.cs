using System;

/// <summary>
/// Converts a C++ type name used as a template argument into its Java spelling.
/// </summary>
internal static class IdentifierConversion
{
    /// <summary>
    /// Rewrites name, templateArguments and modifiers for Java: "std::" is dropped, other "::"
    /// qualifiers become '.', a qualifier naming the current method's own class
    /// (currentClassQualified) or the class holding default-argument method references
    /// (methodRefClassName) is removed, and "const"/"volatile" modifiers are dropped. With
    /// keepQualifiers the remaining qualifiers are kept as written. Returns true when anything
    /// changed.
    /// </summary>
    public static bool TryConvertIdentifier(string methodRefClassName, UserDefinedTypeKind category, string currentClassQualified, ref string name, ref string templateArguments, ref string modifiers, bool keepQualifiers)
    {
        string newName = ConvertName(name, currentClassQualified, methodRefClassName, keepQualifiers);
        string newArguments = templateArguments;
        if (newArguments.Length > 0)
        {
            newArguments = newArguments.Replace("std::", "");
            if (!keepQualifiers)
                newArguments = newArguments.Replace("::", ".");
        }
        string newModifiers = modifiers;
        foreach (string word in new[] { "const", "volatile" })
        {
            int index = StatementSearch.WordIndex(newModifiers, word);
            if (index > -1)
                newModifiers = (newModifiers.Substring(0, index) + newModifiers.Substring(index + word.Length)).Trim();
        }

        bool changed = newName != name || newArguments != templateArguments || newModifiers != modifiers;
        name = newName;
        templateArguments = newArguments;
        modifiers = newModifiers;
        return changed;
    }

    private static string ConvertName(string name, string currentClassQualified, string methodRefClassName, bool keepQualifiers)
    {
        string result = name.Trim();
        if (result.StartsWith("::", StringComparison.Ordinal))
            result = result.Substring(2);
        if (result.StartsWith("std::", StringComparison.Ordinal))
            result = result.Substring(5);
        foreach (string owner in new[] { currentClassQualified, methodRefClassName })
        {
            if (!string.IsNullOrEmpty(owner))
            {
                if (result.StartsWith(owner + "::", StringComparison.Ordinal))
                    result = result.Substring(owner.Length + 2);
                else if (result.StartsWith(owner + ".", StringComparison.Ordinal))
                    result = result.Substring(owner.Length + 1);
            }
        }
        if (!keepQualifiers)
            result = result.Replace("::", ".");
        return result;
    }
}
