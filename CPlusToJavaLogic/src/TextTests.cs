/// <summary>Token tests used by ContainerConversion.</summary>
internal static class TextTests
{
    /// <summary>True when token occurs in the text as a whole word.</summary>
    public static bool ContainsToken(string text, string token) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, token, 0, true) > -1;

    public static bool EndsWithToken(string text, string token) => StringSplicer.OrdinalEndsWith(text, token);
}
