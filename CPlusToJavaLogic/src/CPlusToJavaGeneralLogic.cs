/*
 * Line-level helpers for the C++ to Java conversion. Inline assembly is commented out with a
 * logged result code, and a parenthesized comma expression assigned to a variable becomes separate
 * statements. The code stored for each imported namespace is gathered from a lookup, and a
 * property's getter and setter functions are renamed and tagged. A stack of namespace or type
 * enclosures, each counting its own braces, yields the dotted name of the current scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class CppToJavaConverter
{
	/// <summary>
	/// Returns true when the line is inline assembly. A line that is exactly "asm" after trimming
	/// starts a block, handed with the output list and index to the block commenter. A one-line
	/// "asm " statement or asm("...") call is commented out in place through the ref parameter. Any
	/// other line returns false unchanged.
	/// </summary>
	private static bool ConvertInlineAssemblyLine(ref string line, System.Collections.Generic.List<string> outputLines, int lineIndex)
	{
		if (line.Trim() == "asm")
		{
			MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.TargetLanguageDoesNotAllowEmbeddedAssemblyInstructions);

			BlockOperations.CommentOutAsmBlock(ref line, outputLines, lineIndex);
			return true;
		}
		// Whitespace is removed before the asm(" test, so "asm ( \"" also matches.
		if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "asm ", true, true) || StringSplicer.OrdinalStartsWith(StringSplicer.RemoveAllWhitespace(line), "asm(\""))
		{
			MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.TargetLanguageDoesNotAllowEmbeddedAssemblyInstructions);

			line = CommentWriter.CommentOut(line);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns "x = (a, b, c);" into "a;", "b;" and "x = c;" inserted after the current line, keeping
	/// only the last operand as the value. Returns false and inserts nothing unless an identifier
	/// starts the line, '(' is the next non-blank character after '=', its matching ')' is followed
	/// by ';', and the contents split into two or more parts. The original line is left in the list
	/// as it was.
	/// </summary>
	private static bool SplitParenthesizedCommaAssignment(string line, System.Collections.Generic.List<string> outputLines, int lineIndex)
	{
		// Cheap pre-check on the whitespace-free line before any positions are computed.
		if (StringSplicer.OrdinalIndexOf(StringSplicer.RemoveAllWhitespace(line), "=(") == -1)
		{
			return false;
		}
		string leftSide = Identifiers.GetQualifiedIdentifierAtStart(line, 0);
		if (leftSide.Length == 0)
		{
			return false;
		}
		else
		{
			int equalsPosition = ConversionHelperMethods.IndexOfOutsideLiterals(line, '=', leftSide.Length);
			if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, equalsPosition + 1) != '(')
			{
				return false;
			}
			else
			{
				int openParenPosition = ConversionHelperMethods.IndexOfOutsideLiterals(line, '(', equalsPosition);
				int closeParenPosition = Brackets.FindClosing(line, openParenPosition);
				if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, closeParenPosition + 1) != ';')
				{
					return false;
				}
				System.Collections.Generic.List<string> parts = ConversionHelperMethods.SplitAtTopLevel(Brackets.GetContents(line, openParenPosition, closeParenPosition), ',', false);
				if (parts.Count <= 1)
				{
					return false;
				}
				string indent = ConversionHelperMethods.LeadingWhitespaceOf(line);
				int inserted = 0;
				// The running count places each new line after the previous one. With three parts,
				// "a;" lands at lineIndex+1, "b;" at +2 and the assignment at +3, all with the
				// original indentation.
				for (int index = 0; index < parts.Count - 1; index++)
				{
					outputLines.Insert(lineIndex + 1 + inserted, indent + parts[index].Trim() + ";");
					inserted++;
				}
				outputLines.Insert(lineIndex + 1 + inserted, indent + leftSide + " = " + parts[parts.Count - 1].Trim() + ";");

				return true;
			}
		}
	}

	/// <summary>
	/// Collects, each preceded by CRLF, the dictionary code for every "import name;" whose keyword
	/// has only whitespace before it on its line. Names starting with '&lt;', non-identifiers and
	/// names missing from the dictionary add nothing. A repeated import is added again. Scanning
	/// stops at the first import with no later ';'. With no match the result is "".
	/// </summary>
	public static string GetImportedCode(string code, System.Collections.Generic.IReadOnlyDictionary<string, string> codeByNamespace)
	{
		string importedCode = "";
		int importPosition = -1;
		// Each search starts one past the previous hit so the loop always advances; the continue
		// statements skip hits that are not at the start of a line.
		while ((importPosition = StringSplicer.OrdinalIndexOf(code, "import ", importPosition + 1)) > -1)
		{
			if (importPosition > 0)
			{
				int lineBreak = StringSplicer.OrdinalLastIndexOf(code, "\n", importPosition);
				if (lineBreak == -1)
				{
					if (!string.IsNullOrWhiteSpace(code.Substring(0, importPosition)))
					{
						continue;
					}
				}
				else
				{
					int lineStart = lineBreak + "\n".Length;
					if (!string.IsNullOrWhiteSpace(code.Substring(lineStart, importPosition - lineStart)))
					{
						continue;
					}
				}
			}

			int nameStart = importPosition + "import ".Length;
			int nameEnd = code.IndexOf(';', nameStart);
			if (nameEnd == -1)
			{
				break;
			}

			string namespaceName = code.Substring(nameStart, nameEnd - nameStart).Trim();
			if (!namespaceName.StartsWith('<') && Identifiers.IsIdentifier(namespaceName))
			{
				if (codeByNamespace.ContainsKey(namespaceName))
				{
					importedCode += "\r\n" + codeByNamespace[namespaceName];
				}
			}
		}

		return importedCode;
	}

	/// <summary>
	/// A named scope whose BraceDepth counts the braces opened inside it. It starts at 0, so its
	/// first brace makes it 1 and the matching close returns it to 0, which pops it.
	/// </summary>
	private abstract class Enclosure
	{
		public int BraceDepth;
		public string Name {get; }

		protected Enclosure(string name)
		{
			Name = name;
			BraceDepth = 0;
		}
	}
	private sealed class NamespaceEnclosure : Enclosure
	{
		public NamespaceEnclosure(string name) : base(name)
		{
		}
	}
	private sealed class TypeEnclosure : Enclosure
	{
		public bool IsTypedef {get; private set;}

		public TypeEnclosure(string name, bool isTypedef) : base(name)
		{
			IsTypedef = isTypedef;
		}
	}
	/// <summary>
	/// Only the innermost enclosure's depth changes on each brace, so a scope must be pushed before
	/// its own opening brace is counted. Otherwise, closing would leave its depth at -1 and it
	/// would never pop.
	/// </summary>
	private sealed class EnclosureStack<T> where T : Enclosure
	{

		private readonly System.Collections.Generic.Stack<T> enclosures = new System.Collections.Generic.Stack<T>();

		public void Push(T enclosure)
		{
			enclosures.Push(enclosure);
		}

		public void OpenBrace()
		{
			if (enclosures.Count > 0)
			{
				enclosures.Peek().BraceDepth++;
			}
		}

		/// <summary>
		/// True whenever an enclosure existed, popped or not; false on an empty stack.
		/// </summary>
		public bool CloseBrace()
		{
			if (enclosures.Count > 0)
			{
				enclosures.Peek().BraceDepth--;
				if (enclosures.Peek().BraceDepth == 0)
				{
					enclosures.Pop();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Yields the popped enclosure, the still-open innermost one, or null when the stack is
		/// empty.
		/// </summary>
		public void CloseBrace(out T enclosure)
		{
			if (enclosures.Count > 0)
			{
				enclosures.Peek().BraceDepth--;
				if (enclosures.Peek().BraceDepth == 0)
				{
					enclosure = enclosures.Pop();
					return;
				}
				enclosure = enclosures.Peek();
				return;
			}
			enclosure = default(T);
		}

		public bool HasEnclosures
		{
			get
			{
				return enclosures.Count > 0;
			}
		}

		public int CurrentBraceDepth
		{
			get
			{
				if (enclosures.Count > 0)
				{
					return enclosures.Peek().BraceDepth;
				}
				return -1;
			}
		}

		/// <summary>
		/// Stack.CopyTo copies the top first, so walking the array backwards joins outermost to
		/// innermost. Empty names are skipped, so pushes of "ns", "" and "Type" give "ns.Type".
		/// </summary>
		public String QualifiedName
		{
			get
			{
				if (enclosures.Count > 0)
				{
					T[] items = new T[enclosures.Count];
					enclosures.CopyTo(items, 0);
					string result = "";
					for (int i = items.Length - 1; i > -1; i--)
					{
						if (result.Length == 0)
						{
							result = items[i].Name;
						}
						else if (items[i].Name.Length > 0)
						{
							result += "." + items[i].Name;
						}
					}
					return result;
				}
				return "";
			}
		}
	}
	private sealed class PropertyAccessorConverter
	{
		private readonly string getterName;
		private readonly string setterName;
		private readonly string propertyName;

		public PropertyAccessorConverter(string getter, string setter, string property)
		{
			getterName = getter;
			setterName = setter;
			propertyName = property;
		}


		public void ConvertAccessors(System.Collections.Generic.List<string> lines)
		{
			int getterIndex;
			bool getterHasDefinition;
			if (getterName.Length > 0 && CPlusToJavaGeneralLogic.FindFunctionDeclaration(lines, getterName, 0, out getterIndex, out getterHasDefinition))
			{
				string getterLine = lines[getterIndex];
				// The comment is stripped first, so the rewritten declaration keeps none of its
				// earlier trailing comment.
				CommentWriter.StripComment(ref getterLine, out string getterComment);
				if (StringSplicer.RemoveAllWhitespace(getterLine).Contains(getterName + "("))
				{
					getterLine = ConversionHelperMethods.ReplaceInCode(getterLine, getterName, CPlusCodeAnalysis.GetGetterName(propertyName), false, true);
					getterLine = ConversionHelperMethods.LeadingWhitespaceOf(getterLine) + "__property " + getterLine.Trim();
					lines[getterIndex] = getterLine + CommentWriter.OutputLineComment + propertyName;
				}
				if (getterHasDefinition && CPlusToJavaGeneralLogic.FindFunctionDefinition(lines, getterName, getterIndex + 1, out int getterDefinitionIndex))
				{
					string getterDefinition = lines[getterDefinitionIndex];
					if (StringSplicer.RemoveAllWhitespace(getterDefinition).Contains(getterName + "("))
					{
						getterDefinition = ConversionHelperMethods.ReplaceOutsideLiterals(getterDefinition, getterName, CPlusCodeAnalysis.GetGetterName(propertyName), false, true);
						lines[getterDefinitionIndex] = getterDefinition + CommentWriter.OutputLineComment + propertyName;
					}
				}
			}
			int setterIndex;
			bool setterHasDefinition;
			if (setterName.Length > 0 && CPlusToJavaGeneralLogic.FindFunctionDeclaration(lines, setterName, 0, out setterIndex, out setterHasDefinition))
			{
				string setterLine = lines[setterIndex];
				// The setter is rewritten only when its declaration line also contains "void",
				// and its definition is searched only after that declaration.
				if (StringSplicer.RemoveAllWhitespace(setterLine).Contains(setterName + "(") && setterLine.Contains(KeywordReplacements.VoidKeyword))
				{
					CommentWriter.StripComment(ref setterLine, out string setterComment);
					setterLine = ConversionHelperMethods.ReplaceInCode(setterLine, setterName, CPlusCodeAnalysis.GetSetterName(propertyName), false, true);
					setterLine = ConversionHelperMethods.LeadingWhitespaceOf(setterLine) + "__property " + setterLine.Trim() + CommentWriter.OutputLineComment + propertyName;
					lines[setterIndex] = setterLine;
					if (setterHasDefinition && CPlusToJavaGeneralLogic.FindFunctionDefinition(lines, setterName, setterIndex + 1, out int setterDefinitionIndex))
					{
						string setterDefinition = lines[setterDefinitionIndex];
						if (StringSplicer.RemoveAllWhitespace(setterDefinition).Contains(setterName + "(") && setterDefinition.Contains(KeywordReplacements.VoidKeyword))
						{
							setterDefinition = ConversionHelperMethods.ReplaceOutsideLiterals(setterDefinition, setterName, CPlusCodeAnalysis.GetSetterName(propertyName), false, true);
							lines[setterDefinitionIndex] = setterDefinition + CommentWriter.OutputLineComment + propertyName;
						}
					}
				}
			}
		}
	}
}
