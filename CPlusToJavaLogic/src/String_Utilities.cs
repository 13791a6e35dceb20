/// <summary>Ordinal search helpers used by Helpers.Java and Rule_Checks.Java.</summary>
internal static class String_Utilities
{
    public static int IndexOfOrdinal(string text, string find) => StringSplicer.OrdinalIndexOf(text, find);

    public static int ConverterIndexOf(string text, string find) => StringSplicer.OrdinalIndexOf(text, find);
}
