using System.Collections.Generic;
using System.Text;

/// <summary>
/// The options as the conversion passes read them. The dialog settings are read from the groups
/// in Options.cs, so the passes see what the dialogs saved; options without a dialog are fixed
/// values for a C++ to Java conversion.
/// </summary>
internal static partial class Options
{
	/// <summary>The C++ input options (Miscellaneous Options dialog).</summary>
	internal static class CppInputSettings
	{
		/// <summary>"#define TRUE 1" and "#define FALSE 0" are dropped and TRUE/FALSE become true/false.</summary>
		public static bool ConvertTrueFalseMacros => CppInput.Convert_True_False_Macros_To_Bool_Literals_Always;

		/// <summary>"typedef int BOOL;" makes BOOL a boolean.</summary>
		public static bool ConvertBoolTypedef => CppInput.Convert_BOOL_Typedef_To_Bool;

		/// <summary>Character arrays become strings.</summary>
		public static bool ConvertCharArraysToStrings => CppInput.Convert_Character_Arrays_To_Strings;

		/// <summary>Types and methods are marked with the file they come from.</summary>
		public static bool ShowOriginalFileName => ProgramOptions.ShowOriginalFileNameForTypesAndMethods;

		/// <summary>Copy construction and assignment of class objects become copies.</summary>
		public static bool DetectCopyAssignment => CppInput.Detect_Copy_Assignment_Or_Construction;

		/// <summary>Function-like macros are expanded where they are used.</summary>
		public static bool ExpandFunctionMacros => CppInput.Expand_Function_Macros_Inline;

		/// <summary>A #define that is not converted stays in the output as a comment with a note.</summary>
		public static bool KeepDefinesAsComments => CppInput.Include_Commented_Define_Macro;
	}

	/// <summary>The Java output options (Miscellaneous and Package options dialogs).</summary>
	internal static class JavaOutputSettings
	{
		/// <summary>Raw string literals become Java 15 text blocks.</summary>
		public static bool RawStringsAsTextBlocks => JavaOutput.Convert_Raw_String_Literals_To_Java_15_Text_Blocks;

		/// <summary>Unsigned integer types become the next larger signed type.</summary>
		public static bool UnsignedAsLargerSignedType => JavaOutput.Convert_Unsigned_Integer_To_Next_Larger_Signed_Type;

		/// <summary>Package names made from namespaces are lower case.</summary>
		public static bool LowerCasePackages => PackageAndFileOptions.LowerCasePackageNames;
	}

	/// <summary>
	/// The name the first pass gives IsStdNamespaceAssumed: none, because it asks once for all the
	/// std names it shortens (pair, any, type_info). That check reads the "assume using namespace
	/// std" option itself (Settings.AssumeUsingNamespaceStd).
	/// </summary>
	public const string AnyStdName = "";

	internal static class Settings
	{
		public static bool CharPointersAsStrings => CppInput.Convert_Character_Pointers_To_Strings;
		public static bool CharArraysAsStrings => CppInputSettings.ConvertCharArraysToStrings;
		public static bool AssumeUsingNamespaceStd => CppInput.Assume_Using_Namespace_Std_For_Snippet_Conversions;
	}

	internal static class ConversionSettings
	{
		/// <summary>TRUE and FALSE become true and false (else 1 and 0).</summary>
		public static bool TrueFalseToBoolean => CppInputSettings.ConvertTrueFalseMacros;
	}

	internal static class EnumSettings
	{
		/// <summary>Java has no anonymous enums: their enumerators become constants.</summary>
		public const bool ConvertAnonymousEnums = true;
	}

	internal static class MacroSettings
	{
		/// <summary>#define lines are tracked.</summary>
		public const bool IgnoreDefinitions = false;
	}

	internal static class Scoping
	{
		/// <summary>Template argument values of global types are left unqualified.</summary>
		public const bool QualifyGlobalTypes = false;
	}

	internal static class CSharpSpecificOptions
	{
		/// <summary>The C# namespace for generated code: none for Java.</summary>
		public const string NameSpaceName = "";
	}

	/// <summary>The options object that the member registry and the file pairing ask.</summary>
	public static ConversionOptions Current { get; } = new ConversionOptions();

	public static ConversionOptions Instance => Current;

