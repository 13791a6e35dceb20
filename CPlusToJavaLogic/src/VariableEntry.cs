global using StaticSupport = Behavior;

/// <summary>
/// A variable whose uses are being converted: its name, the class and namespace that declare it,
/// and whether it is a member (field) rather than a local or parameter.
/// </summary>
internal sealed class VariableEntry
{
    public VariableEntry(string name, string declaringClass, string @namespace, bool isMember)
    {
        Name = name ?? "";
        DeclaringClass = declaringClass ?? "";
        Namespace = @namespace ?? "";
        IsMember = isMember;
    }

    public string Name { get; }
    public string DeclaringClass { get; }
    public string Namespace { get; }
    public bool IsMember { get; }
}
