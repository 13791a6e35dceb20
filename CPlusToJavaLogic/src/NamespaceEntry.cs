/// <summary>
/// A namespace met in the code; IsInUse records that converted code refers to it.
/// </summary>
internal sealed class NamespaceEntry
{
    public string Name { get; }
    public bool IsInUse { get; private set; }

    public NamespaceEntry(string name)
    {
        Name = name;
    }

    public void MarkInUse() => IsInUse = true;
}