	internal sealed class ConversionOptions
	{
		/// <summary>A header is paired with the source file of the same name that includes it in any form.</summary>
		public bool PairHeadersByAnyInclude => true;

		/// <summary>Only '#include "..."' pairs a header with its source file.</summary>
		public bool PairHeadersByQuotedIncludeOnly => false;

		/// <summary>Assignments and copies of value-like class objects copy the object.</summary>
		public bool CopyValueTypes => CppInputSettings.DetectCopyAssignment;

		/// <summary>
		/// The name a field gets in Java: convertedName (or the original name when convertedName is
		/// ""), with the conflict tag when it conflicts.
		/// The same rule serves methods and global functions; constants and operators get the same
		/// tags.
		/// </summary>
		public string ResolveFieldName(string name, string convertedName, bool isConstant, bool hasConflict)
		{
			return ResolveName(name, convertedName, hasConflict);
		}

		/// <summary>Operators (and the "this"/"super" entries filed as operators) keep their name.</summary>
		public string ResolveMethodName(string name, string convertedName, bool isOperator, bool hasConflict)
		{
			if (isOperator)
			{
				return name;
			}
			return ResolveName(name, convertedName, hasConflict);
		}

		public string ResolveGlobalFunctionName(string name, string convertedName, bool hasConflict)
		{
			return ResolveName(name, convertedName, hasConflict);
		}

		private static string ResolveName(string name, string convertedName, bool hasConflict)
		{
			// A C++ name that is a Java keyword comes marked "@word" from the first pass and keeps
			// the mark: the final pass gives it the keyword tag wherever it stands
			// (TargetKeywords.RenameMarkedReservedWords), which takes the place of the conflict tag.
			string result = convertedName.Length > 0 ? convertedName : name;
			if (hasConflict && !result.StartsWith('@'))
			{
				string tag = General.Conflict_Renaming_Tag;
				return General.Conflict_Renaming_Is_Suffix ? result + tag : tag + result;
			}
			return result;
		}
	}

	/// <summary>The line layout of the final pass.</summary>
	internal static class LineLayout
	{
		private const string Indent = "    ";

		private static readonly string[] ControlKeywords = { "if", "for", "while", "switch", "catch", "synchronized" };

		/// <summary>Consecutive blank lines are reduced to one.</summary>
		public const bool CollapseBlankLines = true;

		/// <summary>When the line is blank, the blank lines that follow it are dropped.</summary>
		public static void RemoveFollowingBlankLines(string line, List<string> lines, int index)
		{
			if (!string.IsNullOrWhiteSpace(line))
			{
				return;
			}
			for (int i = index + 1; i < lines.Count && (lines[i] == "ignore" || string.IsNullOrWhiteSpace(lines[i])); i++)
			{
				lines[i] = "ignore";
			}
		}

		/// <summary>
		/// Writes a control keyword and its parenthesis with one space between, as Java code is
		/// written: "if(x)" becomes "if (x)". Text in string and character literals and in a
		/// trailing comment is left alone.
		/// </summary>
		public static void SpaceAfterControlKeywords(ref string line)
		{
			if (line.IndexOf('(') == -1)
			{
				return;
			}
			StringBuilder result = new StringBuilder(line.Length + 4);
			int i = 0;
			while (i < line.Length)
			{
				char c = line[i];
				if (c == '"' || c == '\'')
				{
					int end = LiteralEnd(line, i);
					result.Append(line, i, end - i);
					i = end;
				}
				else if (c == '/' && i + 1 < line.Length && (line[i + 1] == '/' || line[i + 1] == '*'))
				{
					result.Append(line, i, line.Length - i);
					break;
				}
				else if (char.IsLetter(c) && (i == 0 || !IsIdentifierChar(line[i - 1])))
				{
					int end = i;
					while (end < line.Length && IsIdentifierChar(line[end]))
					{
						end++;
					}
					string word = line.Substring(i, end - i);
					result.Append(word);
					if (end < line.Length && line[end] == '(' && System.Array.IndexOf(ControlKeywords, word) > -1)
					{
						result.Append(' ');
					}
					i = end;
				}
				else
				{
					result.Append(c);
					i++;
				}
			}
			line = result.ToString();
		}

		private static readonly string[] BodyKeywords = { "if", "else", "for", "while", "do" };

