using System.Collections.Generic;

/// <summary>Block-level line operations: block headers, next code lines, moving or commenting out a block.</summary>
public static class BlockOperations
{
	/// <summary>
	/// Comments out an "asm" line together with the block that follows it ("asm" then "{ ... }"),
	/// so the unsupported assembly instructions stay visible as comments.
	/// </summary>
	public static void CommentOutAsmBlock(ref string line, List<string> lines, int lineIndex)
	{
		if (StatementSearch.IsFollowedByOpeningBrace(line, lines, lineIndex, out int openBraceIndex))
		{
			int closeBraceIndex = StatementSearch.FindClosingBrace(lines, openBraceIndex);
			int last = closeBraceIndex == -1 ? openBraceIndex : closeBraceIndex;
			for (int index = System.Math.Max(openBraceIndex, lineIndex + 1); index <= last; index++)
				lines[index] = CommentWriter.CommentOut(lines[index]);
		}
		line = CommentWriter.CommentOut(line);
	}

	/// <summary>True when the line opens a block: it ends with '{' or the next code line starts with '{'.</summary>
	public static bool OpensBlock(string line, IReadOnlyList<string> lines, int lineIndex) =>
		StatementSearch.IsFollowedByOpeningBrace(line, lines as List<string> ?? new List<string>(lines), lineIndex, out _);

	/// <summary>The index of the line that closes the block opened at or after start, or -1.</summary>
	public static int FindBlockEnd(IReadOnlyList<string> lines, int start) => StatementSearch.FindClosingBrace(lines as List<string> ?? new List<string>(lines), start);

	/// <summary>
	/// Moves the function whose header is at lineIndex into body: the header, then the lines from
	/// its opening brace to the matching closing brace (a '{' ending the header is split off).
	/// The moved lines become "ignore" in lines.
	/// </summary>
	public static void MoveFunctionLines(ref string header, List<string> lines, int lineIndex, List<string> body)
	{
		if (!StatementSearch.IsFollowedByOpeningBrace(header, lines, lineIndex, out int openBraceIndex))
			return;
		int first = openBraceIndex;
		lines[lineIndex] = "ignore";
		if (openBraceIndex == lineIndex)
		{
			// "void f() {" keeps the header and moves the brace.
			int brace = header.LastIndexOf('{');
			string rest = header.Substring(brace + 1).Trim();
			string indentation = ConversionHelperMethods.LeadingWhitespaceOf(header);
			header = header.Substring(0, brace).TrimEnd();
			body.Add(header);
			body.Add(indentation + "{");
			if (rest.Length > 0)
				body.Add(rest);
			if (rest.EndsWith("}"))
				return;
			first = lineIndex + 1;
		}
		else
			body.Add(header);
		int closeBraceIndex = StatementSearch.FindClosingBrace(lines, openBraceIndex);
		if (closeBraceIndex == -1)
			closeBraceIndex = lines.Count - 1;
		for (int index = first; index <= closeBraceIndex; index++)
		{
			body.Add(lines[index]);
			lines[index] = "ignore";
		}
	}
}
