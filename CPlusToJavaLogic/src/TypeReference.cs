/// <summary>
/// A type as named at a variable's declaration: the name and its type argument list.
/// </summary>
internal sealed class TypeReference
{
    public TypeReference(string name, string typeArguments)
    {
        Name = name ?? "";
        TypeArguments = typeArguments ?? "";
    }

    public string Name { get; }

    /// <summary>The type argument list with its angle brackets ("&lt;int&gt;"), or "".</summary>
    public string TypeArguments { get; }

    public string FullName => Name + TypeArguments;

    /// <summary>The name is qualified with a C++ scope ("Outer::Inner").</summary>
    public bool IsScopeQualified => Name.Contains("::");

    /// <summary>The name is qualified with dots ("Outer.Inner", as after conversion).</summary>
    public bool IsDotQualified => Name.IndexOf('.') > -1;

    public override string ToString() => FullName;
}
