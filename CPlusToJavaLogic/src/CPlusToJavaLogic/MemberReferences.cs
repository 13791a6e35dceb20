using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// Finds and renames references to a registered member in converted code: whole words outside
	/// string and character literals and outside comments.
	/// </summary>
	internal static class MemberReferences
	{
		/// <summary>How the word must be used for a reference to count.</summary>
		public enum Usage
		{
			/// <summary>Followed by "(" (a call).</summary>
			Call,
			/// <summary>Not followed by "(" (a variable reference).</summary>
			Variable
		}

		/// <summary>
		/// Replaces every unqualified reference to name (not preceded by ".", "->" or "::") used as
		/// asked with newName. Returns true when anything changed.
		/// </summary>
		public static bool RenameUnqualified(ref string text, string name, string newName, Usage usage)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(newName) || name == newName)
			{
				return false;
			}
			bool changed = false;
			int index = 0;
			while ((index = IndexOfWord(text, name, index)) > -1)
			{
				if (!IsQualified(text, index) && Matches(text, index + name.Length, usage))
				{
					text = text.Substring(0, index) + newName + text.Substring(index + name.Length);
					index += newName.Length;
					changed = true;
				}
				else
				{
					index += name.Length;
				}
			}
			return changed;
		}

		/// <summary>
		/// True when name, used as asked, starts at index; it is then replaced with newName and
		/// index is moved past the new text.
		/// </summary>
		public static bool RenameAt(ref string text, ref int index, string name, string newName, Usage usage)
		{
			if (index < 0 || index + name.Length > text.Length || string.CompareOrdinal(text, index, name, 0, name.Length) != 0)
			{
				return false;
			}
			if (index + name.Length < text.Length && IsIdentifierChar(text[index + name.Length]))
			{
				return false;
			}
			if (!Matches(text, index + name.Length, usage))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(newName) && newName != name)
			{
				text = text.Substring(0, index) + newName + text.Substring(index + name.Length);
				index += newName.Length;
			}
			else
			{
				index += name.Length;
			}
			return true;
		}

		/// <summary>Replaces the whole-word type names in text by their substitutes.</summary>
		public static string Substitute(string text, IReadOnlyDictionary<string, string> substitutions)
		{
			if (string.IsNullOrEmpty(text) || substitutions == null || substitutions.Count == 0)
			{
				return text;
			}
			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				if (IsIdentifierStart(text[i]) && (i == 0 || !IsIdentifierChar(text[i - 1])))
				{
					int end = i;
					while (end < text.Length && IsIdentifierChar(text[end]))
					{
						end++;
					}
					string word = text.Substring(i, end - i);
					result.Append(substitutions.TryGetValue(word, out string replacement) ? replacement : word);
					i = end;
				}
				else
				{
					result.Append(text[i]);
					i++;
				}
			}
			return result.ToString();
		}

		/// <summary>The index of the next whole-word occurrence of word in code (not in literals or comments).</summary>
		public static int IndexOfWord(string text, string word, int start)
		{
			int i = start < 0 ? 0 : start;
			while (i < text.Length)
			{
				char c = text[i];
				if (c == '"' || c == '\'')
				{
					i = SkipLiteral(text, i);
					continue;
				}
				if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
				{
					int lineEnd = text.IndexOf('\n', i);
					if (lineEnd == -1)
					{
						return -1;
					}
					i = lineEnd + 1;
					continue;
				}
				if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
				{
					int commentEnd = text.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
					if (commentEnd == -1)
					{
						return -1;
					}
					i = commentEnd + 2;
					continue;
				}
				if (c == word[0] && (i == 0 || !IsIdentifierChar(text[i - 1])) && i + word.Length <= text.Length && string.CompareOrdinal(text, i, word, 0, word.Length) == 0 && (i + word.Length == text.Length || !IsIdentifierChar(text[i + word.Length])))
				{
					return i;
				}
				i++;
			}
			return -1;
		}

		private static int SkipLiteral(string text, int quoteIndex) => StatementScan.SkipLiteral(text, quoteIndex) + 1;

		private static bool IsQualified(string text, int index)
		{
			int i = index - 1;
			while (i >= 0 && (text[i] == ' ' || text[i] == '\t'))
			{
				i--;
			}
			if (i < 0)
			{
				return false;
			}
			if (text[i] == '.')
			{
				// "this.name" is the member itself.
				return !(i >= 4 && text.Substring(i - 4, 4) == "this" && (i == 4 || !IsIdentifierChar(text[i - 5])));
			}
			return (text[i] == ':' && i > 0 && text[i - 1] == ':') || (text[i] == '>' && i > 0 && text[i - 1] == '-');
		}

		private static bool Matches(string text, int afterName, Usage usage)
		{
			int i = afterName;
			while (i < text.Length && (text[i] == ' ' || text[i] == '\t'))
			{
				i++;
			}
			bool isCall = i < text.Length && text[i] == '(';
			return usage == Usage.Call ? isCall : !isCall;
		}

		private static bool IsIdentifierStart(char c) => char.IsLetter(c) || c == '_';

		private static bool IsIdentifierChar(char c) => char.IsLetterOrDigit(c) || c == '_';
	}
}
