using System.Collections.Generic;
using System.Text;

/// <summary>The program's name for GlobalMembers (the generated Globals classes).</summary>
public static class Globals
{
    /// <summary>
    /// Each member forwards to GlobalMembers unchanged, so both names give the same results.
    /// </summary>
    public static bool HasGlobals => GlobalMembers.HasGlobalsCode;
    public static IReadOnlyList<string> Packages => GlobalMembers.Namespaces;
    public static string GetCode(string package) => GlobalMembers.GetGlobalsClass(package);
    public static StringBuilder BuildClass(string code) => GlobalMembers.FormatGlobalsCode(code);
}
