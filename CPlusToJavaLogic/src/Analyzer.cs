/// <summary>The four analysis passes the program runs on each file, in this order.</summary>
public enum AnalysisPass
{
    Types,
    Members,
    Bodies,
    Usages
}

/// <summary>
/// Runs the source-information passes (SourceInfoPass) for the program.
/// </summary>
public static class Analyzer
{
    /// <summary>
    /// Runs the SourceInfoPass pass that does what the program's pass asks for. Types registers
    /// the types (Translational); Members comes before the member pass and only re-reads
    /// namespaces and using directives (Namespaces); Bodies reads headers, bodies, fields and
    /// globals (Members, the only pass that reads registerGlobals, which the program passes to
    /// Bodies alone); Usages, last, copies inherited members (BaseClassMembers). A second
    /// Translational or Members run in place of Namespaces would file operators, static members,
    /// enum constants and the "this"/"super" entries twice.
    /// </summary>
    public static void Analyze(string code, AnalysisPass pass, bool startInsideMethod, bool registerGlobals, string fileName)
    {
        // Types->Translational, Members->Namespaces, Bodies->Members (reads bodies and the globals flag), Usages->BaseClassMembers (needs all members).
        SourceInfoPass.AcquireSourceInfo(code, ToSourceInfoPass(pass), startInsideMethod, registerGlobals, fileName);
    }

    internal static SourceInfoPassKind ToSourceInfoPass(AnalysisPass pass) => pass switch
    {
        AnalysisPass.Types => SourceInfoPassKind.Translational,
        AnalysisPass.Members => SourceInfoPassKind.Namespaces,
        AnalysisPass.Bodies => SourceInfoPassKind.Members,
        _ => SourceInfoPassKind.BaseClassMembers
    };

    /// <summary>
    /// True when the code is a loose statement snippet rather than a full file.
    /// </summary>
    public static bool IsDeclarationOnly(string code)
    {
        return SourceInfoPass.IsStatementSnippet(code);
    }
}

/// <summary>What is known about the input being converted.</summary>
internal static class ConversionInput
{
    /// <summary>True while a pasted snippet (not a file or folder) is being converted.</summary>
    public static bool IsSnippet { get; set; }
}
