/*
 * Records "using namespace" directives and a map from namespace to known type names, both stored
 * with "." in place of "::". A using for N adds, for every namespace already known under N, a
 * replacement that expands "Sub::Type" to "N::Sub::Type", but only when Type is known in N.Sub.
 * ShortenReferences runs those replacements over a code fragment. Sub-namespaces registered after
 * the using get no replacement, while types added later still count because the lookup happens
 * when a replacement is applied. Reset clears all state and reseeds System.Collections.Generic
 * with the Java collection type names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class NamespaceUsings
{
    private static bool ContainsType(string typeName, string namespaceName)
    {
        return namespaceTypes.ContainsKey(namespaceName) && namespaceTypes[namespaceName].Contains(typeName);
    }

    private static List<string> GetSubNamespaces(string namespaceName)
    {
        List<string> results = new List<string>();
        foreach (string key in namespaceTypes.Keys)
        {
            // Matching on the prefix plus "." keeps "A" from matching "AB". For using "A", the key
            // "A.B.C" yields "B.C".
            if (ConversionHelperMethods.StartsWithAtIndex(key, 0, namespaceName + ".", false, true))
            {
                results.Add(key.Substring(namespaceName.Length + 1));
            }
        }
        return results;
    }

    public static void AddUsing(string namespaceName)
    {
        // No duplicate check here; AddUsingOnce supplies one.
        usings.Add(namespaceName.Replace("::", "."));

        string fullNamespace;
        List<string> subNamespaces = GetSubNamespaces(namespaceName.Replace("::", "."));
        for (int i = 0; i < subNamespaces.Count; i++)
        {
            // Example: using "std" with "std.chrono" known gives sub "chrono" and full
            // "std.chrono".
            fullNamespace = namespaceName.Replace("::", ".") + "." + subNamespaces[i];

            StandardToStandardReplacement replacement = new StandardToStandardReplacement(subNamespaces[i], fullNamespace);
            replacements.Add(replacement);
        }
    }

    public static void ShortenReferences(ref string code)
    {
        // Replacements only match "::"-joined text, so code without "::" is returned untouched.
        if (StringSplicer.OrdinalIndexOf(code, "::") == -1)
        {
            return;
        }

        for (int i = 0; i < replacements.Count; i++)
        {
            replacements[i].Apply(ref code);
        }
    }

    public static void Reset()
    {
        usings.Clear();
        replacements.Clear();
        namespaceTypes.Clear();

        if (!namespaceTypes.ContainsKey("System.Collections.Generic"))
        {
            // Reseeded on every reset, so standard collection types are known before any source
            // type is added.
            namespaceTypes.Add("System.Collections.Generic", new TypeSet());
            foreach (var item in StandardContainers.JavaCollectionTypeNames)
            {
                namespaceTypes["System.Collections.Generic"].Add(item);
            }
        }
    }

    public static bool IsKnownNamespace(string namespaceName)
    {
        return namespaceTypes.ContainsKey(namespaceName.Replace("::", "."));
    }

    public static void AddType(string namespaceName, string typeName)
    {
        // Types in the global namespace are not tracked.
        if (namespaceName == null || namespaceName.Length == 0)
        {
            return;
        }

        namespaceName = namespaceName.Replace("::", ".");
        typeName = typeName.Replace("::", ".");

        // TryAdd keeps an existing set, so types accumulate across calls.
        namespaceTypes.TryAdd(namespaceName, new TypeSet());
        namespaceTypes[namespaceName].Add(typeName);
    }

    /// <summary>
    /// Called at the start of each analysis pass: a snippet converted with the option that assumes
    /// "using namespace std" gets that directive recorded as if it were written.
    /// </summary>
    internal static void AddAssumedStdUsing()
    {
        if (ConversionInput.IsSnippet && Options.Settings.AssumeUsingNamespaceStd)
        {
            AddUsingOnce("std");
        }
    }

    /// <summary>Records a "using namespace" directive once, however many passes read it.</summary>
    internal static void AddUsingOnce(string namespaceName)
    {
        if (!HasUsing(namespaceName))
        {
            AddUsing(namespaceName);
        }
    }

    public static bool HasUsing(string namespaceName)
    {
        return usings.Contains(namespaceName.Replace("::", "."));
    }

    public static IReadOnlyList<string> Usings
    {
        get
        {
            // Returns the live list, not a copy.
            return usings;
        }
    }

    private static readonly List<string> usings = new List<string>();
    private static readonly Dictionary<string, TypeSet> namespaceTypes = new Dictionary<string, TypeSet>();
    private sealed class TypeSet
    {
        public void Add(string typeName)
        {
            if (!types.Contains(typeName))
            {
                types.Add(typeName);
            }
        }

        public bool Contains(string typeName)
        {
            return types.Contains(typeName);
        }

        private readonly HashSet<string> types = new HashSet<string>();
    }

    private static readonly List<StandardToStandardReplacement> replacements = new List<StandardToStandardReplacement>();
    /// <summary>
    /// Expands one sub-namespace prefix to its full namespace wherever the following name is a type
    /// known in that namespace.
    /// </summary>
    private sealed class StandardToStandardReplacement
    {
        readonly string subNamespace;
        readonly string fullNamespace;

        public StandardToStandardReplacement(string subNamespace, string fullNamespace)
        {
            this.subNamespace = subNamespace;
            this.fullNamespace = fullNamespace;
        }

        public void Apply(ref string code)
        {
            int matchIndex = -1;
            // Matches "Sub::" as a whole word outside literals; the next search starts one
            // character after the match.
            while ((matchIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(code, subNamespace.Replace(".", "::") + "::", matchIndex + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }

                // Skipped when the sub name is a registered type name or type suffix, so the "::"
                // is left as a class scope.
                if (!ClassMembers.Instance.IsRegisteredTypeName(subNamespace) && !ClassMembers.Instance.IsRegisteredTypeSuffix(subNamespace))
                {
                    int indexLastNameFragment = matchIndex + subNamespace.Replace(".", "::").Length;

                    // Only the first segment after "Sub::" is checked. For
                    // "chrono::duration::zero", the remaining name "duration::zero" becomes
                    // "duration", which is looked up in "std.chrono".
                    string remainingName = Identifiers.GetQualifiedIdentifierAtStart(code, indexLastNameFragment + "::".Length);

                    int firstDoubleColon = StringSplicer.OrdinalIndexOf(remainingName, "::");
                    if (firstDoubleColon > -1)
                    {
                        remainingName = remainingName.Substring(0, firstDoubleColon);
                    }

                    if (NamespaceUsings.ContainsType(remainingName.Replace("::", "."), fullNamespace))
                    {
                        code = StringSplicer.SpliceRange(code, matchIndex, subNamespace.Replace(".", "::").Length,
                            fullNamespace.Replace(".", "::"));
                        // Moves matchIndex by how much the text grew ("chrono" to "std::chrono" is
                        // +5). It then sits on the old sub-namespace inside the expanded text, so
                        // the next search skips it.
                        matchIndex += fullNamespace.Replace(".", "::").Length - subNamespace.Replace(".", "::").Length;
                    }
                }
            }
        }
    }
}
