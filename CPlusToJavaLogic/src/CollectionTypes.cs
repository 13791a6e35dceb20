/*
 * Translates between C++ standard container names, Java collection names and CollectionKind, using
 * two tables: mappings for the C++ side and javaKinds for Java simple names. C++ lookups go
 * through FindByCPlusName, which normalises the name and looks for an exact match. Java lookups go
 * through SimpleName, which keeps the text after the last dot. Several C++ names share one Java
 * name and kind, so the reverse lookups return the first entry that matches in table order.
 * StlCollection is another alias of CollectionKind.
 */
global using StlCollection = CollectionKind;

using System.Collections.Generic;

/// <summary>
/// The standard library containers and the Java collections they become ("std::vector" is
/// "ArrayList", full name "java.util.ArrayList").
/// </summary>
internal static class CollectionTypes
{
    private sealed class Mapping
    {
        public string CPlusName;
        public string TargetName;
        public CollectionKind Kind;
    }

    /// <summary>
    /// The order matters. ToCPlusName and GetTypeName stop at the first match, so "LinkedList"
    /// gives "std::list", and STLQueue gives "LinkedList" rather than "PriorityQueue".
    /// </summary>
    private static readonly Mapping[] mappings =
    {
        new Mapping { CPlusName = "std::vector", TargetName = "ArrayList", Kind = CollectionKind.STLVector },
        new Mapping { CPlusName = "std::list", TargetName = "LinkedList", Kind = CollectionKind.STLLinkedList },
        new Mapping { CPlusName = "std::forward_list", TargetName = "LinkedList", Kind = CollectionKind.STLLinkedList },
        new Mapping { CPlusName = "std::deque", TargetName = "ArrayDeque", Kind = CollectionKind.STLDeque },
        new Mapping { CPlusName = "std::map", TargetName = "TreeMap", Kind = CollectionKind.STLMap },
        new Mapping { CPlusName = "std::multimap", TargetName = "TreeMap", Kind = CollectionKind.STLMap },
        new Mapping { CPlusName = "std::unordered_map", TargetName = "HashMap", Kind = CollectionKind.STLUnorderedMap },
        new Mapping { CPlusName = "std::unordered_multimap", TargetName = "HashMap", Kind = CollectionKind.STLUnorderedMap },
        new Mapping { CPlusName = "std::set", TargetName = "TreeSet", Kind = CollectionKind.STLSet },
        new Mapping { CPlusName = "std::multiset", TargetName = "TreeSet", Kind = CollectionKind.STLSet },
        new Mapping { CPlusName = "std::unordered_set", TargetName = "HashSet", Kind = CollectionKind.STLUnorderedSet },
        new Mapping { CPlusName = "std::unordered_multiset", TargetName = "HashSet", Kind = CollectionKind.STLUnorderedSet },
        new Mapping { CPlusName = "std::stack", TargetName = "Stack", Kind = CollectionKind.STLStack },
        new Mapping { CPlusName = "std::queue", TargetName = "LinkedList", Kind = CollectionKind.STLQueue },
        new Mapping { CPlusName = "std::priority_queue", TargetName = "PriorityQueue", Kind = CollectionKind.STLQueue },
    };

    /// <summary>
    /// Interface names count as well. "List" gives STLVector, and "Map" and "Set" give the
    /// unordered kinds.
    /// </summary>
    private static readonly Dictionary<string, CollectionKind> javaKinds = new Dictionary<string, CollectionKind>
    {
        { "ArrayList", CollectionKind.STLVector }, { "List", CollectionKind.STLVector }, { "Vector", CollectionKind.STLVector },
        { "LinkedList", CollectionKind.STLLinkedList }, { "ArrayDeque", CollectionKind.STLDeque }, { "Deque", CollectionKind.STLDeque },
        { "TreeMap", CollectionKind.STLMap }, { "SortedMap", CollectionKind.STLMap }, { "HashMap", CollectionKind.STLUnorderedMap },
        { "Map", CollectionKind.STLUnorderedMap }, { "TreeSet", CollectionKind.STLSet }, { "SortedSet", CollectionKind.STLSet },
        { "HashSet", CollectionKind.STLUnorderedSet }, { "Set", CollectionKind.STLUnorderedSet }, { "Stack", CollectionKind.STLStack },
        { "Queue", CollectionKind.STLQueue }, { "PriorityQueue", CollectionKind.STLQueue }
    };