		private static List<string> scannedLines;
		private static int scannedCount;
		private static int depth;
		private static int pendingBodyHeaders;

		/// <summary>
		/// Indents a code line, which the first pass left without indentation: one level per brace
		/// open before it, and one more per control header without braces ("if (x)", "else") that
		/// it belongs to. keepIndentation keeps the line's own indentation, in spaces.
		/// </summary>
		public static void IndentLine(ref string line, List<string> lines, int index, bool keepIndentation)
		{
			line = keepIndentation ? SpaceIndentation(line) : IndentationAt(lines, index, line.Trim()) + line.Trim();
		}

		/// <summary>The indentation of the code line at index (code is its text, for its braces).</summary>
		public static string IndentationAt(List<string> lines, int index, string code)
		{
			if (lines != scannedLines || index < scannedCount)
			{
				scannedLines = lines;
				scannedCount = depth = pendingBodyHeaders = 0;
			}
			for (; scannedCount < index; scannedCount++)
			{
				string scanned = lines[scannedCount];
				CommentWriter.StripComment(ref scanned, out _);
				scanned = scanned.Trim();
				if (scanned.Length == 0 || scanned == "ignore")
				{
					continue;
				}
				depth = System.Math.Max(0, depth + MethodHeaderReader.Depth(scanned, '{', '}'));
				pendingBodyHeaders = IsBodyHeader(scanned) ? pendingBodyHeaders + 1 : 0;
			}
			int level = code.StartsWith('}') ? depth - 1 : code.StartsWith('{') ? depth : depth + pendingBodyHeaders;
			return ConversionHelperMethods.RepeatText(level, Indent);
		}

		private static bool IsBodyHeader(string code)
		{
			string word = Identifiers.GetIdentifierAtStart(code, 0);
			return System.Array.IndexOf(BodyKeywords, word) > -1 && !code.EndsWith(';') && !code.EndsWith('{') && !code.EndsWith('}');
		}

		/// <summary>
		/// Drops the blank lines before the first code line and after the last one; the pass adds
		/// the final line break itself.
		/// </summary>
		public static void SkipBlankLineAtEnds(ref string line, List<string> lines, ref int index, out bool skipLine)
		{
			skipLine = false;
			if (!string.IsNullOrWhiteSpace(line))
			{
				return;
			}
			skipLine = AllBlank(lines, 0, index) || AllBlank(lines, index + 1, lines.Count);
		}

		/// <summary>A comment line or trailing comment: indentation in spaces, no trailing whitespace.</summary>
		public static string FormatCommentLine(string text)
		{
			return SpaceIndentation(text).TrimEnd();
		}

		private static bool AllBlank(List<string> lines, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				if (lines[i] != "ignore" && !string.IsNullOrWhiteSpace(lines[i]))
				{
					return false;
				}
			}
			return true;
		}

		private static string SpaceIndentation(string line)
		{
			int length = 0;
			while (length < line.Length && (line[length] == ' ' || line[length] == '\t'))
			{
				length++;
			}
			if (line.IndexOf('\t', 0, length) == -1)
			{
				return line;
			}
			return line.Substring(0, length).Replace("\t", Indent) + line.Substring(length);
		}

		private static bool IsIdentifierChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

		/// <summary>The index after the string or character literal that starts at start.</summary>
		private static int LiteralEnd(string line, int start)
		{
			char quote = line[start];
			if (quote == '"' && string.CompareOrdinal(line, start, "\"\"\"", 0, 3) == 0)
			{
				// a text block opening: the rest of the line belongs to it
				return line.Length;
			}
			int i = start + 1;
			while (i < line.Length)
			{
				if (line[i] == '\\')
				{
					i += 2;
					continue;
				}
				if (line[i] == quote)
				{
					return i + 1;
				}
				i++;
			}
			return line.Length;
		}
	}

	/// <summary>The file layout of the final pass.</summary>
	internal static class FileLayout
	{
		/// <summary>The text put at the top of each file, after the package line: none.</summary>
		public const string FileHeaderText = "";

		/// <summary>Removes the whitespace at the end of an output line.</summary>
		public static void RemoveTrailingWhitespace(ref string line, List<string> lines, int index)
		{
			line = line.TrimEnd(' ', '\t');
		}
	}
}
