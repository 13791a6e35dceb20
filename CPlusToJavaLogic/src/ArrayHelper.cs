global using ArrayHelper = Helper_Class_Utilities;

/// <summary>
/// The names SizedArrays and HelperFlags use for the "Arrays" helper class (ArrayHelper).
/// </summary>
internal static partial class Helper_Class_Utilities
{
    public static string ClassName => HelperClassName;

    public static string ClassText => HelperClassInClassCode;
}