    /// <summary>The Java collection a C++ container becomes ("std::vector" or "vector" gives "ArrayList"), or "".</summary>
    public static string ToTargetName(string cPlusName)
    {
        Mapping mapping = FindByCPlusName(cPlusName);
        return mapping == null ? "" : mapping.TargetName;
    }

    /// <summary>The C++ container a Java collection comes from ("ArrayList" gives "std::vector"), or "".</summary>
    public static string ToCPlusName(string targetName)
    {
        // Qualified names work as well: "java.util.ArrayList" gives "std::vector".
        string name = SimpleName(targetName);
        foreach (Mapping mapping in mappings)
        {
            if (mapping.TargetName == name)
            {
                return mapping.CPlusName;
            }
        }
        return "";
    }

    /// <summary>The Java collection name of a container kind ("ArrayList" for vectors).</summary>
    public static string GetTypeName(CollectionKind kind)
    {
        // A kind with no entry, such as None, gives "". GetFullTypeName then also returns "".
        foreach (Mapping mapping in mappings)
        {
            if (mapping.Kind == kind)
            {
                return mapping.TargetName;
            }
        }
        return "";
    }

    /// <summary>The qualified Java collection name of a container kind ("java.util.ArrayList").</summary>
    public static string GetFullTypeName(CollectionKind kind)
    {
        string name = GetTypeName(kind);
        return name.Length == 0 ? "" : "java.util." + name;
    }

    /// <summary>The container kind of a C++ type name ("std::map&lt;K, V&gt;" gives STLMap).</summary>
    public static CollectionKind GetStlKind(string typeName)
    {
        Mapping mapping = FindByCPlusName(typeName);
        return mapping == null ? CollectionKind.None : mapping.Kind;
    }

    /// <summary>The container kind of a Java collection type name ("java.util.HashMap" gives STLUnorderedMap).</summary>
    public static CollectionKind GetJavaKind(string typeName)
    {
        // Unknown names, and a null name, give None.
        return javaKinds.TryGetValue(SimpleName(typeName), out CollectionKind kind) ? kind : CollectionKind.None;
    }

    /// <summary>True when the type name (C++ or Java, with or without type arguments) is a collection.</summary>
    public static bool IsCollection(string typeName)
    {
        // Null or empty gives false before either lookup runs.
        if (string.IsNullOrEmpty(typeName))
        {
            return false;
        }
        return FindByCPlusName(typeName) != null || GetJavaKind(typeName) != CollectionKind.None;
    }

    private static Mapping FindByCPlusName(string cPlusName)
    {
        if (string.IsNullOrEmpty(cPlusName))
        {
            return null;
        }
        string name = cPlusName.Trim();
        TemplateArgs.RemoveIndexingTemplate(ref name);
        // A dotted spelling such as "std.vector" is matched as "std::vector".
        name = name.Replace(".", "::");
        if (!name.StartsWith("std::"))
        {
            // Names qualified with any other namespace are rejected.
            if (name.Contains("::"))
            {
                return null;
            }
            // An unqualified name is treated as standard, so "vector" is looked up as
            // "std::vector".
            name = "std::" + name;
        }
        foreach (Mapping mapping in mappings)
        {
            if (mapping.CPlusName == name)
            {
                return mapping;
            }
        }
        return null;
    }

    private static string SimpleName(string typeName)
    {
        string name = (typeName ?? "").Trim();
        TemplateArgs.RemoveIndexingTemplate(ref name);
        // For "java.util.HashMap" this gives "HashMap"; a name without dots is returned whole.
        int dot = name.LastIndexOf('.');
        return dot > -1 ? name.Substring(dot + 1) : name;
    }
}
