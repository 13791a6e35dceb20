/// <summary>
/// Java-specific type adjustments.
/// </summary>
internal static class LangLogic_Java
{
    /// <summary>
    /// Replaces the Windows COM/ATL string and variant types, which have no Java counterpart, by
    /// the Java types that hold the same values: "BSTR" becomes "String", "VARIANT" becomes
    /// "Object". Other type names are left unchanged.
    /// </summary>
    public static void ChangeConvertedTypeForKnownComVariables(ref string convertedType)
    {
        string simpleName = convertedType.Trim();
        int dot = simpleName.LastIndexOf('.');
        if (dot > -1)
            simpleName = simpleName.Substring(dot + 1);

        switch (simpleName)
        {
            case "BSTR":
            case "_bstr_t":
            case "CComBSTR":
            case "OLECHAR":
            case "LPOLESTR":
            case "LPCOLESTR":
                convertedType = "String";
                break;
            case "VARIANT":
            case "_variant_t":
            case "CComVariant":
            case "COleVariant":
            case "IUnknown":
            case "IDispatch":
                convertedType = "Object";
                break;
            case "VARIANT_BOOL":
                convertedType = "Boolean";
                break;
        }
    }
}
