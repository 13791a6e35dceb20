using System.Collections.Generic;
using System.Text;

/// <summary>The program's name for GlobalMembers (the generated Globals classes).</summary>
public static class Globals
{
    public static bool HasGlobals => GlobalMembers.HasGlobalsCode;
    public static IReadOnlyList<string> Packages => GlobalMembers.Namespaces;
    public static string GetCode(string package) => GlobalMembers.GetGlobalsClass(package);
    public static StringBuilder BuildClass(string code) => GlobalMembers.FormatGlobalsCode(code);
}

/// <summary>The id name of GlobalMembers (AddReplacement is _g661).</summary>
internal static class _g652
{
    internal static void _g661(string name, string namespaceName, bool isMethod, int minParameterCount, int maxParameterCount) => GlobalMembers.AddReplacement(name, namespaceName, isMethod, minParameterCount, maxParameterCount);
}

/// <summary>The id name of NamespaceUsings.</summary>
internal static class _g671
{
    /// <summary>
    /// Called at the start of each analysis pass: a snippet converted with the option that assumes
    /// "using namespace std" gets that directive recorded as if it were written.
    /// </summary>
    internal static void AddAssumedStdUsing()
    {
        if (ConversionInput.IsSnippet && Options.Settings.AssumeUsingNamespaceStd)
        {
            _g685("std");
        }
    }
    /// <summary>Records a "using namespace" directive once, however many passes read it.</summary>
    internal static void _g685(string namespaceName)
    {
        if (!NamespaceUsings.HasUsing(namespaceName))
        {
            NamespaceUsings.AddUsing(namespaceName);
        }
    }
    internal static void _g688(string namespaceName, string typeName) => NamespaceUsings.AddType(namespaceName, typeName);
}
