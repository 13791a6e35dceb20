using System;
using System.Collections.Generic;
using System.Text;


	public static partial class CppToJavaConverter
	{
		/// <summary>
		/// this method contains the conversion logic.  inputStr is the C++ code to be converted, and the converted code is returned.
		/// </summary>
		public static string CleanupPassOne(string inputStr, bool addProgramOptionFlags, bool useHeaderFileProcess, string originalFilePath, ref bool useHeaderFileLogic, SymbolTable regexKeywordCapitalization, GlobalMacros objectTypeDeclarationSwitcher)
		{
			// Environment.TickCount is an int that wraps, but the default unchecked subtraction at
			// the end still gives the elapsed milliseconds across a single wrap.
			int startTime = Environment.TickCount;

			int hashLevelIfOrElifUnconverted = 0;

			List<string> strFlines = ConversionHelperMethods.BreakIntoLines(inputStr);
			JoinContinuationLines(strFlines);

			// PropertyAccessors belongs to this static class and is replaced at the start of each conversion,
			// so nothing from an earlier call carries over.
			PropertyAccessors = new List<PropertyAccessorConverter>();

			DefineConstants.BeginFile();
			// The builder's starting capacity is set to the input length.
			StringBuilder outputStrBldr = new StringBuilder(inputStr.Length);

			var objectMethodInvocationQualifierStack = new Stack<string>();

			bool cPassOneCommentLineStarted = false;
			bool multiLineCommentInProgress = false;
			string savedCommentContents = "";
			bool processOnly = false;
			bool processOnlySuspended = false;
			bool processOnlyEndReached = false;
			bool withinInlineObjDeclaration = false;
			int parenDepthToIgnore = 0;

			var namespaceNamesConverted = new HashSet<string>();
			int inlineObjDeclarationNestingLevel = 0;

			var namespaceNameBuffer = new EnclosureStack<NamespaceEnclosure>();
			var methodTypeNameBuffer = new EnclosureStack<TypeEnclosure>();

			// Marker lines holding the source path are added at both ends before the loop, so they
			// are converted like any other line.
			if (Options.CppInputSettings.ShowOriginalFileName && originalFilePath.Length > 0)
			{
				strFlines.Insert(0, CommentWriter.LineComment + "Dorbevo Original File Option Start:" + originalFilePath);
				strFlines.Add(CommentWriter.LineComment + "Dorbevo Original File Option End:" + originalFilePath);
			}

			bool isPreProcessing = TimingStatistics.TracingEnabled;

			// i starts at -1 and is incremented as the first step inside the try, so every
			// continue, and every exception caught below, still moves on to the next entry. The
			// bound is re-read on each pass, so entries inserted into strFlines after i (split-off
			// using statements and extra typedef names) are converted in later passes.
			for (int i = -1; i < strFlines.Count - 1;)
			{
				// Cancellation is checked once per line. A cancelled run returns an empty string
				// and discards all output built so far.
				if (AppCore.IsCancelled)
				{
					return "";
				}

				MessageLogger.BeginLine();

				string strCommentLines = "";

				try
				{
					i++;

					int currentLine = i;

					// Trailing zero-width spaces (U+200B) are removed before any matching. The
					// "ignore" marker is written into strFlines by JoinContinuationLines (the lines it joins to the one
					// before) and by the concept handling below.
					string currentLineMod = strFlines[i].TrimEnd('\u200B');

					if (currentLineMod == "ignore")
					{
						continue;
					}

					if (StringSplicer.OrdinalEndsWith(currentLineMod, ";;") && !ConversionHelperMethods.IsInsideLiteral(currentLineMod, currentLineMod.Length - 1))
					{
						currentLineMod = currentLineMod.Substring(0, currentLineMod.Length - 1);
					}

					if (isPreProcessing)
					{
						TimingStatistics.Display(currentLineMod, "CleanupPassOne", originalFilePath, false);
					}

					FirstPassHelpers.CleanSourceLine(ref currentLineMod);

					bool inMacroMultiLineContinuation;
					// parenDepthToIgnore counts how many following lines belong to a construct
					// SplitLineAt has already taken over. Each such line decrements it and skips the
					// per-line cleanup below; a value of 2 covers exactly the next two lines.
					if (parenDepthToIgnore > 0)
					{
						parenDepthToIgnore--;
						inMacroMultiLineContinuation = true;
					}
					else
					{
						inMacroMultiLineContinuation = false;
					}

					if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.LineComment, true, true))
					{
						int tabIndex = StringSplicer.OrdinalIndexOf(currentLineMod, "\t");
						if (tabIndex > -1)
						{
							//tabs in the leading whitespace of a comment/conversion warning are replaced
							var leadingWhiteSpace = currentLineMod.AsSpan().TrimStart();
							// The span holds the text after the leading whitespace, so this is the
							// length of that whitespace. For "\t\t// x" (6 chars) the trimmed text
							// has 4, giving 2, and only those two tabs are replaced.
							int spaceIndex = currentLineMod.Length - leadingWhiteSpace.Length;
							currentLineMod = currentLineMod.Substring(0, spaceIndex).Replace("\t", FirstPassHelpers.IndentUnit) + currentLineMod.Substring(spaceIndex);
						}
					}
					else if (!multiLineCommentInProgress)
					{
						// Tabs are left untouched while a multi-line comment is being carried.
						currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "\t", FirstPassHelpers.IndentUnit, true, true);
					}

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

					bool lineCompleted = false;

					if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.LineComment, true, true))
					{
						if (TargetLanguage.IsJava && ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, CommentWriter.OutputLineComment + "#", true, true))
						{
							currentLineMod = ConversionHelperMethods.LeadingWhitespaceOf(currentLineMod) + "/" + currentLineMod.TrimStart();
						}

						// Comment lines that arrive while a statement join is pending are dropped.
						if (cPassOneCommentLineStarted)
						{
							continue;
						}
					}
					else
					{
						// strCommentLines receives the comment split off here. It is written after
						// the line at the end of the pass unless a branch consumes or clears it
						// first.
						CommentWriter.StripComment(ref currentLineMod, out strCommentLines);

						LineState.OriginalLine = currentLineMod;
						LineState.WorkingLine = currentLineMod;

						CodeParsing.ReplaceDigitSeparators(ref currentLineMod, '\'', '_');

						if (!inMacroMultiLineContinuation)
						{
							RawStrings(ref currentLineMod, strFlines, i);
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
								currentLineMod = System.Text.RegularExpressions.Regex.Replace(code, @"(\b(?:class|struct|union)\s+\w+\s+|\)(?:\s*(?:const|volatile|noexcept|override|&&?))*\s*)@final\b(?=\s*(?:$|[:{;]|override|=\s*(?:0|default|delete)\b))", "$1final").Replace("std::@byte", "std::byte") + openComment;
							}
							// With the default choice for unsigned integer types, only a warning.
							if (!Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking && !Options.JavaOutputSettings.UnsignedAsLargerSignedType)
							{
								Type_Conversion_Helpers.CheckCPlusUnsignedTypesForBitwiseNotOrShiftRight(currentLineMod);
							}

							if (cPassOneCommentLineStarted)
							{
								// Blank lines do not end a pending join; they are skipped.
								if (string.IsNullOrWhiteSpace(currentLineMod))
								{
									continue;
								}
								if (multiLineCommentInProgress)
								{
									currentLineMod = savedCommentContents + currentLineMod;
									if (StringSplicer.OrdinalEndsWith(currentLineMod, "*/"))
									{
										int startSectionPosition = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "/*", 0, true);
										if (startSectionPosition > -1)
										{
											currentLineMod = currentLineMod.Remove(currentLineMod.Length - 2, 2);
											currentLineMod = StringSplicer.SpliceRange(currentLineMod, startSectionPosition, 2, "//");
										}
									}
									CommentWriter.StripComment(ref currentLineMod, out strCommentLines);
								}
								else
								{
									// An #include met while a join is pending is dropped without
									// clearing the pending state, so the join carries on with the
									// following line.
									if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#include", true, true))
									{
										continue;
									}

									// The pending text and the new line are joined by one space,
									// with the new line's indentation removed. For example, "int a
									// =" and "    5;" give "int a = 5;".
									currentLineMod = savedCommentContents + " " + currentLineMod.TrimStart();
								}
								cPassOneCommentLineStarted = false;
								savedCommentContents = "";
								multiLineCommentInProgress = false;
								LineState.OriginalLine = currentLineMod;
							}

							// C++ custom compiler attribute example: __attribute__((__nothrow__)) __attribute__((__leaf__))
							for (int attributePos = -1; (attributePos = ConversionHelperMethods.IndexOfWordOutsideLiterals(currentLineMod, "__attribute__", attributePos + 1, true)) > -1;)
							{
								if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, attributePos + ("__attribute__").Length, "((", true, true))
								{
									int openParen = currentLineMod.IndexOf('(', attributePos);
									int closeParen = Brackets.FindClosing(currentLineMod, openParen);
									// If no closing position is found nothing is removed, and the
									// next search starts one character further on.
									if (closeParen > -1)
									{
										// The removal runs from the start of "__attribute__"
										// through closeParen, which is 1 + closeParen -
										// attributePos characters; with attributePos 9 and
										// closeParen 30 that is 22.
										currentLineMod = currentLineMod.Remove(attributePos, 1 + closeParen - attributePos);
										// Stops once the next search start would lie past the last
										// character.
										if (attributePos + 1 > currentLineMod.Length - 1)
										{
											break;
										}
									}
								}
							}

							// A lone "{;" keeps its indentation and becomes "{".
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
							// Lines made only of whitespace and NUL characters are written as
							// empty lines.
							if (currentLineMod.Trim().Trim('\0').Length == 0)
							{
								currentLineMod = "";
							}
							else
							{
								bool strTrimStartsWithPound = false;

								if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, '#', true))
								{
									//trim at the beginning of the line for easier analysis
									ConversionHelperMethods.TrimLeadingWhitespace(ref currentLineMod);
									// #include lines produce no output.
									if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#include", true, true))
									{
										continue;
									}
									else //preprocessor directive
									{
										bool guardMatched = false;
										if (IfndefDefineGuard(currentLineMod, strFlines, i, ref guardMatched))
										{
											continue;
										}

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
											strTrimStartsWithPound = true;
										}
									}
								}

								if (!lineCompleted)
								{
									if (!ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define ", true, true))
									{
										bool isUndefine = (TargetLanguage.IsJava || TargetLanguage.IsPython) && ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#undefine ", true, true);
										if (!isUndefine && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#undef ", true, true) && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#if", true, true) && !ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#elif ", true, true))
										{
											string strBeforeUndefining = currentLineMod;

											bool replacedSymbol = false;

											if (objectTypeDeclarationSwitcher != null)
											{
												bool replacedValue;
												bool replacedSymbolUsedInValue;
												// Both substitutions run again until neither reports
												// a replacement in the same round. The cancel flag
												// is checked inside the loop because a chain of
												// definitions can take many rounds.
												do
												{
													if (AppCore.IsCancelled)
													{
														return "";
													}

													objectTypeDeclarationSwitcher.ExpandSimpleMacros(ref currentLineMod, namespaceNamesConverted, out replacedValue);
													if (replacedValue)
													{
														replacedSymbol = true;
													}
													objectTypeDeclarationSwitcher.ExpandParameterMacros(ref currentLineMod, namespaceNamesConverted, out replacedSymbolUsedInValue);
													if (replacedSymbolUsedInValue)
													{
														replacedSymbol = true;
													}
												} while (replacedValue || replacedSymbolUsedInValue);
											}

											DefineConstants.QualifyConstantUses(ref currentLineMod);

											if (replacedSymbol && currentLineMod != strBeforeUndefining)
											{
												if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef ", true, true))
												{
													currentLineMod = ConversionHelperMethods.ReplaceEverywhere(currentLineMod, "##", "", true, true);
												}

												// The trailing comment was split off into
												// strCommentLines earlier in this pass. It is put
												// back on the stored entry so it is split off again
												// on the re-read and is not lost.
												if (strCommentLines.Length > 0)
												{
													strFlines[i] = currentLineMod + " " + CommentWriter.LineComment + strCommentLines;
												}
												else
												{
													strFlines[i] = currentLineMod;
												}
												// strFlines[i] now holds the substituted text, and
												// stepping i back makes the next pass read that same
												// entry again. Substitution therefore repeats until
												// a pass reports no replacement or leaves the text
												// unchanged.
												i--;
												continue;
											}
											// namespaceNamesConverted is emptied only once a line
											// settles. It accumulates across the repeated passes
											// over the same entry and starts empty for the next
											// line.
											namespaceNamesConverted.Clear();
										}
									}

									if (!strTrimStartsWithPound)
									{
										ConvertBracketAttributes(ref currentLineMod, withinInlineObjDeclaration);

										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.PublicKeyword + " :", KeywordReplacements.PublicKeyword + ":", false, true);
										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.PrivateKeyword + " :", KeywordReplacements.PrivateKeyword + ":", false, true);
										currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, KeywordReplacements.ProtectedKeyword + " :", KeywordReplacements.ProtectedKeyword + ":", false, true);

										string nextLine = "";
										// nextLine is the trimmed text of the entry chosen by
										// CodeParsing.NextCodeLineSkippingDirectives, with its comment part removed. It stays
										// empty when that search returns -1.
										int nextOpenLine = CodeParsing.NextCodeLineSkippingDirectives(strFlines, i + 1, true);
										if (nextOpenLine > -1)
										{
											nextLine = strFlines[nextOpenLine].Trim();
											CommentWriter.StripComment(ref nextLine, out _);
										}

										if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "template", true, true) && ConversionHelperMethods.NextNonWhitespaceCharacter(currentLineMod.TrimStart(), ("template").Length) == '<')
										{
											if (nextOpenLine > -1 && StringSplicer.OrdinalStartsWith(nextLine, "concept "))
											{
												MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.ConceptsNotConverted);

												currentLineMod = CommentWriter.CommentOut(currentLineMod);
												string combinedLines = CommentWriter.LineComment;

												// The concept text is merged into the nextOpenLine
												// entry, and every later line it spans is set to
												// "ignore", which the top of the loop skips. Only
												// the first line keeps its leading whitespace; later
												// lines are appended trimmed, with no separator. If
												// no line ends the concept, all remaining lines
												// become "ignore" and the nextOpenLine entry is left
												// as it was.
												for (int conceptLine = nextOpenLine; conceptLine < strFlines.Count; conceptLine++)
												{
													string strip = strFlines[conceptLine].TrimEnd();

													if (conceptLine > nextOpenLine)
													{
														combinedLines += strip.TrimStart();
													}
													else
													{
														combinedLines += strip;
													}

													if (conceptLine > nextOpenLine)
													{
														strFlines[conceptLine] = "ignore";
													}

													if (strip.EndsWith(';') && !Brackets.IsWithin(combinedLines, combinedLines.Length - 1, BracketType.Curly))
													{
														strFlines[nextOpenLine] = combinedLines;
														break;
													}
												}

												lineCompleted = true;
											}
											else
											{
												FinishConceptFix(ref currentLineMod, strFlines, i, ref nextLine, ref nextOpenLine, ref strCommentLines);
											}
										}

										if (!lineCompleted)
										{
											FindStatementSplit(ref currentLineMod, nextLine, strFlines, i, ref nextOpenLine, objectMethodInvocationQualifierStack, withinInlineObjDeclaration, out bool semicolonInLine, out int deleteIndex, out _);

											// On the last line there is nothing to join with. The
											// line gets an invalid-syntax warning, and
											// semicolonInLine is cleared so the join path does not
											// start.
											if (semicolonInLine && i == strFlines.Count - 1)
											{
												MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.InvalidSyntax);
												currentLineMod = CommentWriter.CommentOut(currentLineMod);
												semicolonInLine = false;
											}

											if (deleteIndex > -1)
											{
												LineSplitter.SplitLineAt(ref currentLineMod, deleteIndex, strFlines, i, ref parenDepthToIgnore, ref strCommentLines, objectMethodInvocationQualifierStack);
											}
											else if (strFlines.Count > i + 1 && nextLine.Length > 0)
											{
												if (semicolonInLine)
												{
													// The preprocessor look-ahead runs only when
													// nextOpenLine lies past the very next entry.
													if (nextOpenLine > i + 1)
													{
														int nextNonWhiteSpaceLine = CodeParsing.NextNonBlankLine(strFlines, i + 1);
														string nextStrFline = StringSplicer.RemoveAllWhitespace(strFlines[nextNonWhiteSpaceLine]);
														if (nextStrFline.StartsWith('#') && !withinInlineObjDeclaration)
														{
															if (StringSplicer.OrdinalStartsWith(nextStrFline, "#if") || StringSplicer.OrdinalStartsWith(nextStrFline, "#elif") || StringSplicer.OrdinalStartsWith(nextStrFline, "#else") || StringSplicer.OrdinalStartsWith(nextStrFline, "#endif") || StringSplicer.OrdinalStartsWith(nextStrFline, "#define"))
															{
																// Inside a process-only region the join is given up
																// instead. The pending join state is cleared and the
																// line goes to SkipPreprocessorInterruptedStatement rather than to the output here.
																if (processOnly)
																{
																	processOnly = false;
																	SkipPreprocessorInterruptedStatement(currentLineMod, strFlines, i);
																	cPassOneCommentLineStarted = false;
																	savedCommentContents = "";
																	multiLineCommentInProgress = false;
																	continue;
																}

																AppCore.RecordPreprocessorInterruption(currentLineMod, originalFilePath);
																var strMod = FirstPassHelpers.StoppedConversionText(currentLineMod, originalFilePath);
																return strMod;
															}
														}
													}

													// When both double-quote checks match, " + " is
													// appended before the lines are joined, so the two
													// quoted pieces end up concatenated.
													if (StringSplicer.OrdinalEndsWith(currentLineMod, "\"") && StringSplicer.OrdinalStartsWith(nextLine, "\""))
													{
														currentLineMod += " + ";
													}

													// A line that ends mid-statement is not written yet.
													// It is kept in savedCommentContents and prefixed to
													// the next line read, and its own trailing comment
													// is dropped.
													cPassOneCommentLineStarted = true;
													savedCommentContents = currentLineMod;
													multiLineCommentInProgress = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "/*", 0) > -1;

													if (strCommentLines.Length > 0)
													{
														strCommentLines = "";
													}

													MessageLogger.WritePendingNotes(outputStrBldr);

													continue;
												}
												else
												{
													cPassOneCommentLineStarted = false;
													savedCommentContents = "";
													multiLineCommentInProgress = false;
												}
											}

											if (currentLineMod.TrimStart() == "using namespace std;")
											{
												UsingNamespaceStdSeen = true;
											}

											CodeParsing.CompactScopeOperators(ref currentLineMod);

											// An inline declaration ends only on a line that trims
											// to "};" or "}". Nested braces inside it are not
											// counted.
											if (withinInlineObjDeclaration)
											{
												if (currentLineMod.Trim() == "};" || currentLineMod.Trim() == "}")
												{
													withinInlineObjDeclaration = false;
												}
											}
											else if (CPlusCodeAnalysis.IsEnumHeader(currentLineMod) && BlockOperations.OpensBlock(currentLineMod, (IReadOnlyList<string>)strFlines, i))
											{
												withinInlineObjDeclaration = true;
											}

											if (currentLineMod.Trim() == "{" || currentLineMod.TrimStart().StartsWith('}'))
											{
												ProcessBraceLine(ref currentLineMod, regexKeywordCapitalization, ref inlineObjDeclarationNestingLevel, namespaceNameBuffer, methodTypeNameBuffer, strFlines, i);
												lineCompleted = true;
											}
										}
									}

									if (!lineCompleted)
									{
										LineState.OriginalLine = currentLineMod;

										if (!ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define", true, true))
										{
											ConvertBraceInitializers(ref currentLineMod);
										}

										if (strTrimStartsWithPound)
										{
											string strAfterHashIf = "#if";
											string strHashElse = "#else";
											string strAfterHashElif = "#elif";
											string strAfterHashEndif = "#endif";

											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, strAfterHashIf, true, true))
											{
												// hashLevelIfOrElifUnconverted is the nesting depth
												// of unconverted conditionals. On #endif the
												// handlers get the depth of the block being closed
												// before it drops. For example, an outermost #if
												// raises it from 0 to 1, and its #endif reports 1
												// and then returns it to 0.
												hashLevelIfOrElifUnconverted++;
											}
											else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, strAfterHashElif, true, true) || currentLineMod.Trim() == strHashElse)
											{
												// #elif and #else report the current depth without
												// changing it.
												regexKeywordCapitalization.DeactivateConditionalBranch(hashLevelIfOrElifUnconverted);
												if (objectTypeDeclarationSwitcher != null)
												{
													objectTypeDeclarationSwitcher.HaltSimpleMacros(hashLevelIfOrElifUnconverted);
													objectTypeDeclarationSwitcher.HaltParameterMacros(hashLevelIfOrElifUnconverted);
												}
											}
											else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, strAfterHashEndif, true, true))
											{
												regexKeywordCapitalization.DeactivateConditionalBranch(hashLevelIfOrElifUnconverted);
												if (objectTypeDeclarationSwitcher != null)
												{
													objectTypeDeclarationSwitcher.HaltSimpleMacros(hashLevelIfOrElifUnconverted);
													objectTypeDeclarationSwitcher.HaltParameterMacros(hashLevelIfOrElifUnconverted);
												}

												hashLevelIfOrElifUnconverted--;
											}

											if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "#define ", true, true))
											{
												lineCompleted = true;

												if (Options.CppInputSettings.ConvertTrueFalseMacros)
												{
													// With this option set, lines that reduce through
													// StringSplicer.RemoveAllWhitespace to "#defineTRUE1" or "#defineFALSE0"
													// produce no output.
													string strItem = StringSplicer.RemoveAllWhitespace(currentLineMod);
													if (strItem == "#defineTRUE1" || strItem == "#defineFALSE0")
													{
														continue;
													}
												}

												int defineStrLength = StringSplicer.OrdinalIndexOf(currentLineMod, "#define ");
												// strCleanedUp is the trimmed text after "#define ".
												// For "#define MAX 10" it is "MAX 10", and with
												// symbol "MAX" the value below is "10".
												string strCleanedUp = currentLineMod.Substring(defineStrLength + "#define ".Length).Trim();

												string symbol = Identifiers.GetQualifiedIdentifierAtStart(strCleanedUp, 0);

												if (RegisterFunctionLikeMacro(strCleanedUp, symbol, objectTypeDeclarationSwitcher, processOnly, hashLevelIfOrElifUnconverted, false))
												{
													if (currentLineMod != LineState.OriginalLine)
													{
														currentLineMod = LineState.OriginalLine;
													}
												}
												else if (strCleanedUp == symbol)
												{
													// A define with no value is registered with an empty
													// value, and the line is kept as it is.
													if (objectTypeDeclarationSwitcher != null)
													{
														objectTypeDeclarationSwitcher.AddSimpleMacro(symbol, "", processOnly, hashLevelIfOrElifUnconverted, false, false);
													}
												}
												else
												{
													const string publicStr = "public";
													string defValue = strCleanedUp.Substring(symbol.Length).Trim();

													string constStr = "";
													if (defValue.Length > 0)
													{
														bool ueNamespaceNameIsStringLiteral = false;

														regexKeywordCapitalization.SubstituteTypedefs(ref defValue, false, GetQualifiedScopeName(namespaceNameBuffer, methodTypeNameBuffer), inlineObjDeclarationNestingLevel, namespaceNameBuffer.CurrentBraceDepth, methodTypeNameBuffer.CurrentBraceDepth);

														// The classification order matters: string forms
														// first, then character literals, then the
														// NumericLiteralHelper.HasExplicitLiteralType test, and only then the numeric
														// checks.
														if (ConversionHelperMethods.IsSingleStringLiteral(defValue) || UnwrapStringConstructorLiteral(ref defValue))
														{
															ueNamespaceNameIsStringLiteral = true;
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
															ueNamespaceNameIsStringLiteral = true;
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
															ueNamespaceNameIsStringLiteral = true;
															var type = NumericLiteralHelper.GetLiteralType(defValue, out _);

															var type2 = JavaTypeNames.JavaTypeName(type);

															if (TargetLanguage.IsCSharp)
															{
																constStr = publicStr + " const " + type2 + " " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsJava)
															{
																constStr = publicStr + " static final " + type2 + " " + symbol + " = " + defValue + ";";
															}
															else if (TargetLanguage.IsPython)
															{
																constStr = symbol + " = " + defValue;
															}
														}
														else
														{
															// The suffix and cast checks run only when
															// onlyNumbers is true.
															bool onlyNumbers = ConversionHelperMethods.HasCharacterNotIn(defValue, "+-*/%() .0123456789");
															bool isUnaryNone = false;
															bool isUnaryNeg = false;
															bool isUnaryUnsignedLng = false;
															bool isUnaryLng = false;
															bool isUnaryULng = false;
															bool isUnaryLngLng = false;
															if (onlyNumbers)
															{
																isUnaryNone = NumericLiteralHelper.IsFloatingPointLiteral(defValue);
																if (!isUnaryNone)
																{
																	// Longer suffixes are tested first. The strip
																	// lengths 3, 2 and 1 match "ULL", "UL"/"LU"/"LL" and
																	// "U"/"L", so testing "L" before "LL" would turn
																	// "5LL" into "5L". An "F" suffix is left on because
																	// C# and Java float literals accept it.
																	if (StringSplicer.EndsWithIgnoreCase(defValue, "F") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isUnaryNeg = true;
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "ULL") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 3), "-.0123456789"))
																	{
																		isUnaryUnsignedLng = true;
																		defValue = defValue.Substring(0, defValue.Length - 3);
																	}
																	else if ((StringSplicer.EndsWithIgnoreCase(defValue, "UL") || StringSplicer.EndsWithIgnoreCase(defValue, "LU")) && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 2), "-.0123456789"))
																	{
																		isUnaryULng = true;
																		defValue = defValue.Substring(0, defValue.Length - 2);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "U") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isUnaryULng = true;
																		defValue = defValue.Substring(0, defValue.Length - 1);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "LL") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 2), "-.0123456789"))
																	{
																		isUnaryLngLng = true;
																		defValue = defValue.Substring(0, defValue.Length - 2);
																	}
																	else if (StringSplicer.EndsWithIgnoreCase(defValue, "L") && !ConversionHelperMethods.HasCharacterNotIn(defValue.Substring(0, defValue.Length - 1), "-.0123456789"))
																	{
																		isUnaryLng = true;
																		defValue = defValue.Substring(0, defValue.Length - 1);
																	}
																	else if (defValue.StartsWith('('))
																	{
																		// Casts are matched longest first for the same
																		// reason: "(unsigned long long)" before "(unsigned
																		// long)" before "(unsigned)", and "(long long)"
																		// before "(long)". The inequality test keeps a bare
																		// cast with nothing after it out of this path.
																		if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned long long)") && defValue != "(unsigned long long)")
																		{
																			string temp = defValue.Substring(("(unsigned long long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(temp, "-0123456789"))
																			{
																				isUnaryUnsignedLng = true;
																				defValue = temp;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned long)") && defValue != "(unsigned long)")
																		{
																			string temp = defValue.Substring(("(unsigned long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(temp, "-0123456789"))
																			{
																				isUnaryULng = true;
																				defValue = temp;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(unsigned)") && defValue != "(unsigned)")
																		{
																			string temp = defValue.Substring(("(unsigned)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(temp, "-0123456789"))
																			{
																				isUnaryULng = true;
																				defValue = temp;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(long long)") && defValue != "(long long)")
																		{
																			string temp = defValue.Substring(("(long long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(temp, "-0123456789"))
																			{
																				isUnaryLngLng = true;
																				defValue = temp;
																			}
																		}
																		else if (StringSplicer.OrdinalStartsWith(defValue, "(long)") && defValue != "(long)")
																		{
																			string temp = defValue.Substring(("(long)").Length);
																			if (!ConversionHelperMethods.HasCharacterNotIn(temp, "-0123456789"))
																			{
																				isUnaryLng = true;
																				defValue = temp;
																			}
																		}
																	}
																}
															}

															if (!isUnaryNone && !isUnaryNeg && !isUnaryUnsignedLng && !isUnaryLng && !isUnaryULng && !isUnaryLngLng && onlyNumbers)
															{
																if (objectTypeDeclarationSwitcher != null)
																{
																	objectTypeDeclarationSwitcher.AddSimpleMacro(symbol, defValue, processOnly, hashLevelIfOrElifUnconverted, true, false);
																}

																if (currentLineMod != LineState.OriginalLine)
																{
																	currentLineMod = LineState.OriginalLine;
																}
															}
															else if (isUnaryNeg)
															{
																ueNamespaceNameIsStringLiteral = true;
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
															else if (isUnaryNone || defValue.IndexOf('.') > -1)
															{
																ueNamespaceNameIsStringLiteral = true;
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
															else if (isUnaryUnsignedLng)
															{
																// Java has no unsigned integer types, so unsigned
																// values map to long and int there, while C# gets
																// ulong and uint.
																ueNamespaceNameIsStringLiteral = true;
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
															else if (isUnaryULng)
															{
																ueNamespaceNameIsStringLiteral = true;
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
															else if (isUnaryLngLng)
															{
																ueNamespaceNameIsStringLiteral = true;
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
																ueNamespaceNameIsStringLiteral = true;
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

														if (ueNamespaceNameIsStringLiteral)
														{
															// The comment is moved onto the constant so it is
															// not also written after the line.
															if (strCommentLines.Length > 0)
															{
																constStr = constStr + " " + CommentWriter.OutputLineComment + strCommentLines;
																strCommentLines = "";
															}

															if (GlobalEnumMethodRenames.TryLowerCasePackagePart(symbol, false, out string attributeType))
															{
																constStr = ConversionHelperMethods.ReplaceInCode(constStr, symbol, attributeType, true, true);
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

											var cWhereClauseKeywords = new List<string> { "if", "switch", "for" };

											foreach (var cWhereKeyword in cWhereClauseKeywords)
											{
												// Only the first keyword that starts the line is
												// examined. The loop breaks out as soon as the
												// pattern does not fit.
												if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, cWhereKeyword, true, true))
												{
													int parenPos = StringSplicer.OrdinalIndexOf(currentLineMod, cWhereKeyword) + cWhereKeyword.Length;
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

													int closePos = currentLineMod.IndexOf(';');
													if (closePos <= 0)
													{
														break;
													}

													// Assume usingPos is at the "using" and closePos at
													// the first ';' of the line. Then "if (using T =
													// int; x)" yields "using T = int;" for this line,
													// and "if (x)" is inserted as the next entry for the
													// next pass.
													string newDefinition = currentLineMod.Substring(0, usingPos).TrimEnd() + currentLineMod.Substring(closePos + 1).TrimStart();
													strFlines.Insert(i + 1, newDefinition);

													currentLineMod = currentLineMod.Substring(usingPos, 1 + closePos - usingPos);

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
												// strFlines[i - 1] in range.
												string strMod = currentLineMod.Trim().Substring(("using").Length).Trim().TrimEnd(';').TrimEnd();
												int typeEqualPos = strMod.IndexOf('=');
												if (typeEqualPos > -1 && strMod.IndexOf('(') == -1)
												{
													if (i == 0 || !ConversionHelperMethods.StartsWithAtIndex(strFlines[i - 1], 0, "template", true, true))
													{
														string name = strMod.Substring(0, typeEqualPos).Trim();
														string dataType = strMod.Substring(typeEqualPos + 1).TrimStart();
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

												currentLineMod = currentLineMod.Replace(" [", "[");

												if (CPlusCodeAnalysis.HasConditionalType(currentLineMod))
												{
													MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.ConditionalTypeDef);
													currentLineMod = CommentWriter.OutputLineComment + currentLineMod;
												}
												else if (!TypedefConverter.IsFunctionTypedef(currentLineMod))
												{
													string mIdentifier;

													// Only a typedef that does not end in ';' is
													// searched for these keywords, and the first one
													// found in this order wins. Any match keeps the line
													// out of the handling below.
													if (!currentLineMod.EndsWith(';'))
													{
														if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.ClassKeyword, 0, true) > -1)
														{
															mIdentifier = KeywordReplacements.ClassKeyword;
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.StructKeyword, 0, true) > -1)
														{
															mIdentifier = KeywordReplacements.StructKeyword;
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, "union", 0, true) > -1)
														{
															mIdentifier = "union";
														}
														else if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, KeywordReplacements.EnumKeyword, 0, true) > -1)
														{
															mIdentifier = KeywordReplacements.EnumKeyword;
														}
														else
														{
															mIdentifier = "";
														}
													}
													else
													{
														mIdentifier = "";
													}

													if (mIdentifier.Length == 0)
													{
														bool isProtoSendEnum = false;

														// One of three KeywordReplacements keywords after "typedef" is
														// removed. Only the PrivateKeyword form sets isProtoSendEnum,
														// which leaves the namespace qualifier empty.
														if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.PublicKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.PublicKeyword, "typedef", false, true);
														}
														else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.PrivateKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.PrivateKeyword, "typedef", false, true);
															isProtoSendEnum = true;
														}
														else if (ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef " + KeywordReplacements.ProtectedKeyword + " ", true, true))
														{
															currentLineMod = ConversionHelperMethods.ReplaceOutsideLiterals(currentLineMod, "typedef " + KeywordReplacements.ProtectedKeyword, "typedef", false, true);
														}

														var typeBuffer = ConversionHelperMethods.SplitAtTopLevel(currentLineMod.Trim().TrimEnd(';'), ',', false);

														if (typeBuffer.Count > 1)
														{
															currentLineMod = typeBuffer[0] + ";";
															LineState.OriginalLine = currentLineMod;

															string attribute = TypedefConverter.GetTypedefAlias(typeBuffer[0]);
															int attributePos = StringSplicer.OrdinalLastIndexOf(typeBuffer[0], attribute);
															string type = typeBuffer[0].Substring(0, attributePos);
															// currentLine starts at i and rises before each
															// insert, so the extra names land right after this
															// line in source order. If type is "typedef int ",
															// then "typedef int A, B, C;" keeps "typedef int A;"
															// here and adds "typedef int B;" and "typedef int
															// C;" as the next two entries.
															for (int k = 1; k < typeBuffer.Count; k++)
															{
																string newType = type + typeBuffer[k] + ";";
																currentLine++;
																strFlines.Insert(currentLine, newType);
															}
														}

														string namespaceNamesConvertedStr = "";
														if (!isProtoSendEnum)
														{
															namespaceNamesConvertedStr = GetQualifiedScopeName(namespaceNameBuffer, methodTypeNameBuffer);
														}

														regexKeywordCapitalization.RegisterTypedef(currentLineMod, namespaceNamesConvertedStr, out bool typedefHandled, processOnly, hashLevelIfOrElifUnconverted, inlineObjDeclarationNestingLevel, namespaceNameBuffer.CurrentBraceDepth, methodTypeNameBuffer.CurrentBraceDepth);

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
												// useHeaderFileLogic is only ever set to true in
												// this method and never reset. The caller's value
												// stands unless one of these cases occurs.
												if (BlockOperations.OpensBlock(currentLineMod, (IReadOnlyList<string>)strFlines, i))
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
														namespaceNameBuffer.Push(new NamespaceEnclosure(namespaceName));
													}
													else
													{
														bool classType = CPlusCodeAnalysis.IsClassHeader(currentLineMod);
														bool enumType = false;
														if (!classType)
														{
															enumType = CPlusCodeAnalysis.IsStructHeader(currentLineMod);
														}

														if (classType || enumType)
														{
															if (!processOnly)
															{
																useHeaderFileLogic = true;
															}

															string pType;
															if (classType)
															{
																pType = KeywordReplacements.ClassKeyword;
															}
															else
															{
																pType = KeywordReplacements.StructKeyword;
															}

															string bufferValue = ConversionHelperMethods.ReplaceInCode(ConversionHelperMethods.ReplaceInCode(ConversionHelperMethods.ReplaceInCode(currentLineMod, " " + KeywordReplacements.SealedKeyword, "", false, true), " " + KeywordReplacements.FinalKeyword, "", false, true), "typedef ", "", false, true);

															int pIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(bufferValue, pType, 0, true);
															string symbol = Identifiers.GetIdentifierAtStart(bufferValue.Substring(pIndex + pType.Length), 0);
															bool typedefContainsClassOrStruct = ConversionHelperMethods.StartsWithAtIndex(currentLineMod, 0, "typedef", true, true);
															// The leading "typedef" is dropped only when a type
															// name follows the keyword.
															if (typedefContainsClassOrStruct && symbol.Length > 0)
															{
																currentLineMod = ConversionHelperMethods.ReplaceInCode(currentLineMod, "typedef ", "", false, true);
															}

															methodTypeNameBuffer.Push(new TypeEnclosure(symbol, typedefContainsClassOrStruct));
														}
														else if (ConversionHelperMethods.IndexOfWordOutsideLiterals(currentLineMod, "int main(", 0, true) > -1)
														{
															useHeaderFileLogic = true;
														}
													}
												}

												string ueNamespaceName = GetQualifiedScopeName(namespaceNameBuffer, methodTypeNameBuffer);
												regexKeywordCapitalization.SubstituteTypedefs(ref currentLineMod, false, ueNamespaceName, inlineObjDeclarationNestingLevel, namespaceNameBuffer.CurrentBraceDepth, methodTypeNameBuffer.CurrentBraceDepth);

												currentLineMod = currentLineMod.Replace("DorbevoTempFlag_", "");

												if (!processOnly && StringSplicer.OrdinalIndexOf(currentLineMod, "\\?") > -1)
												{
													MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEscapingQuestionMark);
												}
												// Any non-empty originalFilePath sets the flag, so
												// the import check matters only when no path is
												// given.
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
												while ((pos = ConversionHelperMethods.IndexOfOutsideLiterals(currentLineMod, '[', pos + 1)) > -1)
												{
													string identifier = pos > 0 ? Identifiers.GetIdentifierBeforeLeftAngleBracketEnd(currentLineMod, pos - 1) : "";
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

					// Keep this call ahead of the Append. The deferred-join path calls it too,
					// even though that path appends nothing.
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

					if (strCommentLines.Length > 0)
					{
						outputStrBldr.Append(" " + CommentWriter.OutputLineComment + strCommentLines);
						strCommentLines = "";
					}
				}
				catch
				{
					if (!processOnly)
					{
						MessageLogger.LogAndWrite(outputStrBldr, Convert_Program_Status.Conversion_Result_Codes_Enum.LineCouldNotBeConverted);
						outputStrBldr.Append("\r\n" + LineState.OriginalLine);
					}
				}
			}

			// This static value is cleared so it does not reach the next call.
			LineState.WorkingLine = "";

			if (isPreProcessing)
			{
				TimingStatistics.DisplayTiming(originalFilePath, Environment.TickCount - startTime, "CP1");
			}

			return outputStrBldr.ToString();
		}
	}
