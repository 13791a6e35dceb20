/// <summary>
/// Holds mutable translation state as public static fields with no logic of their own, so every
/// caller shares and can overwrite the same values.
/// </summary>
public static class CPlusToJavaTranslator
{
    public static string CurrentSource;
    public static bool SameAssingStatement;
    public static bool SameAssingStatementJava;
    public static bool SameAssingStatementPy;
    public static string NamespaceModule = "";
    public static string NamespaceParent = "";
    public static bool IsFirstStatement = true;
}
