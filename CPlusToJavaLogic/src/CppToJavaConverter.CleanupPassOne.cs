/*
 * Converts a whole C++ source text in a first cleanup pass and returns the rewritten lines joined
 * by "\r\n". The input is split into a list that one loop walks; entries can be rewritten and
 * re-read after macro expansion, inserted right after the current entry (split-off using or
 * typedef statements, extra typedef names), or marked "ignore" so they are skipped. Several kinds
 * of state carry from line to line: a join buffer for statements that end mid-line, process-only
 * flags driven by marker lines, the depth of preprocessor conditionals, brace depth, and the
 * namespace and type stacks that give typedef scope. "#define" lines become constants, simple
 * macros or function-like macros, and typedefs are registered with the symbol table. Cancellation
 * returns an empty string, and a statement cut off by a conditional directive outside a
 * process-only region stops the conversion with StoppedConversionText.
 */
using System;
using System.Collections.Generic;
using System.Text;


	public static partial class CppToJavaConverter
	{
		/// <summary>
		/// this method contains the conversion logic.  inputStr is the C++ code to be converted, and the converted code is returned.
		/// </summary>
		public static string CleanupPassOne(string inputStr, bool addProgramOptionFlags, bool useHeaderFileProcess, string originalFilePath, ref bool useHeaderFileLogic, SymbolTable symbolTable, GlobalMacros macros)
		{
			// startTime is used only for the elapsed-time display at the end when tracing is on.
			// The difference of two Environment.TickCount readings is taken in milliseconds.
			int startTime = Environment.TickCount;

			// conditionalDepth is passed with each macro and typedef registration and to the
			// #elif, #else and #endif handlers below.
			int conditionalDepth = 0;

			// lines is edited in place throughout the loop. Its count and its entries change as
			// statements are split off, macro results are written back and spanned lines are
			// marked "ignore".
			List<string> lines = ConversionHelperMethods.BreakIntoLines(inputStr);
			JoinContinuationLines(lines);

			// PropertyAccessors belongs to this static class and is replaced at the start of each conversion,
			// so nothing from an earlier call carries over.
			PropertyAccessors = new List<PropertyAccessorConverter>();

			// DefineConstants.BeginFile is called before any line is read, so each AddConstant
			// call made during this pass comes after it.
			DefineConstants.BeginFile();
			// The input length is only the starting capacity; the builder grows as needed.
			StringBuilder outputStrBldr = new StringBuilder(inputStr.Length);

			// indentStack is shared across every line and handed to FindStatementSplit and
			// LineSplitter.SplitLineAt.
			var indentStack = new Stack<string>();

			// joinPending, pendingStatement and multiLineCommentInProgress make up the join state.
			// They are set together when a line ends mid-statement and cleared together once a
			// continuation is joined or a statement is complete.
			bool joinPending = false;
			bool multiLineCommentInProgress = false;
			string pendingStatement = "";
			// While processOnly is set, macros and typedefs are registered with that flag, type
			// headers do not set useHeaderFileLogic, a handled typedef writes nothing, and a line
			// that throws writes nothing.
			bool processOnly = false;
			// processOnlySuspended marks a process-only region paused by the suspend-start marker.
			// Only a line ending in the suspend-end marker turns processOnly back on.
			bool processOnlySuspended = false;
			bool processOnlyEndReached = false;
			// insideEnumBody is passed to ConvertBracketAttributes and FindStatementSplit, and it
			// blocks the preprocessor look-ahead stop used when a statement is interrupted.
			bool insideEnumBody = false;
			int linesAlreadyCleaned = 0;

			var expandedMacros = new HashSet<string>();
			// braceDepth is changed only through ProcessBraceLine. It is passed, together with the
			// CurrentBraceDepth of both stacks, to typedef registration and substitution.
			int braceDepth = 0;

			// A namespace is pushed when a namespace header opens a block, and a type when a class
			// or struct header does. GetQualifiedScopeName builds the typedef scope from both
			// stacks, and both go to ProcessBraceLine along with braceDepth.
			var namespaceStack = new EnclosureStack<NamespaceEnclosure>();
			var typeStack = new EnclosureStack<TypeEnclosure>();

			// The two marker comments carry the path. Because they start with
			// CommentWriter.LineComment, the loop treats them as comment lines and writes them
			// out.
			if (Options.CppInputSettings.ShowOriginalFileName && originalFilePath.Length > 0)
			{
				lines.Insert(0, CommentWriter.LineComment + "Dorbevo Original File Option Start:" + originalFilePath);
				lines.Add(CommentWriter.LineComment + "Dorbevo Original File Option End:" + originalFilePath);
			}

			// The tracing flag is read once for the whole pass.
			bool tracing = TimingStatistics.TracingEnabled;

			// i starts at -1 and is incremented as the first step inside the try, so every
			// continue, and every exception caught below, still moves on to the next entry. The
			// bound is re-read on each pass, so entries inserted into lines after i (split-off
			// using statements and extra typedef names) are converted in later passes.
			for (int i = -1; i < lines.Count - 1;)
			{
				// Cancellation is checked before every entry. The output built so far is discarded
				// and an empty string is returned.
				if (AppCore.IsCancelled)
				{
					return "";
				}

				// Notes logged while this entry is converted are queued and are written by
				// MessageLogger.WritePendingNotes ahead of the line's own text.
				MessageLogger.BeginLine();

				// trailingComment is declared inside the loop, so every entry starts without a
				// leftover comment.
				string trailingComment = "";

				try
				{
					i++;

					// insertIndex moves forward only when extra typedef names are inserted. It
					// keeps them in source order right after this entry.
					int insertIndex = i;

					// Trailing zero-width spaces (U+200B) are removed before any matching. The
					// "ignore" marker is written into lines by JoinContinuationLines (the lines it joins to the one
					// before) and by the concept handling below.
					string currentLineMod = lines[i].TrimEnd('\u200B');

					// Entries marked "ignore" produce no output and change no state.
					if (currentLineMod == "ignore")
					{
						continue;
					}

					// "x = 1;;" becomes "x = 1;". The cut is made only when the last character
					// lies outside a string or character literal, so a literal ending in ";;" is
					// left as it is.
					if (StringSplicer.OrdinalEndsWith(currentLineMod, ";;") && !ConversionHelperMethods.IsInsideLiteral(currentLineMod, currentLineMod.Length - 1))
					{
						currentLineMod = currentLineMod.Substring(0, currentLineMod.Length - 1);
					}

					if (tracing)
					{
						TimingStatistics.Display(currentLineMod, "CleanupPassOne", originalFilePath, false);
					}

					// CleanSourceLine runs on every entry, including the lines already taken over
					// by SplitLineAt.
					FirstPassHelpers.CleanSourceLine(ref currentLineMod);

					bool lineAlreadyCleaned;
					// linesAlreadyCleaned counts how many following lines belong to a construct
					// SplitLineAt has already taken over. Each such line decrements it and skips the
					// per-line cleanup below; a value of 2 covers exactly the next two lines.
					if (linesAlreadyCleaned > 0)
					{
						linesAlreadyCleaned--;
						lineAlreadyCleaned = true;
					}
					else
					{
						lineAlreadyCleaned = false;
					}

					// For a whole-line comment, only the tabs in its leading whitespace become
					// IndentUnit, and tabs inside the comment text stay. For code, tabs outside
					// literals are replaced, but not while a block comment is pending.
					if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.LineComment, true, true))
					{
						int tabIndex = StringSplicer.OrdinalIndexOf(currentLineMod, "\t");
						if (tabIndex > -1)
						{
							//tabs in the leading whitespace of a comment/conversion warning are replaced
							var trimmedText = currentLineMod.AsSpan().TrimStart();
							int indentLength = currentLineMod.Length - trimmedText.Length;
							currentLineMod = currentLineMod.Substring(0, indentLength).Replace("\t", FirstPassHelpers.IndentUnit) + currentLineMod.Substring(indentLength);
						}
					}
					else if (!multiLineCommentInProgress)
					{
						currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "\t", FirstPassHelpers.IndentUnit, true, true);
					}

					// processOnlyEndReached is reset on every entry, so the end marker affects
					// only the line that carries it.
					processOnlyEndReached = false;

					// This is an else-if chain, so a line makes at most one transition. The
					// end marker only marks the line; processOnly is cleared after the
					// line has been converted, near the end of the pass.
					if (!processOnly && StringSplicer.OrdinalEndsWith(currentLineMod, ProcessOnlyStartMarker))
					{
						processOnly = true;
					}
					else if (processOnlySuspended && StringSplicer.OrdinalEndsWith(currentLineMod, ProcessOnlySuspendEndMarker))
					{
						processOnlySuspended = false;
						processOnly = true;
					}
					else if (processOnly && StringSplicer.OrdinalEndsWith(currentLineMod, ProcessOnlyEndMarker))
					{
						processOnlyEndReached = true;
					}
					else if (processOnly && currentLineMod.EndsWith(ProcessOnlySuspendStartMarker))
					{
						processOnly = false;
						processOnlySuspended = true;
					}
					else if (StringSplicer.OrdinalEndsWith(currentLineMod, HeaderFileEndMarker))
					{
						// Matching lines produce no output, but only when none of the process-only
						// marker checks above matched first.
						continue;
					}

					// Once lineCompleted is true, the remaining conversion steps are skipped, but
					// the line is still written at the bottom of the pass.
					bool lineCompleted = false;

					if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.LineComment, true, true))
					{
						// For Java output, a comment line that starts with the output comment
						// followed by '#' gets an extra '/' in front of its trimmed text, and its
						// indentation is kept.
						if (TargetLanguage.IsJava && ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.OutputLineComment + "#", true, true))
						{
							currentLineMod = ConversionHelperMethods.LeadingWhitespaceOf(currentLineMod) + "/" + currentLineMod.TrimStart();
						}

						// While a join is pending, a whole-line comment is dropped, so it cannot
						// come between the pending statement and its continuation.
						if (joinPending)
						{
							continue;
						}
					}
					else
					{
						// trailingComment receives the comment split off here. It is written after
						// the line at the end of the pass unless a branch consumes or clears it
						// first.
						CommentWriter.StripComment(ref currentLineMod, out trailingComment);

						// LineState.OriginalLine is what the catch block writes when a line fails,
						// and what several branches below restore the line to.
						LineState.OriginalLine = currentLineMod;
						LineState.WorkingLine = currentLineMod;

						// The C++ digit separator (apostrophe) is passed together with '_' as its
						// replacement.
						CodeParsing.ReplaceDigitSeparators(ref currentLineMod, '\'', '_');

						if (!lineAlreadyCleaned)
						{
							RawStrings(ref currentLineMod, lines, i);
							// Java-only keywords used as names are marked '@' once per line (a line
							// read again after a macro substitution is already marked), not in a block
							// comment; the final pass gives them the keyword renaming tag. 'final' as
							// C++ class or member specifier and std::byte are no names and stay for the
							// analysis.
							if (!multiLineCommentInProgress && currentLineMod.IndexOf('@') == -1)
							{
								int blockComment = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "/*", 0);
								string code = blockComment > -1 ? currentLineMod.Substring(0, blockComment) : currentLineMod;
								string openComment = currentLineMod.Substring(code.Length);
								EscapeKeywordIdentifiers(ref code);
								// The regex takes the '@' off "final" again in two places: after
								// "class|struct|union Name ", or after ')' with any const,
								// volatile, noexcept, override or & qualifiers. In both cases
								// "final" must be followed by the end of the line, ':', '{', ';',
								// override or "= 0/default/delete". For example, "class Foo @final
								// {" becomes "class Foo final {".
								currentLineMod = System.Text.RegularExpressions.Regex.Replace(code, @"(\b(?:class|struct|union)\s+\w+\s+|\)(?:\s*(?:const|volatile|noexcept|override|&&?))*\s*)@final\b(?=\s*(?:$|[:{;]|override|=\s*(?:0|default|delete)\b))", "$1final").Replace("std::@byte", "std::byte") + openComment;
							}
							// With the default choice for unsigned integer types, only a warning.
							if (!Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking && !Options.JavaOutputSettings.UnsignedAsLargerSignedType)
							{
								Type_Conversion_Helpers.CheckCPlusUnsignedTypesForBitwiseNotOrShiftRight(currentLineMod);
							}

							if (joinPending)
							{
								// Blank continuation lines are skipped and leave the join pending.
								if (string.IsNullOrWhiteSpace(currentLineMod))
								{
									continue;
								}
								if (multiLineCommentInProgress)
								{
									currentLineMod = pendingStatement + currentLineMod;
									if (StringSplicer.OrdinalEndsWith(currentLineMod, "*/"))
									{
										int blockCommentStart = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "/*", 0, true);
										if (blockCommentStart > -1)
										{
											currentLineMod = currentLineMod.Remove(currentLineMod.Length - 2, 2);
											currentLineMod = StringSplicer.SpliceRange(currentLineMod, blockCommentStart, 2, "//");
										}
									}
									CommentWriter.StripComment(ref currentLineMod, out trailingComment);
								}
								else
								{
									// An "#include" met while a join is pending is dropped, and
									// the join stays pending.
									if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#include", true, true))
									{
										continue;
									}

									// A code continuation is joined after one space with its
									// leading whitespace removed, for example "int x =" and "
									// 5;" give "int x = 5;".
									currentLineMod = pendingStatement + " " + currentLineMod.TrimStart();
								}
								joinPending = false;
								pendingStatement = "";
								multiLineCommentInProgress = false;
								// OriginalLine now holds the joined statement, so later restores
								// and the output on failure use the whole statement.
								LineState.OriginalLine = currentLineMod;
							}

							// C++ custom compiler attribute example: __attribute__((__nothrow__)) __attribute__((__leaf__))
							for (int attributePos = -1; (attributePos = ConversionHelperMethods.IndexOfWordOutsideLiterals(currentLineMod, "__attribute__", attributePos + 1, true)) > -1;)
							{
								if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, attributePos + ("__attribute__").Length, "((", true, true))
								{
									int openParen = currentLineMod.IndexOf('(', attributePos);
									int closeParen = Brackets.FindClosing(currentLineMod, openParen);
									if (closeParen > -1)
									{
										currentLineMod = currentLineMod.Remove(attributePos, 1 + closeParen - attributePos);
										// The loop stops once the removal point lies at or past
										// the last character, so no search begins past the end of
										// the line.
										if (attributePos + 1 > currentLineMod.Length - 1)
										{
											break;
										}
									}
								}
							}

							// A line that is only "{;" is reduced to "{" with its indentation
							// kept.
							if (currentLineMod.Trim() == "{;")
							{
								currentLineMod = ConversionHelperMethods.LeadingWhitespaceOf(currentLineMod) + "{";
							}

							currentLineMod = currentLineMod.Replace("} ;", "};");
							ConversionHelperMethods.TrimLeadingWhitespace(ref currentLineMod); //trim start

							CodeParsing.RemoveEmptyStatements(ref currentLineMod);

							if (addProgramOptionFlags && CodeParsing.CommentOutPragma(ref currentLineMod))
							{
								lineCompleted = true;
							}
						}

						if (!lineCompleted && !string.IsNullOrWhiteSpace(currentLineMod))
						{
							// A line made only of whitespace and NUL characters is emptied, for
							// example "  \0 " trims to "\0" and then to "".
							if (currentLineMod.Trim().Trim('\0').Length == 0)
							{
								currentLineMod = "";
							}
							else
							{
								bool isPreprocessorDirective = false;

								if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, '#', true))
								{
									//trim at the beginning of the line for easier analysis
									ConversionHelperMethods.TrimLeadingWhitespace(ref currentLineMod);
									// "#include" lines produce no output and leave the state
									// unchanged.
									if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#include", true, true))
									{
										continue;
									}
									else //preprocessor directive
									{
										bool guardMatched = false;
										// When IfndefDefineGuard reports the line as an include
										// guard, the line is dropped.
										if (IfndefDefineGuard(currentLineMod, lines, i, ref guardMatched))
										{
											continue;
										}

										// After conversion, the directive is either dropped
										// ("ignore"), commented out (no further steps), or kept as
										// a live directive.
										ContainerConversion.ConvertPreprocessorDirective(ref currentLineMod);

										if (currentLineMod == "ignore")
										{
											continue;
										}

										if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.OutputLineComment, true, true))
										{
											lineCompleted = true;
										}
										else
										{
											isPreprocessorDirective = true;
										}
									}
								}

								if (!lineCompleted)
								{
									if (!ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define ", true, true))
									{
										// "#undefine " is exempt from expansion only for Java and
										// Python output; "#define", "#undef", "#if" and "#elif"
										// lines are exempt for every target.
										bool isUndefine = (TargetLanguage.IsJava || TargetLanguage.IsPython) && ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#undefine ", true, true);
										if (!isUndefine && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#undef ", true, true) && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#if", true, true) && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#elif ", true, true))
										{
											string lineBeforeExpansion = currentLineMod;

											bool macroExpanded = false;

											if (macros != null)
											{
												bool simpleMacroExpanded;
												bool parameterMacroExpanded;
												// The two expanders alternate until one round
												// changes nothing, so the result of one kind of
												// macro can expand the other. Cancellation is
												// checked in every round.
												do
												{
													if (AppCore.IsCancelled)
													{
														return "";
													}

													macros.ExpandSimpleMacros(ref currentLineMod, expandedMacros, out simpleMacroExpanded);
													if (simpleMacroExpanded)
													{
														macroExpanded = true;
													}
													macros.ExpandParameterMacros(ref currentLineMod, expandedMacros, out parameterMacroExpanded);
													if (parameterMacroExpanded)
													{
														macroExpanded = true;
													}
												} while (simpleMacroExpanded || parameterMacroExpanded);
											}

											// QualifyConstantUses runs on every line that reaches
											// this point, whether or not anything was expanded.
											DefineConstants.QualifyConstantUses(ref currentLineMod);

											if (macroExpanded && currentLineMod != lineBeforeExpansion)
											{
												// A typedef produced by expansion has every "##"
												// removed, so "typedef int A##B;" becomes "typedef
												// int AB;".
												if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef ", true, true))
												{
													currentLineMod = ConversionHelperMethods.ReplaceEverywhere(currentLineMod, "##", "", true, true);
												}

												// The trailing comment was split off into
												// trailingComment earlier in this pass. It is put
												// back on the stored entry so it is split off again
												// on the re-read and is not lost.
												if (trailingComment.Length > 0)
												{
													lines[i] = currentLineMod + " " + CommentWriter.LineComment + trailingComment;
												}
												else
												{
													lines[i] = currentLineMod;
												}
												// lines[i] now holds the substituted text, and
												// stepping i back makes the next pass read that same
												// entry again. Substitution therefore repeats until
												// a pass reports no replacement or leaves the text
												// unchanged.
												i--;
												continue;
											}
											// expandedMacros is emptied only once a line
											// settles. It accumulates across the repeated passes
											// over the same entry and starts empty for the next
											// line.
											expandedMacros.Clear();
										}
									}

									if (!isPreprocessorDirective)
									{
										// Bracket attributes are converted first, and then access
										// specifiers are compacted, for example "public :" becomes
										// "public:".
										ConvertBracketAttributes(ref currentLineMod, insideEnumBody);

										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.PublicKeyword + " :", KeywordReplacements.PublicKeyword + ":", false, true);
										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.PrivateKeyword + " :", KeywordReplacements.PrivateKeyword + ":", false, true);
										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.ProtectedKeyword + " :", KeywordReplacements.ProtectedKeyword + ":", false, true);

										string nextLine = "";
										// nextLine is the trimmed text of the entry chosen by
										// CodeParsing.NextCodeLineSkippingDirectives, with its comment part removed. It stays
										// empty when that search returns -1.
										int nextLineIndex = CodeParsing.NextCodeLineSkippingDirectives(lines, i + 1, true);
										if (nextLineIndex > -1)
										{
											nextLine = lines[nextLineIndex].Trim();
											CommentWriter.StripComment(ref nextLine, out _);
										}

										// Only a line starting with "template" whose next
										// non-blank character after the word is '<' is checked for
										// a following concept.
										if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "template", true, true) && ConversionHelperMethods.NextNonWhitespaceCharacter(currentLineMod.TrimStart(), ("template").Length) == '<')
										{
											if (nextLineIndex > -1 && StringSplicer.OrdinalStartsWith(nextLine, "concept "))
											{
												MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.ConceptsNotConverted);

												currentLineMod = CommentWriter.CommentOut(currentLineMod);
												string combinedLines = CommentWriter.LineComment;

												// The concept text is merged into the nextLineIndex
												// entry, and every later line it spans is set to
												// "ignore", which the top of the loop skips. Only
												// the first line keeps its leading whitespace; later
												// lines are appended trimmed, with no separator. If
												// no line ends the concept, all remaining lines
												// become "ignore" and the nextLineIndex entry is left
												// as it was.
												for (int conceptLine = nextLineIndex; conceptLine < lines.Count; conceptLine++)
												{
													string lineText = lines[conceptLine].TrimEnd();

													if (conceptLine > nextLineIndex)
													{
														combinedLines += lineText.TrimStart();
													}
													else
													{
														combinedLines += lineText;
													}

													if (conceptLine > nextLineIndex)
													{
														lines[conceptLine] = "ignore";
													}

													if (lineText.EndsWith(';') && !Brackets.IsWithin(combinedLines, combinedLines.Length - 1, BracketType.Curly))
													{
														lines[nextLineIndex] = combinedLines;
														break;
													}
												}

												lineCompleted = true;
											}
											else
											{
												FinishConceptFix(ref currentLineMod, lines, i, ref nextLine, ref nextLineIndex, ref trailingComment);
											}
										}

										if (!lineCompleted)
										{
											// FindStatementSplit decides two things: whether the
											// line ends mid-statement (statementIncomplete), and
											// whether part of it should become a separate line
											// (splitPosition, -1 for none).
											FindStatementSplit(ref currentLineMod, nextLine, lines, i, ref nextLineIndex, indentStack, insideEnumBody, out bool statementIncomplete, out int splitPosition, out _);

											// On the last line there is nothing to join with. The
											// line gets an invalid-syntax warning, and
											// statementIncomplete is cleared so the join path does not
											// start.
											if (statementIncomplete && i == lines.Count - 1)
											{
												MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.InvalidSyntax);
												currentLineMod = CommentWriter.CommentOut(currentLineMod);
												statementIncomplete = false;
											}

											// Splitting comes before joining. A join is considered
											// only when another entry follows and the next code
											// line is not empty.
											if (splitPosition > -1)
											{
												LineSplitter.SplitLineAt(ref currentLineMod, splitPosition, lines, i, ref linesAlreadyCleaned, ref trailingComment, indentStack);
											}
											else if (lines.Count > i + 1 && nextLine.Length > 0)
											{
												if (statementIncomplete)
												{
													// The preprocessor look-ahead runs only when
													// nextLineIndex lies past the very next entry.
													if (nextLineIndex > i + 1)
													{
														// The next non-blank entry is compacted, so a
														// directive written as "# if" is matched too.
														// Outside a process-only region, a statement cut by
														// a conditional or "#define" stops the whole
														// conversion: StoppedConversionText is returned
														// instead of the text built so far.
														int nextNonWhiteSpaceLine = CodeParsing.NextNonBlankLine(lines, i + 1);
														string nextLineCompact = StringSplicer.RemoveAllWhitespace(lines[nextNonWhiteSpaceLine]);
														if (nextLineCompact.StartsWith('#') && !insideEnumBody)
														{
															if (StringSplicer.OrdinalStartsWith(nextLineCompact, "#if") || StringSplicer.OrdinalStartsWith(nextLineCompact, "#elif") || StringSplicer.OrdinalStartsWith(nextLineCompact, "#else") || StringSplicer.OrdinalStartsWith(nextLineCompact, "#endif") || StringSplicer.OrdinalStartsWith(nextLineCompact, "#define"))
															{
																// Inside a process-only region the join is given up
																// instead. The pending join state is cleared and the
																// line goes to SkipPreprocessorInterruptedStatement rather than to the output here.
																if (processOnly)
																{
																	processOnly = false;
																	SkipPreprocessorInterruptedStatement(currentLineMod, lines, i);
																	joinPending = false;
																	pendingStatement = "";
																	multiLineCommentInProgress = false;
																	continue;
																}

																AppCore.RecordPreprocessorInterruption(currentLineMod, originalFilePath);
																return FirstPassHelpers.StoppedConversionText(currentLineMod, originalFilePath);
															}
														}
													}

													// Adjacent string literals split over lines are
													// joined with " + ", so "s = \"ab\"" followed by
													// "\"cd\";" gives "s = \"ab\" + \"cd\";".
													if (StringSplicer.OrdinalEndsWith(currentLineMod, "\"") && StringSplicer.OrdinalStartsWith(nextLine, "\""))
													{
														currentLineMod += " + ";
													}

													// A line that ends mid-statement is not written yet.
													// It is kept in pendingStatement and prefixed to
													// the next line read, and its own trailing comment
													// is dropped.
													joinPending = true;
													pendingStatement = currentLineMod;
													multiLineCommentInProgress = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "/*", 0) > -1;

													if (trailingComment.Length > 0)
													{
														trailingComment = "";
													}

													// Notes for the held line are written now, because
													// continue skips the normal write at the end of the
													// pass.
													MessageLogger.WritePendingNotes(outputStrBldr);

													continue;
												}
												else
												{
													// A complete statement ends any join state.
													joinPending = false;
													pendingStatement = "";
													multiLineCommentInProgress = false;
												}
											}

											if (currentLineMod.TrimStart() == "using namespace std;")
											{
												// This class-level flag is only set here, never
												// reset within this method.
												usingNamespaceStdSeen = true;
											}

											CodeParsing.CompactScopeOperators(ref currentLineMod);

											if (insideEnumBody)
											{
												// The enum body ends at a line that trims to exactly
												// "}" or "};". An enum header sets the flag only
												// when BlockOperations.OpensBlock reports that it
												// opens a block.
												if (currentLineMod.Trim() == "};" || currentLineMod.Trim() == "}")
												{
													insideEnumBody = false;
												}
											}
											else if (CPlusCodeAnalysis.IsEnumHeader(currentLineMod) && BlockOperations.OpensBlock(currentLineMod, lines, i))
											{
												insideEnumBody = true;
											}

											// A lone "{" or any line starting with '}' goes to
											// ProcessBraceLine, which receives braceDepth and both
											// stacks. The line is then finished.
											if (currentLineMod.Trim() == "{" || currentLineMod.TrimStart().StartsWith('}'))
											{
												ProcessBraceLine(ref currentLineMod, symbolTable, ref braceDepth, namespaceStack, typeStack, lines, i);
												lineCompleted = true;
											}
										}
									}

									if (!lineCompleted)
									{
										// OriginalLine is reset to the text as it stands before
										// brace initializers are converted. The restores in the
										// "#define" handling below go back to this text.
										LineState.OriginalLine = currentLineMod;

										if (!ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define", true, true))
										{
											ConvertBraceInitializers(ref currentLineMod);
										}

										if (isPreprocessorDirective)
										{
											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#if", true, true))
											{
												// conditionalDepth is the nesting depth
												// of unconverted conditionals. On #endif the
												// handlers get the depth of the block being closed
												// before it drops. For example, an outermost #if
												// raises it from 0 to 1, and its #endif reports 1
												// and then returns it to 0.
												conditionalDepth++;
											}
											else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#elif", true, true) || currentLineMod.Trim() == "#else")
											{
												// "#elif" and "#else" close the current branch at
												// the same depth without changing conditionalDepth.
												symbolTable.DeactivateConditionalBranch(conditionalDepth);
												if (macros != null)
												{
													macros.HaltSimpleMacros(conditionalDepth);
													macros.HaltParameterMacros(conditionalDepth);
												}
											}
											else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#endif", true, true))
											{
												symbolTable.DeactivateConditionalBranch(conditionalDepth);
												if (macros != null)
												{
													macros.HaltSimpleMacros(conditionalDepth);
													macros.HaltParameterMacros(conditionalDepth);
												}

												conditionalDepth--;
											}

											// Every "#define" finishes here. It becomes a
											// function-like macro, a simple macro, or a typed
											// constant.
											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define ", true, true))
											{
												lineCompleted = true;

												if (Options.CppInputSettings.ConvertTrueFalseMacros)
												{
													// With this option set, lines that reduce through
													// StringSplicer.RemoveAllWhitespace to "#defineTRUE1" or "#defineFALSE0"
													// produce no output.
													string compactLine = StringSplicer.RemoveAllWhitespace(currentLineMod);
													if (compactLine == "#defineTRUE1" || compactLine == "#defineFALSE0")
													{
														continue;
													}
												}

												int defineIndex = StringSplicer.OrdinalIndexOf(currentLineMod, "#define ");
												// defineText is the trimmed text after "#define ".
												// For "#define MAX 10" it is "MAX 10", and with
												// symbol "MAX" the value below is "10".
												string defineText = currentLineMod.Substring(defineIndex + "#define ".Length).Trim();

												// symbol is the qualified identifier at the start of
												// defineText.
												string symbol = Identifiers.GetQualifiedIdentifierAtStart(defineText, 0);

												// When RegisterFunctionLikeMacro accepts the
												// definition, the line is put back to its text from
												// before brace-initializer handling and written out.
												if (RegisterFunctionLikeMacro(defineText, symbol, macros, processOnly, conditionalDepth, false))
												{
													if (currentLineMod != LineState.OriginalLine)
													{
														currentLineMod = LineState.OriginalLine;
													}
												}
												else if (defineText == symbol)
												{
													if (macros != null)
													{
														macros.AddSimpleMacro(symbol, "", processOnly, conditionalDepth, false, false);
													}
												}
												else
												{
													const string publicStr = "public";
													string defValue = defineText.Substring(symbol.Length).Trim();

													string constStr = "";
													if (defValue.Length > 0)
													{
														bool constantCreated = false;

														// Typedef names in the value are substituted with
														// the current scope before the value is classified.
														symbolTable.SubstituteTypedefs(ref defValue, false, GetQualifiedScopeName(namespaceStack, typeStack), braceDepth, namespaceStack.CurrentBraceDepth, typeStack.CurrentBraceDepth);

														// The classification order matters: string forms
														// first, then character literals, then the
														// NumericLiteralHelper.HasExplicitLiteralType test, and only then the numeric
														// checks.
														if (ConversionHelperMethods.IsSingleStringLiteral(defValue) || UnwrapStringConstructorLiteral(ref defValue))
														{
															constantCreated = true;
															if (TargetLanguage.IsCSharp)
															{
																constStr = publicStr + " const string " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsJava)
															{
																// Java
																constStr = publicStr + " static final String " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsPython)
															{
																constStr = symbol + " = " + defValue;
															}
														}
														else if (ConversionHelperMethods.IsCharacterLiteral(defValue))
														{
															constantCreated = true;
															if (TargetLanguage.IsCSharp)
															{
																constStr = publicStr + " const char " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsJava)
															{
																constStr = publicStr + " static final char " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsPython)
															{
																constStr = symbol + " = " + defValue;
															}
														}
														else if (NumericLiteralHelper.HasExplicitLiteralType(defValue))
														{
															constantCreated = true;
															var literalType = NumericLiteralHelper.GetLiteralType(defValue, out _);

															var javaType = JavaTypeNames.JavaTypeName(literalType);

															if (TargetLanguage.IsCSharp)
															{
																constStr = publicStr + " const " + javaType + " " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsJava)
															{
																constStr = publicStr + " static final " + javaType + " " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsPython)
															{
																constStr = symbol + " = " + defValue;
															}
														}
														else
														{
															// The suffix and cast checks run only when
															// hasNonNumericCharacter is true.
															bool hasNonNumericCharacter = ConversionHelperMethods.HasCharacterNotIn(defValue, "+-*/%() .0123456789");
															bool isFloatingPoint = false;
															bool isFloat = false;
															bool isUnsignedLongLong = false;
															bool isLong = false;
															bool isUnsigned = false;
															bool isLongLong = false;
															if (hasNonNumericCharacter)
															{
																isFloatingPoint = NumericLiteralHelper.IsFloatingPointLiteral(defValue);
																if (!isFloatingPoint)
																{
																	// Suffixes are tried longest first (ULL, UL or LU,
																	// U, LL, L), so "10ULL" is not read as an L suffix.
																	// The part before the suffix may contain only '-',
																	// '.' and digits. The F suffix stays in defValue;
																	// all the others are cut off, so a value "10UL" that
																	// reaches here becomes "10".
																	if (StringSplicer.EndsWithIgnoreCase(defValue, "F") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isFloat = true;
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "ULL") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 3), "-.0123456789"))
																	{
																		isUnsignedLongLong = true;
																		defValue = defValue.Substring(0, defValue.Length - 3);
																	}
																	else if ((StringSplicer.EndsWithIgnoreCase(defValue, "UL") || StringSplicer.EndsWithIgnoreCase(defValue, "LU")) && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 2), "-.0123456789"))
																	{
																		isUnsigned = true;
																		defValue = defValue.Substring(0, defValue.Length - 2);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "U") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isUnsigned = true;
																		defValue = defValue.Substring(0, defValue.Length - 1);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "LL") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 2), "-.0123456789"))
																	{
																		isLongLong = true;
																		defValue = defValue.Substring(0, defValue.Length - 2);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "L") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isLong = true;
																		defValue = defValue.Substring(0, defValue.Length - 1);
																	}
																	else if (defValue.StartsWith('('))
																	{
																		// A cast counts only when everything after it is '-'
																		// and digits with no space: "(unsigned)5" gives "5"
																		// as unsigned, while "(unsigned) 5" matches nothing
																		// and becomes a simple macro.
																		if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned long long)") && defValue != "(unsigned long long)")
																		{
																			string operand = defValue.Substring(("(unsigned long long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(operand, "-0123456789"))
																			{
																				isUnsignedLongLong = true;
																				defValue = operand;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned long)") && defValue != "(unsigned long)")
																		{
																			string operand = defValue.Substring(("(unsigned long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(operand, "-0123456789"))
																			{
																				isUnsigned = true;
																				defValue = operand;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned)") && defValue != "(unsigned)")
																		{
																			string operand = defValue.Substring(("(unsigned)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(operand, "-0123456789"))
																			{
																				isUnsigned = true;
																				defValue = operand;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(long long)") && defValue != "(long long)")
																		{
																			string operand = defValue.Substring(("(long long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(operand, "-0123456789"))
																			{
																				isLongLong = true;
																				defValue = operand;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(long)") && defValue != "(long)")
																		{
																			string operand = defValue.Substring(("(long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(operand, "-0123456789"))
																			{
																				isLong = true;
																				defValue = operand;
																			}
																		}
																	}
																}
															}

															// A non-numeric value with no recognized suffix or
															// cast is kept as a simple macro with that value.
															// The "#define" line itself is written out, put back
															// to its saved text.
															if (!isFloatingPoint && !isFloat && !isUnsignedLongLong && !isLong && !isUnsigned && !isLongLong && hasNonNumericCharacter)
															{
																if (macros != null)
																{
																	macros.AddSimpleMacro(symbol, defValue, processOnly, conditionalDepth, true, false);
																}

																if (currentLineMod != LineState.OriginalLine)
																{
																	currentLineMod = LineState.OriginalLine;
																}
															}
															else if (isFloat)
															{
																constantCreated = true;
																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const float " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final float " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
															else if (isFloatingPoint || defValue.IndexOf('.') > -1)
															{
																constantCreated = true;
																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const double " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final double " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
															else if (isUnsignedLongLong)
															{
																constantCreated = true;
																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const ulong " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final long " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
															else if (isUnsigned)
															{
																constantCreated = true;
																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const uint " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final int " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
															else if (isLongLong)
															{
																constantCreated = true;
																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const long " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final long " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
															else
															{
																constantCreated = true;
																// Outer parentheses are removed from a plain numeric
																// value, so "(4 * 8)" is stored as "4 * 8".
																defValue = CodeParsing.RemoveOuterParentheses(defValue.Trim());

																if (TargetLanguage.IsCSharp)
																{
																	constStr = publicStr + " const int " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsJava)
																{
																	constStr = publicStr + " static final int " + symbol + " = " + defValue + ";";
																}
																else if (TargetLanguage.IsPython)
																{
																	constStr = symbol + " = " + defValue;
																}
															}
														}

														if (constantCreated)
														{
															// The line's trailing comment moves onto the
															// constant and is cleared, so it is not written
															// again after this line.
															if (trailingComment.Length > 0)
															{
																constStr = constStr + " " + CommentWriter.OutputLineComment + trailingComment;
																trailingComment = "";
															}

															// When TryLowerCasePackagePart returns a lower-case
															// form of the symbol, that form replaces the symbol
															// in the constant text.
															if (GlobalEnumMethodRenames.TryLowerCasePackagePart(symbol, false, out string lowerCaseSymbol))
															{
																constStr = ConversionHelperMethods.ReplaceInCode(constStr, symbol, lowerCaseSymbol, true, true);
															}

															// For C# the line becomes a bare "#define symbol"
															// with its indentation kept. For the other targets
															// the constant goes to DefineConstants.AddConstant and this line
															// produces no output.
															if (TargetLanguage.IsCSharp)
															{
																// C#
																currentLineMod = ConversionHelperMethods.LeadingWhitespaceOf(currentLineMod) + "#define " + symbol;
															}
															else
															{
																DefineConstants.AddConstant(symbol, constStr);
																continue;
															}
														}
													}
												}
											}
										}

										if (!lineCompleted)
										{
											currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, "decltype (", "decltype(", true, true);

											// A C++17 init-statement holding using or typedef is
											// moved out of the condition. "if (typedef int T; x >
											// 0)" keeps "typedef int T;" on this line and inserts
											// "if (x > 0)" as the next entry, which is converted
											// on the following pass. The loop stops at the first
											// keyword the line starts with, whether or not
											// anything is extracted.
											var initStatementKeywords = new List<string> { "if", "switch", "for" };

											foreach (var keyword in initStatementKeywords)
											{
												if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, keyword, true, true))
												{
													int parenPos = StringSplicer.OrdinalIndexOf(currentLineMod, keyword) + keyword.Length;
													if (ConversionHelperMethods.NextNonWhitespaceCharacter(currentLineMod, parenPos) != '(')
													{
														break;
													}

													int openParenPos = currentLineMod.IndexOf('(', parenPos);

													int usingPos;
													if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, openParenPos + 1, "using ", true, true))
													{
														usingPos = StringSplicer.OrdinalIndexOf(currentLineMod, "using ");
													}
													else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, openParenPos + 1, "typedef ", true, true))
													{
														usingPos = StringSplicer.OrdinalIndexOf(currentLineMod, "typedef ");
													}
													else
													{
														usingPos = -1;
													}

													if (usingPos <= -1)
													{
														break;
													}

													// The first ';' in the line ends the extracted
													// statement. A ';' at index 0, or none at all,
													// leaves the line unchanged.
													int closePos = currentLineMod.IndexOf(';');
													if (closePos <= 0)
													{
														break;
													}

													string remainingStatement = currentLineMod.Substring(0, usingPos).TrimEnd() + currentLineMod.Substring(closePos + 1).TrimStart();
													lines.Insert(i + 1, remainingStatement);

													currentLineMod = currentLineMod.Substring(usingPos, 1 + closePos - usingPos);

													// OriginalLine now holds only the extracted
													// statement, so a failure writes that part and not
													// the whole original line.
													LineState.OriginalLine = currentLineMod;

													break;
												}
											}

											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "using ", true, true))
											{
												// "using Int = int;" gives name "Int" and dataType
												// "int" and is rewritten as "typedef int Int;".
												// Lines containing '(' or following a "template"
												// line keep the using form. The i == 0 test keeps
												// lines[i - 1] in range.
												string usingText = currentLineMod.Trim().Substring(("using").Length).Trim().TrimEnd(';').TrimEnd();
												int typeEqualPos = usingText.IndexOf('=');
												if (typeEqualPos > -1 && usingText.IndexOf('(') == -1)
												{
													if (i == 0 || !ConversionHelperMethods.StartsWithAtIndex(lines[i - 1], 0, "template", true, true))
													{
														string name = usingText.Substring(0, typeEqualPos).Trim();
														string dataType = usingText.Substring(typeEqualPos + 1).TrimStart();
														currentLineMod = "typedef " + dataType + " " + name + ";";
													}
												}
											}

											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef ", true, true))
											{
												// With this option set, a line equal to "typedef int
												// BOOL;" after StringSplicer.RemoveAllWhitespace on both sides produces
												// no output.
												if (Options.CppInputSettings.ConvertBoolTypedef && StringSplicer.RemoveAllWhitespace(currentLineMod) == StringSplicer.RemoveAllWhitespace("typedef int BOOL;"))
												{
													continue;
												}

												// " [" becomes "[", so an array typedef such as
												// "typedef int Arr [4];" reads "typedef int
												// Arr[4];".
												currentLineMod = currentLineMod.Replace(" [", "[");

												// A typedef that
												// CPlusCodeAnalysis.HasConditionalType reports is
												// commented out with a warning and not registered.
												if (CPlusCodeAnalysis.HasConditionalType(currentLineMod))
												{
													MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.ConditionalTypeDef);
													currentLineMod = CommentWriter.OutputLineComment + currentLineMod;
												}
												else if (!TypedefConverter.IsFunctionTypedef(currentLineMod))
												{
													string typeKeyword;

													// A typedef that does not end in ';' and mentions
													// class, struct, union or enum (checked in that
													// order) opens a type body. A non-empty typeKeyword
													// skips registration and leaves the line to the
													// block-header handling below.
													if (!currentLineMod.EndsWith(';'))
													{
														if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.ClassKeyword, 0, true) > -1)
														{
															typeKeyword = KeywordReplacements.ClassKeyword;
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.StructKeyword, 0, true) > -1)
														{
															typeKeyword = KeywordReplacements.StructKeyword;
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "union", 0, true) > -1)
														{
															typeKeyword = "union";
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.EnumKeyword, 0, true) > -1)
														{
															typeKeyword = KeywordReplacements.EnumKeyword;
														}
														else
														{
															typeKeyword = "";
														}
													}
													else
													{
														typeKeyword = "";
													}

													if (typeKeyword.Length == 0)
													{
														bool isPrivateTypedef = false;

														// One of three KeywordReplacements keywords after "typedef" is
														// removed. Only the PrivateKeyword form sets isPrivateTypedef,
														// which leaves the namespace qualifier empty.
														if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.PublicKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.PublicKeyword, "typedef", false, true);
														}
														else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.PrivateKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.PrivateKeyword, "typedef", false, true);
															isPrivateTypedef = true;
														}
														else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.ProtectedKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.ProtectedKeyword, "typedef", false, true);
														}

														// The trailing ';' is removed before splitting at
														// top-level commas, so commas inside brackets do not
														// split the line.
														var typedefParts = ConversionHelperMethods.SplitAtTopLevel(currentLineMod.Trim().TrimEnd(';'), ',', false);

														if (typedefParts.Count > 1)
														{
															currentLineMod = typedefParts[0] + ";";
															LineState.OriginalLine = currentLineMod;

															string alias = TypedefConverter.GetTypedefAlias(typedefParts[0]);
															int aliasIndex = StringSplicer.OrdinalLastIndexOf(typedefParts[0], alias);
															string typedefPrefix = typedefParts[0].Substring(0, aliasIndex);
															// insertIndex starts at i and rises before each
															// insert, so the extra names land right after this
															// line in source order. If typedefPrefix is "typedef int ",
															// then "typedef int A, B, C;" keeps "typedef int A;"
															// here and adds "typedef int B;" and "typedef int
															// C;" as the next two entries.
															for (int k = 1; k < typedefParts.Count; k++)
															{
																string extraTypedef = typedefPrefix + typedefParts[k] + ";";
																insertIndex++;
																lines.Insert(insertIndex, extraTypedef);
															}
														}

														string scopeName = "";
														if (!isPrivateTypedef)
														{
															scopeName = GetQualifiedScopeName(namespaceStack, typeStack);
														}

														// Registration uses the current scope, which is left
														// empty for a private typedef. Outside a
														// process-only region the line then reverts to
														// OriginalLine and is written.
														symbolTable.RegisterTypedef(currentLineMod, scopeName, out bool typedefHandled, processOnly, conditionalDepth, braceDepth, namespaceStack.CurrentBraceDepth, typeStack.CurrentBraceDepth);

														// Inside a process-only region, a typedef that RegisterTypedef
														// handled produces no output line.
														if (processOnly && typedefHandled)
														{
															continue;
														}

														currentLineMod = LineState.OriginalLine;
														lineCompleted = true;
													}
												}
											}

											if (!lineCompleted)
											{
												// Block-opening headers set useHeaderFileLogic
												// outside a process-only region, except "int main(",
												// which sets it in both cases. Only namespaces and
												// classes or structs are pushed on the stacks.
												if (BlockOperations.OpensBlock(currentLineMod, lines, i))
												{
													if (CPlusCodeAnalysis.IsEnumHeader(currentLineMod))
													{
														if (!processOnly)
														{
															useHeaderFileLogic = true;
														}
													}
													else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "namespace ", true, true) || currentLineMod.Trim() == "namespace" || ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "export namespace ", true, true))
													{
														if (!processOnly)
														{
															useHeaderFileLogic = true;
														}

														string namespaceName = CPlusCodeAnalysis.GetNamespaceName(currentLineMod);
														namespaceStack.Push(new NamespaceEnclosure(namespaceName));
													}
													else
													{
														bool isClassHeader = CPlusCodeAnalysis.IsClassHeader(currentLineMod);
														bool isStructHeader = false;
														if (!isClassHeader)
														{
															isStructHeader = CPlusCodeAnalysis.IsStructHeader(currentLineMod);
														}

														if (isClassHeader || isStructHeader)
														{
															if (!processOnly)
															{
																useHeaderFileLogic = true;
															}

															string headerKeyword;
															if (isClassHeader)
															{
																headerKeyword = KeywordReplacements.ClassKeyword;
															}
															else
															{
																headerKeyword = KeywordReplacements.StructKeyword;
															}

															// sealed, final and "typedef " are removed only to
															// find the name. With "typedef struct Node {",
															// typeName is read just after "struct", and because
															// it is not empty, "typedef " is also removed from
															// the written line. For an anonymous "typedef struct
															// {", the name is empty and the line keeps
															// "typedef".
															string strippedLine = ConversionHelperMethods.ReplaceInCode(ConversionHelperMethods.ReplaceInCode(ConversionHelperMethods.ReplaceInCode(currentLineMod, " " + KeywordReplacements.SealedKeyword, "", false, true), " " + KeywordReplacements.FinalKeyword, "", false, true), "typedef ", "", false, true);

															int keywordIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(strippedLine, headerKeyword, 0, true);
															string typeName = Identifiers.GetIdentifierAtStart(strippedLine.Substring(keywordIndex + headerKeyword.Length), 0);
															bool startsWithTypedef = ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef", true, true);
															if (startsWithTypedef && typeName.Length > 0)
															{
																currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, "typedef ", "", false, true);
															}

															typeStack.Push(new TypeEnclosure(typeName, startsWithTypedef));
														}
														else if (ConversionHelperMethods.IndexOfWordOutsideLiterals(currentLineMod, "int main(", 0, true) > -1)
														{
															useHeaderFileLogic = true;
														}
													}
												}

												// Every line that reaches here gets typedef names
												// substituted under the current namespace and type
												// scope.
												string scopeName = GetQualifiedScopeName(namespaceStack, typeStack);
												symbolTable.SubstituteTypedefs(ref currentLineMod, false, scopeName, braceDepth, namespaceStack.CurrentBraceDepth, typeStack.CurrentBraceDepth);

												// This marker prefix is removed wherever it appears,
												// after the substitution above.
												currentLineMod = currentLineMod.Replace("DorbevoTempFlag_", "");

												// Outside a process-only region, a "\?" sequence in
												// the line logs a warning and is left unchanged.
												if (!processOnly && StringSplicer.OrdinalIndexOf(currentLineMod, "\\?") > -1)
												{
													MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEscapingQuestionMark);
												}
												// Any non-empty originalFilePath sets
												// useHeaderFileLogic on every line that reaches
												// here. Without a path, only a line starting with
												// "import " sets it.
												if (originalFilePath.Length > 0)
												{
													useHeaderFileLogic = true;
												}
												else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "import ", true, true))
												{
													useHeaderFileLogic = true;
												}

												currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "array <", "array<", true, true);

												// This collects the identifier before each '['. A
												// '[' at index 0 has none before it.
												int pos = -1;
												// For "int buf[10];", the identifier ending just
												// before '[' is "buf", and it is added to
												// KnownNames. The search goes through every '['
												// outside literals.
												while ((pos = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, '[', pos + 1)) > -1)
												{
													string identifier = pos > 0 ? Identifiers.GetIdentifierAtEnd(currentLineMod, pos - 1) : "";
													if (identifier.Length > 0)
													{
														KnownNames.Add(identifier);
													}
												}
											}
										}
									}
								}
							}
						}
					}

					// The end marker takes effect here, so the flag is cleared only after
					// the current line has been converted under it.
					if (processOnly)
					{
						if (processOnlyEndReached)
						{
							processOnly = false;
						}
					}

					// Pending notes are written before the line, so warnings come before the text
					// they refer to.
					MessageLogger.WritePendingNotes(outputStrBldr);

					// Lines are separated by "\r\n", with none before the first or after the last.
					// The split-off comment is reattached after the line, prefixed with
					// CommentWriter.OutputLineComment.
					if (outputStrBldr.Length == 0)
					{
						outputStrBldr.Append(currentLineMod);
					}
					else
					{
						outputStrBldr.Append("\r\n" + currentLineMod);
					}

					if (trailingComment.Length > 0)
					{
						outputStrBldr.Append(" " + CommentWriter.OutputLineComment + trailingComment);
						trailingComment = "";
					}
				}
				catch
				{
					// Because i was already advanced, a line that throws is skipped and the loop
					// goes on. Outside a process-only region, a failure note is written followed
					// by LineState.OriginalLine; any trailing comment split off from the line is
					// not written.
					if (!processOnly)
					{
						MessageLogger.LogAndWrite(outputStrBldr, Convert_Program_Status.Conversion_Result_Codes_Enum.LineCouldNotBeConverted);
						outputStrBldr.Append("\r\n" + LineState.OriginalLine);
					}
				}
			}

			// WorkingLine is cleared so no line text from this pass is left in the shared
			// LineState.
			LineState.WorkingLine = "";

			if (tracing)
			{
				// The elapsed milliseconds are reported under the label "CP1" together with the
				// file path.
				TimingStatistics.DisplayTiming(originalFilePath, Environment.TickCount - startTime, "CP1");
			}

			// The result has no trailing line break, because "\r\n" is written only before each
			// line after the first.
			return outputStrBldr.ToString();
		}
	}
