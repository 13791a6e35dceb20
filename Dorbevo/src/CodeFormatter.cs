/// <summary>
/// The final pass: Java-specific clean-up and layout of converted code.
/// </summary>
internal static class CodeFormatter
{
    public static string Format(string code, string fileName, bool isFragment) => CPlusToJavaLogic.LorriVikMain.Execute(code, fileName, isFragment);
}
