global using DeclaredTypeKind = UserDefinedTypeKind;

using System.Collections.Generic;

/// <summary>
/// A type declared in the converted code, as the analysis passes record it in ConversionContext:
/// its source and Java names, kind, base types, overloaded operators, indexers, and for a function
/// pointer type its signature.
/// </summary>
internal sealed class DeclaredType
{
    private readonly List<OperatorOverload> operatorOverloads = new List<OperatorOverload>();
    private readonly List<IndexerInfo> indexers = new List<IndexerInfo>();

    public DeclaredType(string sourceName, string javaName, int typeArgumentCount, DeclaredTypeKind kind)
    {
        SourceName = sourceName ?? "";
        JavaName = string.IsNullOrEmpty(javaName) ? SourceName : javaName;
        TypeArgumentCount = typeArgumentCount;
        Kind = kind;
    }

    /// <summary>The name as declared in C++ (without type arguments).</summary>
    public string SourceName { get; }

    /// <summary>The name the type has in the Java output.</summary>
    public string JavaName { get; }

    public int TypeArgumentCount { get; }

    public DeclaredTypeKind Kind { get; }

    /// <summary>True when the type declares a function call operator ("operator()"), so its objects are called through the functor method.</summary>
    public bool HasCallOperator { get; set; }

    /// <summary>The base types from the class header, or null when it has none.</summary>
    public List<BaseTypeReference> BaseTypes { get; set; }

    public IReadOnlyList<OperatorOverload> OperatorOverloads => operatorOverloads;

    public IReadOnlyList<IndexerInfo> Indexers => indexers;

    // Function pointer (delegate) types only.
    public bool SkipMethodReference { get; set; }
    public bool FunctionPointerReturnsVoid { get; set; }
    public string FunctionPointerParameters { get; set; } = "";

    public void AddOperatorOverload(OperatorOverload overload)
    {
        operatorOverloads.Add(overload);
    }

    public void AddIndexer(IndexerInfo indexer) => indexers.Add(indexer);

    public void AddBaseType(BaseTypeReference baseType)
    {
        if (BaseTypes == null)
            BaseTypes = new List<BaseTypeReference>();
        BaseTypes.Add(baseType);
    }

    /// <summary>
    /// The function pointer signature: whether assignments to it are left without a method
    /// reference, whether it returns void, and its parameter list text ("" for none).
    /// </summary>
    public void GetFunctionPointerInfo(out bool skipMethodReference, out bool returnsVoid, out string parameters)
    {
        skipMethodReference = SkipMethodReference;
        returnsVoid = FunctionPointerReturnsVoid;
        parameters = FunctionPointerParameters ?? "";
    }
}
