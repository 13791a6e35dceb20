/// <summary>Comment marks written into converted code.</summary>
internal static class Code_Markers
{
	/// <summary>Starts a Java line comment.</summary>
	public const string CommentStart = "//";

	/// <summary>Put in front of C++ text that has no Java form, so it stays in the output as a comment.</summary>
	public const string EscapePrefix = CommentStart;
}

internal static class CPlusToCSharpOptions
{
	/// <summary>Starts the comment that may follow the code on a line.</summary>
	public const string PossibleFollowingCommentStart = Code_Markers.CommentStart;
}
