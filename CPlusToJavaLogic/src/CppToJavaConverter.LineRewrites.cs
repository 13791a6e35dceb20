/*
 * Rewrites single lines of C++ source text into forms for the target chosen by TargetLanguage:
 * standard library type names, brace initializers, the private modifier, keyword-like identifiers
 * and backslash-continued lines, and it records function-like macros in a GlobalMacros table. Most
 * rewrites take the line by ref and scan for a token, starting one past the previous hit, splicing
 * replacement text in place as they go. Most scan loops return early, leaving the line half
 * rewritten, once AppCore.IsCancelled is set. They share only read-only state: TargetLanguage,
 * Options, AppCore.IsCancelled and the class-level BraceInitializerMarker and JavaOnlyKeywords.
 * The three global aliases let other code reach this same partial class by further names.
 */
global using CPlusToJavaGeneralLogic = CppToJavaConverter;
global using CPlusToCSharpTwo = CppToJavaConverter;
global using FunctionConverter = CppToJavaConverter;
using System;
using System.Collections.Generic;

public static partial class CppToJavaConverter
{
	/// <summary>
	/// For each mapped type the std:: form is replaced first; bare names are replaced only when the
	/// std namespace is assumed. A target whose mapping is "" skips that type, so for Java
	/// std::overflow_error stays as written. std::array is rewritten for every target, and the
	/// std::vector text it produces is then passed on to
	/// StandardContainers.ReplaceStandardContainers.
	/// </summary>
	private static void ConvertStdLibraryTypes(ref string line)
	{
		// When true, unqualified names such as pair, any or mutex are taken to be std members and
		// are rewritten like their std:: forms.
		bool usingStd = CPlusCodeAnalysis.IsStdNamespaceAssumed(Options.AnyStdName);

		// pair is mapped on every target, with no empty-mapping check.
		line = ConversionHelperMethods.ReplaceInCode(line, "std::pair<", HelperClasses.PairTupleClassNamePackageQualified + '<', true, true);

		if (usingStd)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "pair<", HelperClasses.PairTupleClassNamePackageQualified + '<', true, true);
		}

		// An empty string means this target has no mapping, and the whole block below is skipped.
		string anyType = TargetLanguage.IsCSharp || TargetLanguage.IsPython ? "object" : TargetLanguage.IsJava ? "Object" : "";

		if (anyType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::any", anyType, true, true);

			if (usingStd)
			{
				int anyIndex = -1;

				// Each search starts one past the last hit, so text that was just spliced in is
				// rescanned only from its second character.
				while ((anyIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "any", anyIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					// Occurrences that IsPrecededByTypeKeyword flags, or that form part of a
					// qualified name such as ns::any, keep their user-defined meaning and are left
					// alone.
					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, anyIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, anyIndex, "any", false))
					{
						line = StringSplicer.SpliceRange(line, anyIndex, "any".Length, anyType);
					}
				}
			}
		}

		string typeInfoType = TargetLanguage.IsJava ? "java.lang.Class" : TargetLanguage.IsCSharp ? "System.Type" : "";

		if (typeInfoType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::type_info", typeInfoType, true, true);

			if (usingStd)
			{
				int typeInfoIndex = -1;

				while ((typeInfoIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "type_info", typeInfoIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, typeInfoIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, typeInfoIndex, "type_info", false))
					{
						line = StringSplicer.SpliceRange(line, typeInfoIndex, "type_info".Length, typeInfoType);
					}
				}
			}
		}

		// A std::mutex becomes a plain object on C# and Java; there is no mapping for other
		// targets.
		string mutexType = TargetLanguage.IsCSharp ? "object" : TargetLanguage.IsJava ? "Object" : "";

		if (mutexType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::mutex", mutexType, true, true);

			if (usingStd)
			{
				int mutexIndex = -1;

				while ((mutexIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "mutex", mutexIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, mutexIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, mutexIndex, "mutex", false))
					{
						line = StringSplicer.SpliceRange(line, mutexIndex, "mutex".Length, mutexType);
					}
				}
			}
		}

		string exceptionType = TargetLanguage.IsJava ? "RuntimeException" :
		TargetLanguage.IsCSharp ? "System.Exception" : TargetLanguage.IsPython ? "Exception" : "";

		if (exceptionType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::exception", exceptionType, true, true);

			if (usingStd)
			{
				int exceptionIndex = -1;

				while ((exceptionIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "exception", exceptionIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, exceptionIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, exceptionIndex, "exception", false))
					{
						line = StringSplicer.SpliceRange(line, exceptionIndex, "exception".Length, exceptionType);
					}
				}
			}
		}

		string runtimeErrorType = TargetLanguage.IsJava ? "RuntimeException" :
		TargetLanguage.IsCSharp ? "System.Exception" : TargetLanguage.IsPython ? "RuntimeError" : "";

		if (runtimeErrorType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::runtime_error", runtimeErrorType, true, true);

			if (usingStd)
			{
				int runtimeErrorIndex = -1;

				while ((runtimeErrorIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "runtime_error", runtimeErrorIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, runtimeErrorIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, runtimeErrorIndex, "runtime_error", false))
					{
						line = StringSplicer.SpliceRange(line, runtimeErrorIndex, "runtime_error".Length, runtimeErrorType);
					}
				}
			}
		}

		string invalidArgumentType = TargetLanguage.IsJava ? "IllegalArgumentException" :
		TargetLanguage.IsCSharp ? "System.ArgumentException" : TargetLanguage.IsPython ? "ValueError" : "";

		if (invalidArgumentType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::invalid_argument", invalidArgumentType, true, true);

			if (usingStd)
			{
				int invalidArgumentIndex = -1;

				while ((invalidArgumentIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "invalid_argument", invalidArgumentIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, invalidArgumentIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, invalidArgumentIndex, "invalid_argument", false))
					{
						line = StringSplicer.SpliceRange(line, invalidArgumentIndex, "invalid_argument".Length, invalidArgumentType);
					}
				}
			}
		}

		string outOfRangeType = TargetLanguage.IsJava ? "ArrayIndexOutOfBoundsException" :
		TargetLanguage.IsCSharp ? "System.IndexOutOfRangeException" : TargetLanguage.IsPython ? "IndexError" : "";

		if (outOfRangeType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::out_of_range", outOfRangeType, true, true);

			if (usingStd)
			{
				int outOfRangeIndex = -1;

				while ((outOfRangeIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "out_of_range", outOfRangeIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, outOfRangeIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, outOfRangeIndex, "out_of_range", false))
					{
						line = StringSplicer.SpliceRange(line, outOfRangeIndex, "out_of_range".Length, outOfRangeType);
					}
				}
			}
		}

		// No Java mapping exists here, so Java output keeps the C++ name.
		string overflowErrorType = TargetLanguage.IsCSharp ? "System.OverflowException" : TargetLanguage.IsPython ? "OverflowError" : "";

		if (overflowErrorType.Length > 0)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "std::overflow_error", overflowErrorType, true, true);

			if (usingStd)
			{
				int overflowErrorIndex = -1;

				while ((overflowErrorIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "overflow_error", overflowErrorIndex + 1, true)) > -1)
				{
					if (AppCore.IsCancelled)

						return;

					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(line, overflowErrorIndex) && !JavaTypeNames.IsPartOfQualifiedName(line, overflowErrorIndex, "overflow_error", false))
					{
						line = StringSplicer.SpliceRange(line, overflowErrorIndex, "overflow_error".Length, overflowErrorType);
					}
				}
			}
		}

		// C# only, and lines that start with typedef or using are left untouched by the
		// std::function rewrite.
		if (TargetLanguage.IsCSharp && !ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef", true, true) && !ConversionHelperMethods.StartsWithAtIndex(line, 0, "using", true, true))
		{
			if (usingStd)
			{
				int unqualifiedIndex = -1;

				// Bare function< gets a std:: prefix so that the single loop below handles both
				// spellings; this loop does not check for cancellation.
				while ((unqualifiedIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "function<", unqualifiedIndex + 1, true)) > -1)
				{
					if (!JavaTypeNames.IsPartOfQualifiedName(line, unqualifiedIndex, "function", false))
					{
						line = StringSplicer.SpliceRange(line, unqualifiedIndex, 0, "std::");
					}
				}
			}

			int functionIndex = -1;

			while ((functionIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "std::function<", functionIndex + 1, true)) > -1)
			{
				if (AppCore.IsCancelled)

					return;

				int openAngle = line.IndexOf('<', functionIndex);

				int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);

				// Only the signature form R(Args) is converted; for any other template argument
				// the occurrence is left unchanged and the scan moves on.
				if (closeAngle > -1 && ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, closeAngle - 1) == ')')
				{
					// The last ')' before the closing '>' closes the parameter list, and its
					// matching '(' separates the return type from the parameters.
					int closeParen = line.LastIndexOf(')', closeAngle - 1);

					int openParen = Brackets.FindOpening(line, closeParen);

					if (openParen > -1)
					{
						string parameterTypes = Brackets.RawContents(line, openParen, closeParen);

						// Worked example: std::function<int(int, double)> gives returnType "int"
						// and parameterTypes "int, double", so it becomes System.Func<int, double,
						// int>. std::function<void()> becomes System.Action, and
						// std::function<bool(void)> becomes System.Func<bool>.
						string returnType = line.Substring(openAngle + 1, openParen - openAngle - 1).Trim();

						if (returnType == KeywordReplacements.VoidKeyword)
						{
							if (parameterTypes.Length == 0 || parameterTypes == KeywordReplacements.VoidKeyword)
							{
								line = StringSplicer.SpliceRange(line, functionIndex, 1 + closeAngle - functionIndex, "System.Action");
							}
							else
							{
								line = StringSplicer.SpliceRange(line, functionIndex, 1 + closeAngle - functionIndex, "System.Action<" + parameterTypes + '>');
							}
						}
						else if (parameterTypes.Length == 0 || parameterTypes == KeywordReplacements.VoidKeyword)
						{
							line = StringSplicer.SpliceRange(line, functionIndex, 1 + closeAngle - functionIndex, "System.Func<" + returnType + '>');
						}
						else
						{
							line = StringSplicer.SpliceRange(line, functionIndex, 1 + closeAngle - functionIndex, "System.Func<" + parameterTypes + ", " + returnType + '>');
						}
					}
				}
			}
		}

		if (TargetLanguage.IsCSharp)
		{
			if (usingStd)
			{
				int unqualifiedIndex = -1;

				// Same prefixing step as for function<, so the loop below sees only std::complex<.
				while ((unqualifiedIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "complex<", unqualifiedIndex + 1, true)) > -1)
				{
					if (!JavaTypeNames.IsPartOfQualifiedName(line, unqualifiedIndex, "complex", false))
					{
						line = StringSplicer.SpliceRange(line, unqualifiedIndex, 0, "std::");
					}
				}
			}

			int complexIndex = -1;

			while ((complexIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "std::complex<", complexIndex + 1, true)) > -1)
			{
				if (AppCore.IsCancelled)

					return;

				int openAngle = line.IndexOf('<', complexIndex);

				int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);

				if (closeAngle > -1)
				{
					// The whole template, including its element type, collapses to
					// System.Numerics.Complex; std::complex<float> and std::complex<double> map to
					// the same type.
					line = StringSplicer.SpliceRange(line, complexIndex, 1 + closeAngle - complexIndex, "System.Numerics.Complex");
				}
			}
		}

		// Dropping the prefix lets one loop handle both array< and std::array<.
		line = ConversionHelperMethods.ReplaceInCode(line, "std::array", "array", true, true);

		int arrayIndex = -1;

		while ((arrayIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "array<", arrayIndex + 1, true)) > -1)
		{
			if (AppCore.IsCancelled)

				return;

			int openAngle = line.IndexOf('<', arrayIndex);

			int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);

			string arrayArguments = Brackets.RawContents(line, openAngle, closeAngle);

			if (arrayArguments.Length > 0)
			{
				System.Collections.Generic.List<string> arrayParts = ConversionHelperMethods.SplitAtTopLevel(arrayArguments, ',', false);

				// Only the two-argument form <T, N> is rewritten. The size is dropped from the
				// template and moved into a constructor call when the line is a bare declaration.
				if (arrayParts.Count == 2)
				{
					// Worked example: "array<int, 5> a;" first becomes "array<int> a;". It then
					// takes the no-initializer branch below and becomes "array<int> a = " +
					// TargetKeywords.New + " std::vector<int>(5);". Finally the leading name is
					// spliced, giving "std::vector<int> a = … std::vector<int>(5);".
					line = StringSplicer.SpliceRange(line, openAngle, 1 + closeAngle - openAngle, '<' + arrayParts[0].Trim() + '>');

					// Size-to-constructor handling applies only to statements that end in ';' and
					// where nothing but whitespace comes before the array name.
					if (line.EndsWith(';') && string.IsNullOrWhiteSpace(line.Substring(0, arrayIndex)))
					{
						// A doubled brace initializer loses its outer pair of braces, so "= {{1,
						// 2}};" becomes "= {1, 2};".
						if (StringSplicer.OrdinalEndsWith(StringSplicer.RemoveAllWhitespace(line), "}});") || StringSplicer.OrdinalEndsWith(StringSplicer.RemoveAllWhitespace(line), "}};"))
						{
							int closeBrace = line.LastIndexOf('}');

							int openBrace = Brackets.FindOpening(line, closeBrace);

							if (openBrace > 0)
							{
								// The closing brace is removed before the opening one so that
								// openBrace still indexes the right character.
								line = line.Remove(closeBrace, 1);
								line = line.Remove(openBrace, 1);

								// After the removal, openBrace points at the character that
								// followed the outer '{'; one space there is dropped, as in "{ {1}
								// }".
								if (line[openBrace] == ' ')
								{
									line = line.Remove(openBrace, 1);
								}
							}
						}
						else if (StringSplicer.OrdinalEndsWith(StringSplicer.RemoveAllWhitespace(line), ");"))
						{
							int equalsIndex = line.IndexOf('=', arrayIndex);

							// Matches only when the whitespace-free text after '=' is exactly
							// "array<T,N>();" with the same arguments. That right-hand occurrence
							// has not been reduced yet, because only the first template was
							// spliced.
							if (equalsIndex > -1 && !Brackets.IsWithin(line, equalsIndex, BracketType.Round) && StringSplicer.RemoveAllWhitespace(line.Substring(equalsIndex + 1).TrimStart()) == "array<" + arrayParts[0].Trim() + ',' + arrayParts[1].Trim() + ">();")
							{
								line = line.Substring(0, equalsIndex).TrimEnd() + " = " + TargetKeywords.New + " std::vector<" + arrayParts[0].Trim() + ">(" + arrayParts[1].Trim() + ");";
							}
						}
						else if (!StringSplicer.OrdinalEndsWith(StringSplicer.RemoveAllWhitespace(line), "};"))
						{
							int equalsIndex = line.IndexOf('=', arrayIndex);

							// With no '=' at all, or with an '=' inside round brackets, the
							// declaration has no initializer, so a sized construction is appended
							// after trimming the trailing ';' and spaces.
							if (equalsIndex == -1 || Brackets.IsWithin(line, equalsIndex, BracketType.Round))
							{
								line = line.TrimEnd(new[] { ';', ' ' }) + " = " + TargetKeywords.New + " std::vector<" + arrayParts[0].Trim() + ">(" + arrayParts[1].Trim() + ");";
							}
						}
					}

					// The earlier edits here all lie after arrayIndex, so arrayIndex still points
					// at the array name.
					line = StringSplicer.SpliceRange(line, arrayIndex, "array".Length, "std::vector");
				}
			}
		}

		StandardContainers.ReplaceStandardContainers(ref line, usingStd);

		// Iterator types are rewritten only for C# and only on lines containing ':'.
		if (line.IndexOf(':') > -1 && TargetLanguage.IsCSharp)
		{
			// The std:: forms are replaced before the bare forms, so a qualified name is consumed
			// whole rather than leaving its std:: prefix in front.
			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "std::string::iterator", "System.CharEnumerator", true, true);

			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "string::iterator", "System.CharEnumerator", true, true);

			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "std::string::const_iterator", "System.CharEnumerator", true, true);

			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "string::const_iterator", "System.CharEnumerator", true, true);
		}

		// The size_type names map to the target's name for BasicType.Int.
		line = ConversionHelperMethods.ReplaceInCode(line, "std::string::size_type", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);

		if (usingStd)
		{
			line = ConversionHelperMethods.ReplaceInCode(line, "string::size_type", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		}
	}

	/// <summary>
	/// Records a function-like macro whose name is followed by '(' in the line, and reports whether
	/// the caller should treat the line as dealt with. It returns true when the macro is stored,
	/// when macros is null but would have been stored, or when expansion is off; in that last case
	/// it logs if KeepDefinesAsComments is set. It returns false when there is no '(', the
	/// parentheses do not balance, or the body uses none of the parameters.
	/// </summary>
	public static bool RegisterFunctionLikeMacro(string line, string macroName, GlobalMacros macros, bool removeOnConflict,
	                                                          int fileIndex, bool forceConversion)
	{
		int macroNameIndex = ConversionHelperMethods.IndexOfOutsideLiterals(line, macroName, 0, true);

		bool handled = false;

		if (macroNameIndex + macroName.Length < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, macroNameIndex + macroName.Length) == '(')
		{
			// The first '(' in the whole line is used, so the list must be the first parenthesis
			// on the line.
			int openParen = line.IndexOf('(');

			int closeParen = Brackets.FindClosing(line, openParen);

			if (closeParen > -1)
			{
				// The macro counts as function-like when '(' follows the name directly or when
				// text follows the ')'. For example, "F (x)" with nothing after it returns false,
				// while "F (a) a+1" is accepted.
				if (openParen == macroNameIndex + macroName.Length || closeParen + 1 < line.Length)
				{
					if (forceConversion || Options.CppInputSettings.ExpandFunctionMacros)
					{
						// The body is everything after the closing parenthesis of the parameter
						// list.
						string body = line.Substring(closeParen + 1).Trim();

						bool hasVarArgs = false;

						string parameterText = Brackets.GetContents(line, openParen, closeParen);

						System.Collections.Generic.List<string> parameters;

						bool bodyUsesParameter = false;

						if (!string.IsNullOrWhiteSpace(parameterText))
						{
							System.Collections.Generic.List<string> rawParameters = ConversionHelperMethods.SplitAtTopLevel(parameterText, ',', false);

							parameters = new System.Collections.Generic.List<string>();

							for (int parameterIndex = 0; parameterIndex < rawParameters.Count;

							parameterIndex++)
							{
								rawParameters[parameterIndex] = rawParameters[parameterIndex].Trim();

								// "..." marks varargs and does not count as a use of a parameter
								// in the body.
								if (rawParameters[parameterIndex] == "...")
								{
									hasVarArgs = true;
								}
								else if (body.Contains(rawParameters[parameterIndex]))
								{
									bodyUsesParameter = true;
								}

								parameters.Add(rawParameters[parameterIndex]);
							}
						}
						else

							parameters = null;

						// A macro with an empty body is stored and reported as handled, whatever
						// its parameters.
						if (body.Length == 0)
						{
							if (macros != null)
							{
								macros.AddParameterMacro(macroName, parameters, body, hasVarArgs, removeOnConflict, fileIndex, false);
							}

							handled = true;
						}
						else if (bodyUsesParameter || hasVarArgs || parameters == null)
						{
							// Before the body is stored, occurrences of the macro's own name in it
							// are renamed with the suffix DorbevoTempFlag_.
							body = ConversionHelperMethods.ReplaceInCode(body, macroName, macroName + "DorbevoTempFlag_", true, true);

							if (macros != null)
							{
								macros.AddParameterMacro(macroName, parameters, body, hasVarArgs, removeOnConflict, fileIndex, false);
							}

							handled = true;
						}
					}

					else
					{
						// With expansion off and not forced, the macro is not stored but the line
						// still counts as handled.
						if (Options.CppInputSettings.KeepDefinesAsComments)
							MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.DefineMacroIgnored);

						handled = true;
					}
				}
			}
		}

		return handled;
	}

	/// <summary>
	/// Two passes. The first unwraps BraceInitializerMarker: "MARKER{1, 2}" becomes "({1, 2})". The
	/// second adds or swaps in round brackets around a brace list that follows '&gt;', or that
	/// follows an identifier inside round brackets.
	/// </summary>
	private static void ConvertBraceInitializers(ref string line)
	{
		int markerIndex = -1;

		while ((markerIndex = StringSplicer.OrdinalIndexOf(line, BraceInitializerMarker, markerIndex + 1)) > -1)
		{
			if (AppCore.IsCancelled)

				return;

			int afterMarker = markerIndex + BraceInitializerMarker.Length;

			if (afterMarker < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterMarker) == '{')
			{
				int openBrace = line.IndexOf('{', afterMarker);

				int closeBrace = Brackets.FindClosing(line, openBrace);

				if (closeBrace > -1)
				{
					// ')' is inserted after the closing brace before '(' goes in front of the
					// opening brace, and the marker before both is removed last, so each index is
					// still valid when it is used.
					line = line.Insert(closeBrace + 1, ")");

					line = line.Insert(openBrace, "(");

					line = line.Remove(markerIndex, BraceInitializerMarker.Length);
				}
			}
		}

		int braceIndex = -1;

		while ((braceIndex = ConversionHelperMethods.IndexOfOutsideLiterals(line, '{', braceIndex + 1)) > -1)
		{
			if (AppCore.IsCancelled)

				return;

			char previousChar = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, braceIndex - 1);

			bool afterAngle = previousChar == '>';

			// The character just before the brace is used to tell a type or name followed by a
			// brace list from other braces.
			bool afterIdentifier = !afterAngle && Identifiers.IsLetterChar(previousChar) || char.IsDigit(previousChar) || previousChar == '_';

			if (afterAngle || afterIdentifier && Brackets.IsWithin(line, braceIndex, BracketType.Round))
			{
				// Any line containing the word struct ends the pass, leaving its braces alone.
				if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "struct", 0, true) > -1)

					break;

				int matchingBrace = Brackets.FindClosing(line, braceIndex);

				if (matchingBrace > -1)
				{
					// After a closing ">>", when the list is not itself nested braces, the braces
					// are swapped for parentheses, so "vector<vector<int>>{3}" becomes
					// "vector<vector<int>>(3)".
					if (afterAngle && ConversionHelperMethods.NextNonWhitespaceCharacter(line, braceIndex + 1) != '{' && StringSplicer.OrdinalEndsWith(StringSplicer.RemoveAllWhitespace(line.Substring(0, braceIndex).TrimEnd()), ">>"))
					{
						line = StringSplicer.ReplaceCharAt(line, braceIndex, '(');
						line = StringSplicer.ReplaceCharAt(line, matchingBrace, ')');
					}
					else
					{
						string following = CodeParsing.GetFollowingExpression(line, braceIndex, ExpressionOptions.None);

						// A list followed by a member access such as ".size()" is left as is;
						// otherwise it is wrapped, so "f(Foo{1, 2})" becomes "f(Foo({1, 2}))". The
						// next search starts at the original '{', whose preceding character is now
						// '(', so the same list is not wrapped twice.
						if (following.Length <= 0 || !following.StartsWith('.'))
						{
							line = line.Insert(matchingBrace + 1, ")");
							line = line.Insert(braceIndex, "(");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the first private keyword on the line is examined. It becomes internal for C# and
	/// public for Java, so "private int x;" reads "internal int x;" on C#.
	/// </summary>
	private static void ReplacePrivateModifier(ref string line)
	{
		string replacement = TargetLanguage.IsCSharp ? "internal" : TargetLanguage.IsJava ? "public" : "";

		if (replacement.Length != 0)
		{
			int keywordIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.PrivateKeyword, 0, true);

			if (keywordIndex > -1)
			{
				int afterKeyword = keywordIndex + KeywordReplacements.PrivateKeyword.Length;

				// A following ':' marks an access label such as "private:", which is left alone,
				// as is a keyword at the very end of the line.
				if (afterKeyword < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterKeyword) != ':')
				{
					bool replace = false;

					if (keywordIndex == 0)

						replace = true;
					else
					{
						char previousChar = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, keywordIndex - 1);

						// A preceding ':' or ',' marks a base-class list entry such as ": private
						// A", which keeps its keyword.
						if (previousChar != ':' && previousChar != ',')

							replace = true;
					}

					if (replace)
					{
						line = StringSplicer.SpliceRange(line, keywordIndex, KeywordReplacements.PrivateKeyword.Length, replacement);
					}
				}
			}
		}
	}

	/// <summary>
	/// Merges each line that ends in a backslash with the lines after it, replacing every consumed
	/// line with "ignore" so that the list count and the positions of the other lines stay the
	/// same.
	/// </summary>
	private static void JoinContinuationLines(System.Collections.Generic.List<string> lines)
	{
		int index = -1;

		while (index < lines.Count - 1)
		{
			if (AppCore.IsCancelled)

				return;

			index++;

			if (ConversionHelperMethods.EndsWithAtIndex(lines[index], lines[index].Length - 1, '\\', true))
			{
				int nextIndex = index;

				// The condition is rechecked on the merged line, so a chain of continued lines is
				// folded into lines[index] one at a time. Worked example: "#define A 1 \" and "+
				// 2" become "#define A 1 + 2" and "ignore".
				while (nextIndex + 1 < lines.Count && ConversionHelperMethods.EndsWithAtIndex(lines[index], lines[index].Length - 1, '\\', true))
				{
					int backslashIndex = lines[index].LastIndexOf('\\');

					nextIndex++;

					// When a string literal ends just before the backslash, " + " is inserted so
					// that adjacent literals become a concatenation.
					if (ConversionHelperMethods.PreviousNonWhitespaceCharacter(lines[index], backslashIndex - 1) == '\"')
					{
						lines[index] = lines[index].Substring(0, backslashIndex) + " + " + lines[nextIndex];
					}
					else
					{
						lines[index] = lines[index].Substring(0, backslashIndex) + lines[nextIndex];
					}

					lines[nextIndex] = "ignore";
				}
			}
		}
	}

	private static void EscapeKeywordIdentifiers(ref string line)
	{
		// Lines without '_' cannot contain __identifier, so the scan is skipped for them.
		if (line.IndexOf('_') > -1)
		{
			int identifierIndex = -1;

			while ((identifierIndex = ConversionHelperMethods.IndexOfOutsideLiterals(line, "__identifier", identifierIndex + 1, true)) > -1)
			{
				if (AppCore.IsCancelled)

					return;

				if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, identifierIndex + "__identifier".Length) == '(')
				{
					int openParen = line.IndexOf('(', identifierIndex);

					int closeParen = Brackets.FindClosing(line, openParen);

					if (closeParen > -1)
					{
						string identifier = Brackets.RawContents(line, openParen, closeParen);

						// Only a single, non-empty argument is unwrapped.
						if (identifier.Length > 0 && ConversionHelperMethods.SplitAtTopLevel(identifier, ',', false).Count == 1)
						{
							// The ')' is removed first, then the '(', then the keyword, so each
							// earlier index still holds when it is used.
							line = line.Remove(closeParen, 1);

							line = line.Remove(openParen, 1);

							line = line.Remove(identifierIndex, "__identifier".Length);

							// TrimStart removes any space left between the removed keyword and the
							// name before '@' is attached.
							if (TargetKeywords.IsJavaKeyword(identifier) || TargetKeywords.IsReservedLiteral(identifier))

								line = line.Substring(0, identifierIndex) + '@' + line.Substring(identifierIndex).TrimStart();
						}
					}
				}
			}
		}

		foreach (string keyword in JavaOnlyKeywords)

		{
			// "string" is escaped for every target except the one IsCSharp selects.
			if (!TargetLanguage.IsCSharp || keyword != "string")
			{
				line = ConversionHelperMethods.ReplaceOutsideLiterals(line, keyword, '@' + keyword, true, true);
			}
		}
	}
}
