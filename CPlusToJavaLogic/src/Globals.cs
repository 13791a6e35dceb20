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

/// <summary>The "using namespace" directives the analysis records.</summary>
internal static partial class NamespaceUsings
{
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
        if (!NamespaceUsings.HasUsing(namespaceName))
        {
            NamespaceUsings.AddUsing(namespaceName);
        }
    }
}
