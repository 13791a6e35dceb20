using System.Collections.Generic;

/// <summary>
/// Names used by CPlusHelperMethods for C++ library types and user replacements.
/// </summary>
internal static class CPlusMethodHelpers
{
    /// <summary>
    /// Adds the names that are constructed with call syntax and need "new" in Java: standard
    /// containers ("vector&lt;int&gt;(n)") and the members of the user-declared replacements.
    /// </summary>
    public static void PopulateCPlusUserDefinedReplacementFunctionDeclarations(List<string> candidates)
    {
        // "list", "map", "set", "stack" and "queue" are left out: they are common names of user
        // functions and variables, which must not get "new".
        StlType[] constructibleTypes = { StlType.STLVector, StlType.STLDeque, StlType.STLUnorderedMap, StlType.STLUnorderedSet };
        // The preprocessing has written a std-qualified container as the Java collection ("java.util.ArrayList").
        foreach (StlType type in constructibleTypes)
        {
            AddOnce(candidates, StlTypeName(type));
            AddOnce(candidates, CollectionTypes.GetFullTypeName(type));
        }

        foreach (UserDefinedMethodReplacement replacement in CSharpUserDefinedMethodsReplacement.All)
        {
            if (replacement._replacementMember.Length > 0)
                AddOnce(candidates, replacement._replacementMember + "DorbevoNameManglePostfix");
        }
    }

    /// <summary>The unqualified C++ name of a standard library container ("vector", "map", ...).</summary>
    public static string StlTypeName(StlType type)
    {
        switch (type)
        {
            case StlType.STLVector: return "vector";
            case StlType.STLLinkedList: return "list";
            case StlType.STLDeque: return "deque";
            case StlType.STLMap: return "map";
            case StlType.STLUnorderedMap: return "unordered_map";
            case StlType.STLSet: return "set";
            case StlType.STLUnorderedSet: return "unordered_set";
            case StlType.STLStack: return "stack";
            case StlType.STLQueue: return "queue";
            default: return "";
        }
    }

    private static void AddOnce(List<string> list, string name)
    {
        if (name.Length > 0 && !list.Contains(name))
            list.Add(name);
    }
}
