using System.Collections.Generic;

/// <summary>
/// The user-declared function replacements (see UserDefinedMethodReplacement).
/// </summary>
internal static class CSharpUserDefinedMethodsReplacement
{
    private static readonly List<UserDefinedMethodReplacement> replacements = new List<UserDefinedMethodReplacement>();

    public static IReadOnlyList<UserDefinedMethodReplacement> All => replacements;

    public static void Add(UserDefinedMethodReplacement replacement) => replacements.Add(replacement);

    public static void Clear() => replacements.Clear();

    /// <summary>
    /// The replacement declared for the C++ function cPlusFunctionName that maps to
    /// replacementFunctionName and takes argumentCount arguments (a negative count matches any),
    /// or null.
    /// </summary>
    public static UserDefinedMethodReplacement GetUserDefinedReplacement(string replacementFunctionName, int argumentCount, string cPlusFunctionName)
    {
        foreach (UserDefinedMethodReplacement replacement in replacements)
        {
            if (replacement._replacementFunctionName == replacementFunctionName && replacement._cPlusFunctionName == cPlusFunctionName &&
                (argumentCount < 0 || replacement.ArgumentCount == argumentCount))
                return replacement;
        }
        return null;
    }
}
