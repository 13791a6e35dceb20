/// <summary>
/// An indexer (operator[]) of a declared type: the name its get/set methods are known by and the
/// element type it returns.
/// </summary>
internal sealed class IndexerInfo
{
    public IndexerInfo(string name, string typeName)
    {
        Name = name ?? "";
        TypeName = typeName ?? "";
    }

    public string Name { get; }

    public string TypeName { get; }
}
