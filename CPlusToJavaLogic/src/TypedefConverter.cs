/*
 * Handles C++ typedef lines: detecting function-style typedefs, extracting the alias text, and
 * rewriting std::function typedefs into function-pointer syntax. For a typedef placed on a type
 * header, the typedef keyword is dropped and the alias written after the closing brace is moved
 * into the header. That last step edits the shared lines list; the other methods work on a single
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class TypedefConverter
{
	/// <summary>
	/// True for a line that contains '(' and ends with ';', but not "];", and does not start with
	/// "typedef decltype("; for example, "typedef void (*Cb)(int);" is true.
	/// </summary>
	public static bool IsFunctionTypedef(string line)
	{
		return line.IndexOf('(') > -1 && line.EndsWith(';') && !StringSplicer.OrdinalEndsWith(line, "];") && !ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef decltype(", true, true);
	}

	/// <summary>
	/// Returns the last identifier, keeping any trailing array suffix; "typedef int Arr[10];" gives
	/// "Arr[10]", and "typedef int (*Fp)[3];" gives "(*Fp)[3]".
	/// </summary>
	public static string GetTypedefAlias(string line)
	{
		line = line.TrimEnd(';').TrimEnd();
		if (line.EndsWith(']'))
		{
			int bracketIndex = Brackets.FindOpeningSquareBracket(line, line.Length - 1);
			if (bracketIndex > -1)
			{
				string indexContent = line.Substring(bracketIndex, line.Length - bracketIndex);
				string beforeIndex = line.Substring(0, bracketIndex).TrimEnd();
				if (beforeIndex.EndsWith(')'))
				{
					int openParenIndex = Brackets.FindOpening(beforeIndex, beforeIndex.Length - 1);
					if (openParenIndex > -1)
						return beforeIndex.Substring(openParenIndex) + indexContent;
					else
						return Identifiers.GetIdentifierAtEnd(beforeIndex) + indexContent;
				}
				else
					return Identifiers.GetIdentifierAtEnd(beforeIndex) + indexContent;
			}
			else
				return Identifiers.GetIdentifierAtEnd(line);
		}
		else
			return Identifiers.GetIdentifierAtEnd(line);
	}

	public static void ConvertTypedefDeclaration(ref string line, List<string> lines, int lineIndex, string typeKeyword)
	{
		// Lines that do not start with typedef are left unchanged.
		if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef", true, true))
			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "typedef ", "");
		else
			return;

		int nextLineNumber = BlockOperations.FindBlockEnd(lines, lineIndex + 1);
		if (nextLineNumber > -1)
		{
			string nextLine = lines[nextLineNumber].Trim();

			string sideComment;
			CommentWriter.StripComment(ref nextLine, out sideComment);

			// The brace-only closing line becomes "};", and the line after it is read as the alias
			// list.
			if (nextLine.Trim() == "}" && nextLineNumber + 1 < lines.Count)
			{
				nextLine = ConversionHelperMethods.ReplaceOutsideLiterals(nextLine, "}", "};");

				if (sideComment.Length > 0)
					nextLine = nextLine + " " + CommentWriter.OutputLineComment + sideComment;

				lines[nextLineNumber] = ConversionHelperMethods.LeadingWhitespaceOf(lines[nextLineNumber]) + nextLine;

				string aliasAfter = lines[nextLineNumber + 1].Trim();

				if (!ConversionHelperMethods.StartsWithAtIndex(aliasAfter, 0, CommentWriter.LineCommentPrefix, true, true))
				{
					string comment;
					CommentWriter.StripComment(ref aliasAfter, out comment);

					aliasAfter = aliasAfter.TrimEnd(';');
					if (aliasAfter.Length > 0)
					{
						// The alias line is overwritten with the "ignore" marker once its aliases
						// have been read.
						lines[nextLineNumber + 1] = "ignore";
						List<string> aliases = ConversionHelperMethods.SplitAtTopLevel(aliasAfter, ',');
						int keywordIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, typeKeyword, 0, true);
						string firstAlias;
						char charAfter = ConversionHelperMethods.NextNonWhitespaceCharacter(line, keywordIndex + typeKeyword.Length);
						// The first alias is inserted only when the header has no name; for
						// example, "struct {" with the alias line "Point, *PPoint;" becomes
						// "struct Point {".
						if (ConversionHelperMethods.EndsWithAtIndex(line, line.Length - 1, typeKeyword, true, true) || !Identifiers.IsIdentifierStartChar(charAfter))
						{
							firstAlias = aliases[0].Trim();
							line = line.Insert(keywordIndex + typeKeyword.Length, " " + firstAlias);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns "typedef std::function&lt;void(int)&gt; Cb;" into "typedef void(*Cb)(int);" and
	/// returns true; any other shape returns false and leaves the line unchanged.
	/// </summary>
	public static bool ConvertStdFunctionTypedef(ref string line)
	{
		int typedefInd = StringSplicer.OrdinalIndexOf(line, "typedef");
		string typeAfterTypedef = line.Substring(typedefInd + "typedef".Length).TrimStart();

		string functionWord = "function";
		typeAfterTypedef = ConversionHelperMethods.ReplaceInCode(typeAfterTypedef, "std::function", "function", true, true);

		if (StringSplicer.OrdinalStartsWith(typeAfterTypedef, functionWord)) {
			int ind = functionWord.Length;
			if (ConversionHelperMethods.NextNonWhitespaceCharacter(typeAfterTypedef, ind) == '<') {
				int openAngleIndex = typeAfterTypedef.IndexOf('<', ind);
				int closeAngleIndex = Brackets.FindClosingAngleBracket(typeAfterTypedef, openAngleIndex);
				if (closeAngleIndex > -1) {
					string signature = Brackets.RawContents(typeAfterTypedef, openAngleIndex, closeAngleIndex);

					int firstOpenParenthInd = signature.IndexOf('(');
					if (firstOpenParenthInd > -1) {
						string alias = GetTypedefAlias(line);
						// The alias wrapped as "(*alias)" goes in before the first parenthesis,
						// which opens the parameter list of the signature.
						signature = signature.Insert(firstOpenParenthInd, "(*" + alias + ")");

						line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "typedef " + signature + ";";
						return true;
					}
				}
			}
		}
		return false;
	}
}
