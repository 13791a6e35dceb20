/// <summary>
/// A member of a library type that is called differently in Java: "x.SourceName(args)" becomes
/// "x.JavaName(args)", or just "x" when JavaName is empty. ArgumentCount -1 matches any number of
/// arguments; ArgumentPrefix is put before each argument (e.g. "-" for fetch_sub → getAndAdd).
/// </summary>
internal sealed class MemberDescriptor
{
	public MemberDescriptor(string sourceName, string javaName, int argumentCount, string argumentPrefix = "")
	{
		SourceName = sourceName;
		JavaName = javaName;
		ArgumentCount = argumentCount;
		ArgumentPrefix = argumentPrefix ?? "";
	}

	public string SourceName { get; }
	public string JavaName { get; }
	public int ArgumentCount { get; }
	public string ArgumentPrefix { get; }

	public bool Matches(string memberName, int argumentCount) => memberName == SourceName && (ArgumentCount < 0 || ArgumentCount == argumentCount);
}
