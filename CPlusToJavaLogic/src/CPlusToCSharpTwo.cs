/*
 * Runs a second line-by-line cleanup over C++ source text and rewrites each line toward a form the
 * later conversion steps expect. CleanupPassTwo walks a list of lines with a cursor and may change
 * lines ahead of it: it marks them "ignore" to drop them, or inserts new lines that the same loop
 * processes when it reaches them. Each kept line passes through a fixed chain of rewrites and is
 * appended to one StringBuilder. Shared static state links the steps: LineState, the flags and
 * notes in ConversionContext, UsingStdNamespace, the insideEnum tracking and AppCore.IsCancelled.
 * ConvertArrayPointerDeclarations rewrites parenthesized array declarators, and
 * SkipPreprocessorInterruptedStatement drops the lines after a given index up to a marker line.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static partial class CppToJavaConverter
{
	/// <summary>
	/// Marks every line after Index as "ignore" until it finds a line that ends with
	/// ProcessOnlyEndMarker, ignoring trailing zero-width spaces (U+200B). The marker line itself
	/// is kept. A note and four comment lines are inserted right after it, and they quote up to the
	/// first 100 characters of currentLine with its indentation removed. If no marker line exists,
	/// every remaining line is ignored and nothing is inserted. Index is not checked, so the caller
	/// must pass a valid position.
	/// </summary>
	private static void SkipPreprocessorInterruptedStatement(string currentLine, List<string> convertedLines, int Index)
	{
		// For statements between preprocessor conditionals (#if, #elif, #else, #endif).
		for (var counter = Index + 1; counter < convertedLines.Count; counter++)
		{
			if (TextHelper.EndsWith(convertedLines[counter].TrimEnd('\u200B'), ProcessOnlyEndMarker))
			{
				ConversionContext.InsertNote(convertedLines, counter + 1, CPlusPlusConversionFlags.StatementInterruptedByPreprocessor);
				
				currentLine = currentLine.TrimStart();
				
				convertedLines.Insert(counter + 2, CommentHelper.LineComment + " The original statement from the file starts with:");
				// Only the start of the statement is quoted: a 250-character line shows its first
				// 100 characters, while shorter lines appear whole.
				convertedLines.Insert(counter + 3, CommentHelper.LineComment + Spacing.Indent + ((currentLine.Length < 100) ? currentLine : currentLine.Substring(0, 100)));
				convertedLines.Insert(counter + 4, CommentHelper.LineComment + " Preprocessor-interrupted statements cannot be handled by this converter.");
				convertedLines.Insert(counter + 5, CommentHelper.LineComment + " The remainder of the header file is ignored.");
				break;
			}
			
			// Set after the marker check, so the marker line survives while every line before it
			// is dropped by the main pass.
			convertedLines[counter] = "ignore";
		}
	}
	
	/// <summary>
	/// Runs one cleanup pass over every line of text and returns the rebuilt text joined with
	/// "\r\n". Returns an empty string as soon as AppCore.IsCancelled is seen, discarding all partial
	/// output. Lines set to "ignore" by earlier steps, including by look-ahead into later lines,
	/// are dropped without output.
	/// </summary>
	public static string CleanupPassTwo(string text, string filename)
	{
		// Used only for the timing report at the end, when line information is enabled.
		var startTicks = Environment.TickCount;
		var lines = StringUtility.SplitIntoLines(text);
		bool insideEnum = false;
		var builtLines = new StringBuilder(text.Length);
		string originalLine = "";
		string trailingComment = "";
		// Starts at -1 because the increment is the first step inside the try, so the cursor
		// advances even when a line throws or is skipped by continue.
		int index = -1;
		bool displayLineInformation = LineInformation.Enabled;
		// The Count is read on every pass, so lines inserted into the list during the loop, such
		// as converted enum constants, are reached later by this same loop.
		while (index < lines.Count - 1)
		{
			if (AppCore.IsCancelled)
			{
				return "";
			}

			ConversionContext.UpdateProgress();
			try
			{
				index++;
				// A copy of the cursor for LineJoiner.Process, which takes it by ref. Any change
				// it makes is not copied back to index.
				int loopIndex = index;
				originalLine = lines[index];

				// Lines marked by look-ahead steps, by SkipPreprocessorInterruptedStatement, or by
				// the enum and extern handling below produce no output and no separator.
				if (originalLine == "ignore")
				{
					continue;
				}

				if (displayLineInformation)
				{
					LineInformation.Display(originalLine, "CleanupPassTwo", filename, false);
				}

				// Blank lines and lines that start with a line comment skip every rewrite and go
				// straight to output.
				if (!string.IsNullOrWhiteSpace(originalLine) && !StringUtility.StartsWith(originalLine, 0, CommentHelper.LineComment, true, true))
				{
					// Remove any trailing comments.
					trailingComment = "";
					// The comment is removed so the rewrites see only code. It is added back after
					// the line is appended, or written as its own line for a bare "#".
					CommentHelper.StripComment(ref originalLine, out trailingComment);
					
					if (originalLine.Trim() == "{")
					{
						// Do nothing
					}
					else if (originalLine.Trim() == "}" || originalLine.Trim() == "};")
					{
						if (insideEnum)
						{
							insideEnum = false;
						}
					}
					else
					{
						// Stored before any rewrite. The catch block writes this text back out if
						// a later step throws.
						LineState.OriginalLine = originalLine;
						LineState.WorkingLine = originalLine;

						// Preprocessor lines other than a bare "#" pass through with no rewrites.
						if (originalLine.TrimStart()[0] == '#')
						{
							if (originalLine.Trim() == "#")
							{
								if (trailingComment.Length > 0)
								{
									builtLines.Append("\r\n" + CommentHelper.LineComment + trailingComment);
									trailingComment = "";
								}
								continue;
							}
						}
						else
						{
							// Every "##" token-pasting operator is deleted, which joins its
							// operands.
							originalLine = StringUtility.ReplaceAll(originalLine, "##", "", true, true);
							
							if (!ConversionSettings.PreserveTabs)
							{
								ConversionUtility.ReplaceTabsWithSpaces(ref originalLine);
							}
							
							if (StringUtility.IndexOfWord(originalLine, "if constexpr", 0, true) > -1)
							{
								ConversionContext.AddFlag(CPlusPlusConversionFlags.IfConstexpr);
								// Only the exact form "if constexpr(" with no space is rewritten,
								// but the flag is recorded whenever the words appear.
								originalLine = StringUtility.Replace(originalLine, "if constexpr(", "if (", false, true);
							}

							if (StringUtility.IndexOf(originalLine, "<=>", 0, true) > -1)
							{
								ConversionContext.AddFlag(CPlusPlusConversionFlags.SpaceshipOperator);
							}

							// Module declarations and exported using lines are dropped entirely.
							if (StringUtility.StartsWith(originalLine, 0, "export module ", true, true))
							{
								continue;
							}

							if (StringUtility.StartsWith(originalLine, 0, "export using ", true, true))
							{
								continue;
							}

							// Only exported forward declarations ending in ';' lose the export
							// keyword. "export class X {" is left as it is.
							if (StringUtility.StartsWith(originalLine, 0, "export class ", true, true) && originalLine.EndsWith(';'))
							{
								originalLine = StringUtility.Replace(originalLine, "export class ", "class ", false, true);
							}

							if (StringUtility.StartsWith(originalLine, 0, "export namespace ", true, true))
							{
								originalLine = StringUtility.Replace(originalLine, "export ", "", false, true);
							}

							if (originalLine.TrimStart() == "export")
							{
								continue;
							}

							// A line that uses any coroutine keyword is commented out whole and
							// skips every remaining rewrite.
							if (StringUtility.IndexOfWord(originalLine, "co_await", 0, true) > -1 || StringUtility.IndexOfWord(originalLine, "co_return", 0, true) > -1 || StringUtility.IndexOfWord(originalLine, "co_yield", 0, true) > -1)
							{
								originalLine = CommentHelper.CommentOut(originalLine);
								ConversionContext.AddFlag(CPlusPlusConversionFlags.CPlus20Coroutines);
							}
							else
							{
								if (StringUtility.StartsWith(originalLine, 0, "(void)", true, true))
								{
									// Removes a leading void cast but keeps the indentation, so "
									// (void)foo();" becomes "    foo();".
									originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + originalLine.TrimStart().Substring("(void)".Length);
								}

								if (StringUtility.StartsWith(originalLine, 0, "using namespace ", true, true))
								{
									// e.g. "using namespace std;" gives the name "std", which sets
									// UsingStdNamespace but still emits the line.
									var namespaceName = originalLine.TrimStart().Substring("using namespace ".Length).TrimEnd(';', ' ');
									if (namespaceName == "std")
									{
										UsingStdNamespace = true;
									}

									// The Platform namespace and the listed Windows namespaces are
									// dropped, while other using-namespace lines, std included,
									// are kept.
									if (namespaceName == "Platform")
									{
										continue;
									}

									if (namespaceName.IndexOf(':') > -1)
									{
										if (namespaceName == "Windows::Foundation" || namespaceName == "Windows::Foundation::Collections" || namespaceName == "Windows::Foundation::Metadata" || namespaceName == "Windows::UI::Xaml::Data" || namespaceName == "Windows::UI::Xaml::Interop")
										{
											continue;
										}
									}
								}

								// openBraceIndex gives the position of the brace that opens the
								// block, which the extern and enum handling below need.
								bool hasBlock = BlockHelper.IsFollowedByOpeningBrace(originalLine, lines, index, out int openBraceIndex);

								// Inside an extern "C" block, a class or struct keeps its
								// declaration and only the linkage prefix goes. Otherwise the
								// braces and the extern line are dropped, so the inner lines are
								// processed as ordinary top-level lines.
								if (hasBlock && DeclarationDetector.IsExternCBlock(originalLine))
								{
									if (StringUtility.IndexOfWord(originalLine, Keywords.Class, 0, true) > -1 || StringUtility.IndexOfWord(originalLine, Keywords.Struct, 0, true) > -1)
									{
										originalLine = StringUtility.Replace(originalLine, Keywords.ExternC + " ", "", false, true);
									}
									else
									{
										int closeBraceIndex = BlockHelper.FindClosingBrace(lines, openBraceIndex);
										// If no closing brace is found, the extern line falls
										// through to the normal rewrites.
										if (closeBraceIndex > -1)
										{
											lines[openBraceIndex] = "ignore";
											lines[closeBraceIndex] = "ignore";
											continue;
										}
									}
								}

								// While insideEnum is set, no new enum is detected, so nested
								// braces inside an enum do not restart enum handling.
								if (!insideEnum)
								{
									if (hasBlock && DeclarationDetector.IsEnumDeclaration(originalLine))
									{
										// an anonymous enum becomes a list of constants
										if (Options.EnumSettings.ConvertAnonymousEnums)
										{
											// The length test passes only when the trimmed line is
											// a single identifier, as with a lone "enum" keyword
											// line that names no type.
											int identifierLength = IdentifierHelper.GetIdentifierAtStart(originalLine.Trim(), 0).Length;
											if (identifierLength == originalLine.Trim().Length && BlockHelper.IsFollowedByOpeningBrace(originalLine, lines, index, out int enumOpenBraceIndex))
											{
												int enumCloseBraceIndex = BlockHelper.FindClosingBrace(lines, enumOpenBraceIndex);
												// A conversion happens only if the closing line ends
												// with ';'. Any other enum just sets insideEnum.
												if (enumCloseBraceIndex > -1 && lines[enumCloseBraceIndex].TrimEnd().EndsWith(';'))
												{
													// The running value for fields that have no
													// initializer. Each such field gets IncrementValue
													// of the previous value, and an explicit "= v"
													// resets the value to v as written.
													string constValue = "-1";
													int fieldCount = 0;
													for (int subIndex = enumOpenBraceIndex + 1; subIndex < enumCloseBraceIndex; subIndex++)
													{
														string innerTrimmedLine = lines[subIndex].Trim();
														if (innerTrimmedLine.Length == 0)
														{
															continue;
														}

														// Block comments inside the enum move below the
														// closing brace in their original order, at the next
														// slot after the constants inserted so far.
														if (StringUtility.StartsWith(innerTrimmedLine, 0, CommentHelper.BlockComment, true, true))
														{
															fieldCount++;
															lines.Insert(enumCloseBraceIndex + fieldCount, StringUtility.GetPrecedingWhiteSpace(originalLine) + innerTrimmedLine);
															lines[subIndex] = "ignore";
															continue;
														}

														CommentHelper.StripComment(ref innerTrimmedLine, out string innerTrailingComment);

														// One line may hold several fields. For "A, B = 5,
														// C", A gets IncrementValue("-1"), B keeps "= 5",
														// and C gets IncrementValue("5").
														List<string> innerFields = StringUtility.GetParts(innerTrimmedLine, ',', false);
														for (var innerFieldIndex = 0; innerFieldIndex < innerFields.Count; innerFieldIndex++)
														{
															if (string.IsNullOrWhiteSpace(innerFields[innerFieldIndex]))
															{
																continue;
															}

															var innerField = innerFields[innerFieldIndex].Trim().TrimEnd(','); // may have tab or multiple spaces
															fieldCount++;
															string innerFormattedLine;
															var equalPosition = innerField.IndexOf('=');
															if (equalPosition > -1)
															{
																constValue = innerField.Substring(equalPosition + 1).Trim(); // may have tab or multiple spaces
																// A field with an initializer keeps its text as
																// written, so "B = 5" becomes "constexpr int B =
																// 5;".
																innerFormattedLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "constexpr int " + innerField + ";";
															}
															else
															{
																constValue = ConversionUtility.IncrementValue(constValue);
																innerFormattedLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "constexpr int " + innerField + " = " + constValue + ";";
															}
						
															// A trailing comment goes only on the first constant
															// produced from its source line and is then cleared.
															if (innerTrailingComment.Length > 0)
															{
																innerFormattedLine = innerFormattedLine + " //" + innerTrailingComment;
																innerTrailingComment = "";
															}
															// Inserting after enumCloseBraceIndex leaves the
															// indices of the field lines unchanged, and the
															// growing fieldCount keeps the constants in source
															// order.
															lines.Insert(enumCloseBraceIndex + fieldCount, innerFormattedLine);
														}
														lines[subIndex] = "ignore";
													}
													lines[enumCloseBraceIndex] = "ignore";
													lines[enumOpenBraceIndex] = "ignore";
													// The enum line itself is dropped. The braces, the
													// original fields and the closing line are all
													// ignored, and only the inserted constants reach the
													// output later.
													continue;
												}
											}
										}
										insideEnum = true;
									}
								}

								NormalizeQualifiers(ref originalLine);
								NormalizeDeclarators(ref originalLine);

								// A cheap check: none of these patterns can occur in a line
								// without an underscore.
								if (originalLine.IndexOf('_') > -1)
								{
									originalLine = StringUtility.Replace(originalLine, "__try", "try", true, true);
									originalLine = StringUtility.Replace(originalLine, "__finally", "finally", true, true);
									originalLine = StringUtility.Replace(originalLine, "__typeof", "typeof", true, true);
									originalLine = StringUtility.Replace(originalLine, "__inline", "inline", true, true);
									originalLine = StringUtility.Replace(originalLine, "__forceinline", "forceinline", true, true);
								}

								ConvertConstexprLocalToConst(ref originalLine);

								FormatPointer(ref originalLine, '*');
								FormatPointer(ref originalLine, '&');
								FormatExplicitConstructorCalls(ref originalLine);
								FormatBitShiftOperators(ref originalLine);

								if (originalLine.IndexOf(':') > -1)
								{
									originalLine = StringUtility.Replace(originalLine, "string::npos", "-1", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::string::npos", "-1", true, true);
									originalLine = StringUtility.Replace(originalLine, "wstring::npos", "-1", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::wstring::npos", "-1", true, true);
									originalLine = StringUtility.Replace(originalLine, "u16string::npos", "-1", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::u16string::npos", "-1", true, true);
								}

								CleanupForLoopConditions(ref originalLine);

								// CleanupForLoopConditions can mark the line "ignore" to drop it.
								if (originalLine == "ignore")
								{
									continue;
								}

								// These interface marker macros are commented out and skip the
								// rest of this chain.
								if (originalLine.IndexOf('_') > -1 && (originalLine.Trim() == "BEGIN_INTERFACE" || originalLine.Trim() == "END_INTERFACE"))
								{
									originalLine = CommentHelper.CommentOut(originalLine);
								}
								else
								{
									originalLine = StringUtility.Replace(originalLine, "int8", "signed char", true, true);
									originalLine = StringUtility.Replace(originalLine, "int16", "short", true, true);
									originalLine = StringUtility.Replace(originalLine, "int32", "int", true, true);
									originalLine = StringUtility.Replace(originalLine, "int64", "long long", true, true);
									originalLine = StringUtility.Replace(originalLine, "char16", "wchar_t", true, true);
									originalLine = StringUtility.Replace(originalLine, "float32", "float", true, true);
									originalLine = StringUtility.Replace(originalLine, "float64", "double", true, true);
									originalLine = StringUtility.Replace(originalLine, "uint8", "unsigned char", true, true);
									originalLine = StringUtility.Replace(originalLine, "uint16", "unsigned short", true, true);
									originalLine = StringUtility.Replace(originalLine, "uint32", "unsigned int", true, true);
									originalLine = StringUtility.Replace(originalLine, "uint64", "unsigned long long", true, true);

									// The std fixed-width float types up to 32 bits become "float",
									// the 64- and 128-bit ones "double", as float64 does above.
									originalLine = StringUtility.Replace(originalLine, "std::float16_t", "float", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::float32_t", "float", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::float64_t", "double", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::float128_t", "double", true, true);
									originalLine = StringUtility.Replace(originalLine, "std::bfloat16_t", "float", true, true);
									originalLine = originalLine.Replace("optional <", "optional<");

									FormatTemplateBrackets(ref originalLine);
									ConvertArrayPointerDeclarations(ref originalLine);
									FormatReferenceParameters(ref originalLine);
									ConvertNullKeywords(ref originalLine);

									if (!Options.MacroSettings.IgnoreDefinitions)
									{
										DefineTracker.Check(originalLine);
									}

									CleanupTypeNames(ref originalLine);
									CleanupKeywords(ref originalLine);
									CleanupLiterals(ref originalLine);
									ReplaceAlternativeOperatorTokens(ref originalLine);

									if (originalLine.IndexOf(':') > -1)
									{
										originalLine = StringUtility.Replace(originalLine, "System::Void", "void", true, true);
									}

									// A bare "main()" line gets an int return type and keeps its
									// indentation.
									if (originalLine.Trim() == "main()")
									{
										originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "int main()";
									}

									if (originalLine.IndexOf('(') > -1)
									{
										// Whitespace is removed before comparing, so "while ( 1 )"
										// matches "while(1)". The comparison is exact, so a line
										// with any other text on it does not match.
										string compactLine = TextHelper.RemoveWhiteSpace(originalLine);
										if (compactLine == "if(1)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "if (true)";
										}
										else if (compactLine == "if(0)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "if (false)";
										}
										else if (compactLine == "elseif(1)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "else if (true)";
										}
										else if (compactLine == "elseif(0)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "else if (false)";
										}
										else if (compactLine == "while(1)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "while (true)";
										}
										else if (compactLine == "while(0)")
										{
											originalLine = StringUtility.GetPrecedingWhiteSpace(originalLine) + "while (false)";
										}
									}

									LineJoiner.Process(ref originalLine, lines, ref loopIndex);
									ConvertCppIdioms(ref originalLine, ref trailingComment);
									// This call receives builtLines, so it may write output
									// directly before this line is appended. It may also mark the
									// line "ignore".
									ConvertDeclspecModifiers(ref originalLine, builtLines);

									if (originalLine == "ignore")
									{
										continue;
									}

									if (StringUtility.IndexOfWord(originalLine, "typedef", 0, true) > -1)
									{
										originalLine = StringUtility.Replace(originalLine, "_CRT_ALIGN(16) ", "", false, true);
										originalLine = StringUtility.Replace(originalLine, "_CRT_ALIGN(8) ", "", false, true);
									}

									if (!ConversionSettings.KeepMacros)
									{
										ConvertMacros(ref originalLine);
									}

									if (StringUtility.IndexOfWord(originalLine, "static_assert(", 0, true) > -1 || StringUtility.IndexOfWord(originalLine, "static_assert (", 0, true) > -1)
									{
										originalLine = CommentHelper.CommentOut(originalLine);
										ConversionContext.AddFlag(CPlusPlusConversionFlags.StaticAssert);
									}

									var constexprPos = StringUtility.IndexOfWord(originalLine, "constexpr virtual", 0, true);
									if (constexprPos > -1)
									{
										// Removes only "constexpr " and leaves "virtual" and the
										// rest of the declaration in place.
										originalLine = originalLine.Remove(constexprPos, "constexpr ".Length);
										ConversionContext.AddFlag(CPlusPlusConversionFlags.ConstexprVirtual);
									}

									var inlinePos = StringUtility.IndexOfWord(originalLine, "inline namespace ", 0, true);
									if (inlinePos > -1)
									{
										BlockHelper.HandleInlineNamespace(ref originalLine, lines, index);
										ConversionContext.AddFlag(CPlusPlusConversionFlags.InlineNamespaces);
									}

									if (originalLine.Trim() == "if consteval")
									{
										originalLine = CommentHelper.CommentOut(originalLine);
										ConversionContext.AddFlag(CPlusPlusConversionFlags.IfConsteval);
									}

									var alignasPos = StringUtility.IndexOfWord(originalLine, "alignas(", 0, true);
									if (alignasPos > -1)
									{
										var openParenPos = originalLine.IndexOf('(', alignasPos);
										var closeParenPos = StringHelpers.GetPositionOfCloseCharacter(originalLine, openParenPos);
										if (closeParenPos > -1)
										{
											// Removes the specifier and its parenthesized
											// argument: in "alignas(16) int x;" the close paren is
											// at 10, so 11 characters go and " int x;" remains.
											originalLine = originalLine.Remove(alignasPos, 1 + closeParenPos - alignasPos);
											ConversionContext.AddFlag(CPlusPlusConversionFlags.AlignAs);
										}
									}

									// alignof is only flagged and the line is left unchanged.
									var alignofPos = StringUtility.IndexOfWord(originalLine, "alignof(", 0, true);
									if (alignofPos > -1)
									{
										var openParenPos = originalLine.IndexOf('(', alignofPos);
										if(StringHelpers.GetPositionOfCloseCharacter(originalLine, openParenPos) > -1)
										{
											ConversionContext.AddFlag(CPlusPlusConversionFlags.AlignOf);
										}
									}

									// These normalize spacing so the "::" scan below sees "a::b"
									// rather than "a:: b".
									originalLine = StringUtility.ReplaceSymbols(originalLine, " =& ", " = &", true, true);
									originalLine = StringUtility.ReplaceSymbols(originalLine, " =&", " = &", true, true);
									originalLine = StringUtility.ReplaceSymbols(originalLine, "-> ", "->", true, true);
									originalLine = StringUtility.ReplaceSymbols(originalLine, " ->", "->", true, true);
									originalLine = StringUtility.ReplaceSymbols(originalLine, ":: ", "::", true, true);

									var searchPos = -1;
									// Each "::" is classified by what precedes it: start of line,
									// a keyword or operator, or punctuation means a global-scope
									// qualifier and it becomes "DorbevoGlobalScope."; an
									// identifier or digit means a normal qualifier.
									while ((searchPos = StringUtility.IndexOf(originalLine, "::", searchPos + 1, true)) > -1)
									{
										if (AppCore.IsCancelled)
										{
											return "";
										}

										var useGlobalScope = false;
										var removeNeighboringWhitespace = false;
										// A "::" at column zero has nothing before it, so it is
										// global.
										if (searchPos == 0)
										{
											useGlobalScope = true;
										}
										else if (StringUtility.EndsWith(originalLine, searchPos - 1, WordLists.ScopePrefixKeywords, true, true))
										{
											useGlobalScope = true;
										}
										else if (StringUtility.EndsWith(originalLine, searchPos - 1, WordLists.ScopePrefixOperators, true, true))
										{
											useGlobalScope = true;
										}
										else
										{
											char previousCharacter = StringUtility.PreviousNonSpaceCharacter(originalLine, searchPos - 1);
											if (!IdentifierHelper.IsLetterChar(previousCharacter) && !char.IsDigit(previousCharacter))
											{
												if (previousCharacter == ')')
												{
													// For a parenthesized expression before "::", the
													// character before its matching '(' decides. A
													// preceding letter, digit or '>' means a call or
													// cast result and keeps the qualifier as it is.
													var closeParenPos = originalLine.LastIndexOf(')', searchPos - 1);
													var openParenPos = StringHelpers.GetPositionOfOpenCharacter(originalLine, closeParenPos);
													if (openParenPos > -1 && openParenPos > 0)
													{
														var beforeOpenParen = StringUtility.PreviousNonSpaceCharacter(originalLine, openParenPos - 1);
														if (!IdentifierHelper.IsLetterChar(beforeOpenParen) && !char.IsDigit(beforeOpenParen) && beforeOpenParen != '>')
														{
															useGlobalScope = true;
														}
													}
												}
												else if (previousCharacter != '_' && previousCharacter != '>' && previousCharacter != ']')
												{
													useGlobalScope = true;
												}
											}
											else if (char.IsWhiteSpace(originalLine[searchPos - 1]))
											{
												// Only the single whitespace character right before
												// "::" is removed, so "std ::x" becomes "std::x".
												removeNeighboringWhitespace = true;
											}
										}

										if (useGlobalScope)
										{
											// Replacing the text makes the line longer. The next
											// search starts at searchPos+1, inside the inserted
											// text, which holds no "::".
											originalLine = TextHelper.ReplaceAt(originalLine, searchPos, "::".Length, "DorbevoGlobalScope.");
										}
										else if (removeNeighboringWhitespace)
										{
											originalLine = originalLine.Remove(searchPos - 1, 1);
										}
									}

									if (originalLine.IndexOf(':') > -1)
									{
										originalLine = StringUtility.ReplaceSymbols(originalLine, ":: ~", "::~", true, true);
										originalLine = StringUtility.ReplaceSymbols(originalLine, "::~ ", "::~", true, true);
									}

									CheckNameDeclarations(ref originalLine);

									// Every "!!" is deleted, so "!!x" becomes "x".
									originalLine = StringUtility.ReplaceAll(originalLine, "!!", "", true, true);
									originalLine = StringUtility.Replace(originalLine, Keywords.Return + "~", Keywords.Return + " ~", false, true);

									if (StringUtility.IndexOfWord(originalLine, "using enum", 0, true) > -1)
									{
										ConversionContext.AddFlag(CPlusPlusConversionFlags.UsingEnum);
										originalLine = CommentHelper.CommentOut(originalLine);
									}
									else
									{
										// Evaluated only when a block follows. Lines without a
										// block never count as method declarations here.
										bool isMethodDeclaration = hasBlock && DeclarationDetector.IsMethodDeclaration(originalLine, "", true, out _);

										if (hasBlock && !isMethodDeclaration && StringUtility.StartsWith(originalLine, 0, "typedef", true, true))
										{
											var isClassDeclaration = DeclarationDetector.IsClassDeclaration(originalLine);
											var isStructDeclaration = !isClassDeclaration && DeclarationDetector.IsStructDeclaration(originalLine);
											var isUnionDeclaration = !isClassDeclaration && !isStructDeclaration && DeclarationDetector.IsUnionDeclaration(originalLine);
											// Only the first matching kind is chosen, in the order
											// class, struct, union, enum, so the declaration
											// keyword passed on is unambiguous.
											var isEnumDeclaration = !isClassDeclaration && !isStructDeclaration && !isUnionDeclaration && DeclarationDetector.IsEnumDeclaration(originalLine);

											if (isClassDeclaration | isStructDeclaration | isUnionDeclaration | isEnumDeclaration)
											{
												string declarationString;
												if (isClassDeclaration)
												{
													declarationString = Keywords.Class;
												}
												else if (isStructDeclaration)
												{
													declarationString = Keywords.Struct;
												}
												else if (isEnumDeclaration)
												{
													declarationString = Keywords.Enum;
												}
												else
												{
													declarationString = "union";
												}

												CPlusPlusProcessor.FormatClassStructOrEnum(ref originalLine, lines, index, declarationString);
											}
										}
					
										if (TextHelper.IndexOf(originalLine, Keywords.Operator) > -1)
										{
											// Inserts a space after "operator" before each symbol
											// in OperatorChars, so "operator+" becomes "operator
											// +" and "operator[]" becomes "operator []" for the
											// search below.
											foreach (char symbol in OperatorChars)
											{
												originalLine = StringUtility.ReplaceSymbols(originalLine, Keywords.Operator + symbol, Keywords.Operator + " " + symbol, true, true);
											}

											if (!isMethodDeclaration && !insideEnum)
											{
												var operatorPos = -1;
												// The loop condition is > 0, so a match at position
												// 0 ends the scan. A call preceded only by
												// whitespace is still found.
												while ((operatorPos = StringUtility.IndexOf(originalLine, "operator []", operatorPos + 1, true)) > 0)
												{
													if (AppCore.IsCancelled)
													{
														return "";
													}

													char previousCharacter = StringUtility.PreviousNonSpaceCharacter(originalLine, operatorPos - 1);
													// Only the explicit call forms are rewritten:
													// nothing before it, "->", "." or "::". Any other
													// preceding character skips the match.
													if (previousCharacter != '\0' && previousCharacter != '.' && previousCharacter != '>' && previousCharacter != ':')
													{
														continue;
													}

													int closeBracketPos = originalLine.IndexOf(']', operatorPos);
													// Needs an argument list after "[]". For example, "v
													// = a.operator [](i);" becomes "v = a[i];", and a
													// call alone at line start becomes "this[i]".
													if (closeBracketPos < originalLine.Length - 1 && StringUtility.NextNonSpaceCharacter(originalLine, closeBracketPos + 1) == '(')
													{
														int openParenPos = originalLine.IndexOf('(', closeBracketPos + 1);
														int closeParenPos = StringHelpers.GetPositionOfCloseCharacter(originalLine, openParenPos);
														if (closeParenPos > -1)
														{
															string arguments = StringHelpers.GetTrimmedTextBetween(originalLine, openParenPos, closeParenPos);
															if (previousCharacter == '\0')
															{
																originalLine = TextHelper.ReplaceAt(originalLine, operatorPos, 1 + closeParenPos - operatorPos, "this[" + arguments + "]");
															}
															else if (previousCharacter == '>')
															{
																int arrowPos = TextHelper.LastIndexOf(originalLine, "->", operatorPos);
																if (arrowPos > -1)
																{
																	originalLine = TextHelper.ReplaceAt(originalLine, arrowPos, 1 + closeParenPos - arrowPos, "[" + arguments + "]");
																}
															}
															else if (previousCharacter == '.')
															{
																int dotPos = originalLine.LastIndexOf('.', operatorPos);
																originalLine = TextHelper.ReplaceAt(originalLine, dotPos, 1 + closeParenPos - dotPos, "[" + arguments + "]");
															}
															else if (previousCharacter == ':')
															{
																int scopePos = TextHelper.LastIndexOf(originalLine, "::", operatorPos);
																if (scopePos > -1)
																{
																	originalLine = TextHelper.ReplaceAt(originalLine, scopePos, 1 + closeParenPos - scopePos, "[" + arguments + "]");
																}
															}
														}
													}
												}
											}
										}

										if (originalLine.IndexOf(']') > -1)
										{
											originalLine = StringUtility.ReplaceSymbols(originalLine, "] ()", "]()", true, true);
											var bracketParenPos = -1;
											while ((bracketParenPos = StringUtility.IndexOf(originalLine, "]()", bracketParenPos + 1, true)) > -1)
											{
												if (AppCore.IsCancelled)
												{
													return "";
												}
	
												var afterParenIndex = bracketParenPos + "]()".Length;
												// Drops "()" after ']' unless the character before
												// that ']' is also ']', the "]()" ends the line, or
												// the next non-space character is '-'. For example,
												// "auto f = [x]() {" becomes "auto f = [x] {".
												if (StringUtility.PreviousNonSpaceCharacter(originalLine, bracketParenPos - 1) != ']' && afterParenIndex < originalLine.Length && StringUtility.NextNonSpaceCharacter(originalLine, afterParenIndex) != '-')
												{
													originalLine = originalLine.Remove(bracketParenPos + 1, "()".Length);
												}
											}
										}

										int startIndex = -1;
										while ((startIndex = StringUtility.IndexOf(originalLine, '<', startIndex + 1)) > -1)
										{
											if (AppCore.IsCancelled)
											{
												return "";
											}
	
											int endPosition = StringHelpers.GetPositionOfCloseAngle(originalLine, startIndex);
											// An unmatched '<', such as a less-than comparison,
											// ends the scan for the whole line.
											if (endPosition == -1)
											{
												break;
											}
	
											var constPos = TextHelper.IndexOf(originalLine, " const", startIndex);
											// Only argument lists that contain " const" are
											// rebuilt. Each argument loses a trailing " const" and
											// the list is rejoined with ", ", so "map<int const, T
											// const>" becomes "map<int, T>".
											if (constPos > -1 && constPos < endPosition)
											{
												var parameters = StringUtility.GetParts(StringHelpers.GetTextBetween(originalLine, startIndex, endPosition), ',', false);
												string replacementString = "";
												for (var argumentIndex = 0; argumentIndex < parameters.Count; argumentIndex++)
												{
													if (argumentIndex > 0)
													{
														replacementString += ", ";
													}

													var parameter = parameters[argumentIndex].Trim();
													if (TextHelper.EndsWith(parameter, " const"))
													{
														parameter = parameter.Substring(0, parameter.Length - " const".Length);
													}
													replacementString += parameter;
												}
												originalLine = TextHelper.ReplaceAt(originalLine, startIndex + 1, endPosition - startIndex - 1, replacementString);
											}
										}

										// A line that IsSkippableDeclaration drops, or splits into
										// the lines after it, produces no output itself.
										if (IsSkippableDeclaration(originalLine, lines, index))
										{
											continue;
										}

										ConvertDeclarationLine(ref originalLine, lines, index);
									}
								}
							}
						}
					}
				}

				// The line separator goes before each line except the first, so the result has no
				// leading or trailing break.
				ConversionContext.FinishUpLine(builtLines);
				if (builtLines.Length == 0)
				{
					builtLines.Append(originalLine);
				}
				else
				{
					builtLines.Append("\r\n" + originalLine);
				}

				// The stripped trailing comment is added back on the same line after one space.
				if (trailingComment.Length > 0)
				{
					builtLines.Append(" " + CommentHelper.LineComment + trailingComment);
					trailingComment = "";
				}
			}
			catch
			{
				// On any exception the line is kept: a note is written, then the text last stored
				// in LineState.OriginalLine, which for lines that reach the rewrites is the line
				// after comment stripping and before any rewrite.
				ConversionContext.AppendNote(builtLines, CPlusPlusConversionFlags.LineCouldNotBeConverted);
				builtLines.Append("\r\n" + LineState.OriginalLine);
			}
		}

		// Cleared so that line state from this pass does not carry into later steps.
		LineState.WorkingLine = "";

		if (displayLineInformation)
		{
			LineInformation.DisplayTiming(filename, Environment.TickCount - startTicks, "CP2");
		}

		return builtLines.ToString();
	}

	/// <summary>
	/// Rewrites parenthesized array declarators by moving or dropping the parentheses and the
	/// pointer or reference mark. For example, "int (*p)[10];" goes through "int (*p[10];", "int
	/// (p[10];" and "int p[10];" to "int  p[10];", and RemoveDoubleSpaces then runs on it.
	/// </summary>
	private static void ConvertArrayPointerDeclarations(ref string line)
	{
		line = StringUtility.ReplaceSymbols(line, ") [", ")[", true, true);
		var bracketPos = -1;
		while ((bracketPos = StringUtility.IndexOf(line, ")[", bracketPos + 1, true)) > -1)
		{
			if (AppCore.IsCancelled)
			{
				return;
			}
		
			// bracketPos is the ')' of the ")[" pair, so this finds the '(' that opens the
			// declarator.
			int openParenPos = StringHelpers.GetPositionOfOpenCharacter(line, bracketPos);
			if (openParenPos > -1)
			{
				var afterParen = StringUtility.NextNonSpaceCharacter(line, openParenPos + 1);
				int openBracketPos = line.IndexOf('[', bracketPos);
				int closeBracketPos = StringHelpers.GetPositionOfCloseBracket(line, openBracketPos);
				if (closeBracketPos > -1)
				{
					char nextCharacter;
					if (closeBracketPos == line.Length - 1)
					{
						nextCharacter = '\0';
					}
					else
					{
						nextCharacter = StringUtility.NextNonSpaceCharacter(line, closeBracketPos + 1);
					}
					// Only a declarator followed by ';', '=', ',', ')' or the end of the line is
					// treated as a declaration. Anything else, such as an index expression, is
					// skipped.
					switch (nextCharacter)
					{
						case ';':
							break;
						case '=':
							break;
						default:
							if (nextCharacter != ',' && nextCharacter != ')' && nextCharacter != '\0')
							{
								{
									continue;
								}
							}
							break;
					}
					// The type is the text before the '('. Inside a parameter list, only the part
					// after the last comma or open paren counts, and trailing '*', spaces and a
					// leading "const " are removed before the identifier check.
					string typeName = line.Substring(0, openParenPos).Trim();
					int lastParenPos = typeName.LastIndexOf('(');
					if (lastParenPos > -1)
					{
						int lastCommaPos = typeName.LastIndexOf(',');
						if (lastCommaPos > lastParenPos)
						{
							typeName = typeName.Substring(lastCommaPos + 1).TrimStart();
						}
						else
						{
							typeName = typeName.Substring(lastParenPos + 1).TrimStart();
						}
					}
					typeName = typeName.TrimEnd('*', ' ');
					if (TextHelper.StartsWith(typeName, Keywords.Const + " "))
					{
						typeName = typeName.Substring((Keywords.Const + " ").Length);
					}
					if (IdentifierHelper.IsIdentifier(typeName))
					{
						// When the declarator itself ends in ')' or ") const", the dimensions move
						// in front of the name at the old '(' position. Otherwise they stay after
						// the name.
						if (StringUtility.PreviousNonSpaceCharacter(line, bracketPos - 1) == ')' || TextHelper.EndsWith(TextHelper.RemoveWhiteSpace(line.Substring(0, bracketPos)), ")" + Keywords.Const))
						{
							string dimensions = line.Substring(openBracketPos, 1 + closeBracketPos - openBracketPos);
							line = line.Remove(openBracketPos, dimensions.Length);
							dimensions = StringUtility.CollapseBrackets(dimensions, "[,]");
							line = line.Remove(bracketPos, 1);
							if (afterParen == '&' || afterParen == '*')
							{
								int pointerPos = line.IndexOf(afterParen, openParenPos + 1);
								line = line.Remove(pointerPos, 1);
							}
							line = line.Remove(openParenPos, 1);
							line = line.Insert(openParenPos, dimensions + " ");
						}
						else
						{
							line = line.Remove(bracketPos, 1);
							if (afterParen == '&' || afterParen == '*')
							{
								int pointerPos = line.IndexOf(afterParen, openParenPos + 1);
								line = line.Remove(pointerPos, 1);
							}
							line = line.Remove(openParenPos, 1);
							// Removing '(' can join the type and the name, so a space is inserted
							// when the next character is not already one.
							if (line[openParenPos] != ' ')
							{
								line = line.Insert(openParenPos, " ");
							}
						}
						StringUtility.RemoveDoubleSpaces(ref line);
					}
				}
			}
		}
	}
}
