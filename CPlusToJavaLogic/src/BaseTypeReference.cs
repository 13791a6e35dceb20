using System.Collections.Generic;

/// <summary>
/// One base type named in a class header ("class D : public B&lt;int&gt;"): its simple name, the
/// name as written, its full converted name, its type arguments and whether it is inherited as
/// an interface.
/// </summary>
public sealed class BaseTypeReference
{
    public BaseTypeReference(string name, string sourceName, string fullName, string typeArguments, bool isInterface)
    {
        Name = name ?? "";
        SourceName = sourceName ?? "";
        FullName = fullName ?? "";
        TypeArguments = typeArguments ?? "";
        TypeArgumentCount = TypeArguments.Length > 0 ? TypeArgumentUtilities.CountTypeArguments(TypeArguments) : 0;
        IsInterface = isInterface;
    }

    /// <summary>Simple name, without qualifier or type arguments.</summary>
    public string Name { get; }
    /// <summary>The name as written in the header, without type arguments.</summary>
    public string SourceName { get; }
    /// <summary>The full (qualified, converted) name.</summary>
    public string FullName { get; }
    /// <summary>The type argument list as written, including the angle brackets ("" if none).</summary>
    public string TypeArguments { get; }
    public int TypeArgumentCount { get; }
    /// <summary>True when the base is a type that is inherited as an interface.</summary>
    public bool IsInterface { get; }
}

/// <summary>How a class inherits one of its bases.</summary>
public enum InheritanceKind
{
    NotApplicable,
    PublicInheritance,
    ProtectedInheritance,
    PrivateInheritance
}
