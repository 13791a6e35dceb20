using System.Collections.Generic;

/// <summary>
/// A stack of brace counters, one per open type or namespace scope: PushScope opens a scope, "{" and
/// "}" count in the innermost one, and PopScope drops it once its count is back to zero. Unlike the
/// named enclosure stacks of the first cleanup pass, nothing is popped automatically.
/// </summary>
public sealed class BraceDepthStack
{
	private readonly Stack<int> depths = new Stack<int>();

	public void PushScope() => depths.Push(0);

	public void PopScope()
	{
		if (depths.Count > 0)
			depths.Pop();
	}

	public void OpenBrace()
	{
		if (depths.Count > 0)
			depths.Push(depths.Pop() + 1);
	}

	public void CloseBrace()
	{
		if (depths.Count > 0)
			depths.Push(depths.Pop() - 1);
	}

	/// <summary>The innermost scope's count, -1 with no open scope.</summary>
	public int CurrentBraceDepth => depths.Count > 0 ? depths.Peek() : -1;
}
