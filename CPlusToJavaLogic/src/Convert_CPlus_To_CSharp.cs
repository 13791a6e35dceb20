/// <summary>
/// Type questions asked about C++ type text.
/// </summary>
internal static class Convert_CPlus_To_CSharp
{
    private static readonly string[] SmartPointers = { "shared_ptr<", "unique_ptr<", "weak_ptr<", "auto_ptr<" };

    /// <summary>
    /// True when the C++ type denotes a reference to an object rather than the object itself: a
    /// raw pointer ("Foo*"), a managed handle ("Foo^") or a smart pointer ("std::shared_ptr&lt;Foo&gt;").
    /// Array slots of such types stay null instead of receiving new instances.
    /// </summary>
    public static bool IsReferenceType(string type)
    {
        string trimmed = (type ?? "").Trim();
        if (trimmed.EndsWith("*") || trimmed.EndsWith("^"))
            return true;
        if (trimmed.StartsWith("std::"))
            trimmed = trimmed.Substring("std::".Length);
        foreach (string smartPointer in SmartPointers)
        {
            if (trimmed.StartsWith(smartPointer))
                return true;
        }
        return false;
    }
}
