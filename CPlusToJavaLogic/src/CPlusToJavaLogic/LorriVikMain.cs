/*
 * Runs a final line-by-line pass that turns already converted text into Java output and assembles
 * the result. Execute reads each line, splits off its trailing comment, and applies Java rewrites
 * such as annotations, arrow lambdas, package separators and List/Map names. It then indents the
 * line and appends it with CRLF separators; an exception on one line is reported into the output
 * and the pass continues. After the loop it fixes the ending, strips line markers, inserts the
 * configured file header after any package statement, and may prepend a debug header. For every
 * line, UpdateRawStringLiteralBlocks turns temporary raw-string tags into Java text blocks or
 * concatenated literals.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic;

public static class LorriVikMain {
    public static string Execute(string sourceCode, string writeToOutputDelegate, bool skipProgressCheck = false) {
        // The start time is used for the timing statistics written at the end when tracing is on.
        int startTime = Environment.TickCount;

        StringBuilder converted = new StringBuilder(sourceCode.Length);

        // A snippet conversion starts with a cleared OriginalImplDataRecoverer.
        if (MethodImplementation.IsConvertingSnippet) {
            OriginalImplDataRecoverer.Clear();
        }

        // Both values carry over between lines. metadataText is appended after the line that
        // produced it, and joinNextLine makes the following line join the output without a line
        // break.
        string metadataText = "";
        bool joinNextLine = false;

        List<string> fileLines = ConversionHelperMethods.BreakIntoLines(sourceCode);

        int progressCount = 0;
        // j is the index of the line being read. i is set equal to j whenever j advances and is
        // passed by reference to helpers, while reading always continues from j.
        int i = -1;
        bool showTimingStats = TimingStatistics.TracingEnabled;
        int j = -1;

        // In snippet mode the loop keeps going past the last line while orphaned methods remain.
        // InsertOrphanedClasses is then given fileLines, and any lines it adds make j < Count - 1
        // true again, so they are read normally.
        while (j < fileLines.Count - 1 || (MethodImplementation.IsConvertingSnippet && OriginalImplDataRecoverer.HasOrphanedMethods)) {
            // Cancellation returns an empty string and discards everything converted so far.
            if (AppCore.IsCancelled) {
                return "";
            }

            if (j < fileLines.Count - 1) {
                j++;
                i = j;
            }
            else if (MethodImplementation.IsConvertingSnippet && j == fileLines.Count - 1 && OriginalImplDataRecoverer.HasOrphanedMethods) {
                OriginalImplDataRecoverer.InsertOrphanedClasses(fileLines, ref i);
                continue;
            }

            string fileLine = fileLines[j];

            // A line that is exactly "ignore" produces no output at all.
            if (fileLine == "ignore") {
                continue;
            }

            if (showTimingStats) {
                TimingStatistics.Display(fileLine, "FinalPass.Execute", writeToOutputDelegate, false);
            }

            MessageLogger.BeginLine();
            bool joinWithPreviousLine = false;
            string trailingComment = "";

            try {
                bool executedLayoutPass = false;
                bool lineFinished = false;

                // Whitespace-only lines skip the rewrites but still pass through the blank-line,
                // joining and raw-string steps below.
                if (!string.IsNullOrWhiteSpace(fileLine)) {
                    MethodImplementation.WorkingLine = fileLine;

                    // One-character lines such as "}" skip the rewrites and are only indented and
                    // trimmed.
                    if (fileLine.Trim().Length > 1) {
                        bool skipComments;
                        if (!MethodImplementation.IsConvertingSnippet) {
                            bool containsScopeOperator;
                            // If an implementation is inserted for this line, the line itself
                            // writes nothing. If it held a scope operator with no match, a note is
                            // written, and the line is kept unindented with only its trailing
                            // whitespace removed.
                            if (OriginalImplDataRecoverer.TryInsertImplementation(ref fileLine, fileLines, ref i, out containsScopeOperator)) {
                                continue;
                            }
                            if (containsScopeOperator) {
                                MessageLogger.Log(ConverterOption.MethodImplementationNotFound);
                                MessageLogger.WritePendingNotes(converted);
                                fileLine = ConversionHelperMethods.WithoutTrailingWhitespace(fileLine);
                                lineFinished = true;
                            }
                        }

                        if (!lineFinished) {
                            // A join requested by the previous line applies to this line only. It
                            // is cleared before ProcessMetadataComment can request a join for the
                            // next line.
                            if (joinNextLine) {
                                joinWithPreviousLine = true;
                                joinNextLine = false;
                            }
                            MetadataCommentProcessor.ProcessMetadataComment(ref fileLine, out metadataText, out skipComments, out joinNextLine);

                            // skipComments ends work on the line without indentation. A line
                            // starting with the output comment marker is handled as a
                            // documentation comment, unless it is a converter marker comment,
                            // which is dropped.
                            if (skipComments) {
                                lineFinished = true;
                            }
                            else if (ConversionHelperMethods.StartsWithAtIndex(fileLine, 0, CommentWriter.OutputLineComment, true, true)) {
                                if (MetadataCommentProcessor.IsConverterMarkerComment(fileLines, fileLine, j)) { //don't log ported comments
                                    continue;
                                }
                                // executedLayoutPass marks a comment line: it skips IndentLine and
                                // the blank-line handling, and goes through FormatCommentLine
                                // instead.
                                executedLayoutPass = true;
                                ConvertedClassCode.ConvertDocumentationComment(ref fileLine);
                                TrailingDocumentationCommentManager.ConvertTrailingDocumentationComment(ref fileLine, ref trailingComment);
                            }
                            else {
                                //log remaining meaningful lines in debug mode
                                if (!skipProgressCheck && MethodImplementation.DebugMode) {
                                    // Each meaningful code line counts toward the debug limit.
                                    // Reaching the limit appends a notice and leaves the loop, and
                                    // the post-processing after the loop still runs.
                                    if (AppCore.DebugLineLimitReached(++progressCount)) {
                                        AppCore.AppendDebugLimitNotice(converted);
                                        break;
                                    }
                                }

                                // The trailing comment is split off so that the rewrites below see
                                // only code; it is appended again after the line is written.
                                CommentWriter.StripComment(ref fileLine, out trailingComment);

                                // OriginalLine is stored without its comment but before any Java
                                // rewrite.
                                MethodImplementation.OriginalLine = fileLine;

                                //final Java specific conversions:
                                GlobalEnumMethodRenames.ApplyLowerCasePackageNames(ref fileLine);

                                // A package line only needs its separators changed, e.g. "package
                                // a::b;" becomes "package a.b;". It then skips the other rewrites
                                // and indentation.
                                if (ConversionHelperMethods.StartsWithAtIndex(fileLine, 0, "package ", true, true)) { //if there was originally a :: scope operator in the package declaration
                                    fileLine = ConversionHelperMethods.ReplaceOutsideLiterals(fileLine, "::", ".", true, true);
                                    lineFinished = true;
                                }
                                else if (ConversionHelperMethods.StartsWithAtIndex(fileLine, 0, "@Deprecated", true, true)) {
                                    fileLine = ConversionHelperMethods.WithoutTrailingWhitespace(fileLine);
                                    lineFinished = true;
                                }
                                else if (fileLine.Trim() == "FunctionalInterface") {
                                    fileLine = ConversionHelperMethods.LeadingWhitespaceOf(fileLine) + "@FunctionalInterface";
                                    fileLine = ConversionHelperMethods.WithoutTrailingWhitespace(fileLine);
                                    lineFinished = true;
                                }
                                else {
                                    // sizeof only logs a note, and the line still gets the
                                    // rewrites. The orphaned-method marker is checked only on
                                    // lines without sizeof, and RecordOrphanedMethod can consume
                                    // the line.
                                    if (ConversionHelperMethods.IndexOfWordOutsideLiterals(fileLine, "sizeof", 0, true) > -1) {
                                        MessageLogger.Log(ConverterOption.NoEquivalentToSizeOf);
                                    }
                                    else if (trailingComment.Contains("Dorbevo Orphaned Method Implementation")) {
                                        if (OriginalImplDataRecoverer.RecordOrphanedMethod(ref fileLine, ref trailingComment, fileLines, j)) {
                                            continue;
                                        }
                                    }

                                    // The search text evaluates to "List_readonly", and on the
                                    // next line to "Map_readonly"; each is replaced by the plain
                                    // interface name.
                                    fileLine = ConversionHelperMethods.ReplaceInCode(fileLine, "java.util.List_readonly".Replace("java.util.", ""), "List", true, true);
                                    fileLine = ConversionHelperMethods.ReplaceInCode(fileLine, "java.util.Map_readonly".Replace("java.util.", ""), "Map", true, true);

                                    fileLine = ConversionHelperMethods.ReplaceInCode(fileLine, KeywordReplacements.VirtualKeyword + " ", "", false, true); //removes the virtual modifier

                                    // The annotation is appended before this line is, so it lands
                                    // on its own line above the declaration, indented for this
                                    // line's position.
                                    if (ConversionHelperMethods.IndexOfWordOutsideLiterals(fileLine, KeywordReplacements.OverrideKeyword, 0, true) > -1) {
                                        fileLine = ConversionHelperMethods.ReplaceInCode(fileLine, KeywordReplacements.OverrideKeyword + " ", "", false, true); //removes the override modifier from the method declaration
                                        converted.Append("\r\n" + Options.LineLayout.IndentationAt(fileLines, j, fileLine.Trim()) + "@Override");
                                    }

                                    LexerGenerator.RenameMarkedReservedWords(ref fileLine);

                                    MethodCallFormatter.RemoveSpaceBeforeCallParentheses(ref fileLine);

                                    // The method-reference marker becomes Java's "::" operator.
                                    fileLine = fileLine.Replace(".dorbevo_method_reference.", "::");

                                    ConvertedClassCode.ConvertNullPointers(ref fileLine);
                                    ConvertedClassCode.RemoveStdQualifier(ref fileLine);
                                    NumericLiteralHelper.ConvertNumericLiterals(ref fileLine);
                                    LineScanner.ConvertPointerMemberAccess(ref fileLine);
                                    ConvertedClassCode.ConvertScopeOperators(ref fileLine);
                                    ConvertedClassCode.ConvertBoolType(ref fileLine);
                                    ConvertedClassCode.ConvertConstToFinal(ref fileLine);
                                    ConvertedClassCode.RemoveInlineSpecifier(ref fileLine);

                                    RecordTypeConverter.ConvertRecordDeclaration(ref fileLine);

                                    // Each "=>" outside literals becomes "->" unless '<' precedes
                                    // it, so "x => x + 1" becomes "x -> x + 1" while "<=>" is
                                    // kept. Both tokens are two characters long, so the next
                                    // search from arrowIndex + 1 stays aligned.
                                    int arrowIndex = -1;
                                    while ((arrowIndex = ConversionHelperMethods.IndexOfOutsideLiterals(fileLine, "=>", arrowIndex + 1, true)) > -1) {
                                        if (arrowIndex == 0
                                        || fileLine[arrowIndex - 1] != '<') {
                                            fileLine = StringSplicer.SpliceRange(fileLine, arrowIndex, "=>".Length, "->");
                                        }
                                    }

                                    // When IsEmptiedLine reports that nothing remains to write,
                                    // the line is dropped together with its trailing comment.
                                    if (LineScanner.IsEmptiedLine(fileLine, fileLines, ref i, trailingComment)) {
                                        continue;
                                    }

                                    Options.LineLayout.SpaceAfterControlKeywords(ref fileLine);
                                    MessageLogger.WritePendingNotes(converted);
                                }
                            }
                        }
                    }

                    // Unfinished lines are indented, unless they are comment lines, and then lose
                    // their trailing whitespace.
                    if (!lineFinished) {
                        if (!executedLayoutPass) {
                            Options.LineLayout.IndentLine(ref fileLine, fileLines, j, false);
                        }

                        fileLine = ConversionHelperMethods.WithoutTrailingWhitespace(fileLine);
                    }
                }

                // The global-scope prefix becomes "Globals."; the dot and length tests are a cheap
                // check before the literal-aware replace.
                if (fileLine.IndexOf('.') > -1 && fileLine.Length > "DorbevoGlobalScope".Length) {
                    fileLine = ConversionHelperMethods.ReplaceInCode(fileLine, "DorbevoGlobalScope.", "Globals.", true, true);
                }

                if (executedLayoutPass) {
                    fileLine = Options.LineLayout.FormatCommentLine(fileLine);
                }

                // This runs on every line, including comment lines and lines already finished.
                UpdateRawStringLiteralBlocks(ref fileLine);

                if (!executedLayoutPass) {
                    // Blank-line collapsing and trailing-whitespace removal apply only to
                    // non-comment lines. SkipBlankLineAtEnds can move j and suppress this line.
                    if (Options.LineLayout.CollapseBlankLines) {
                        Options.LineLayout.RemoveFollowingBlankLines(fileLine, fileLines, j);
                    }

                    bool skipLine;
                    Options.LineLayout.SkipBlankLineAtEnds(ref fileLine, fileLines, ref j, out skipLine);

                    if (skipLine) {
                        continue;
                    }

                    Options.FileLayout.RemoveTrailingWhitespace(ref fileLine, fileLines, j);
                }

                // Lines are separated by CRLF, except the first line written and a line joined to
                // the previous one.
                if (converted.Length == 0 || joinWithPreviousLine) {
                    converted.Append(fileLine);
                }
                else {
                    converted.Append("\r\n" + fileLine);
                }

                // The trailing comment takes precedence; metadata text is written, then cleared,
                // only when the line has none.
                if (trailingComment.Length > 0) {
                    converted.Append(" " + Options.LineLayout.FormatCommentLine(CommentWriter.OutputLineComment + trailingComment));
                }
                else if (metadataText.Length > 0) {
                    converted.Append(" " + metadataText);
                    metadataText = "";
                }
            }
            catch {
                MessageLogger.ReportFailedLine(converted);
            }
        }

        // Full-file output always ends with CRLF; snippet output is left as is.
        if (!MethodImplementation.IsConvertingSnippet && !StringSplicer.OrdinalEndsWith(converted.ToString(), "\r\n")) {
            converted.Append("\r\n");
        }

        MethodImplementation.WorkingLine = "";

        if (showTimingStats) {
            TimingStatistics.DisplayTiming(writeToOutputDelegate, Environment.TickCount - startTime, "FP");
        }

        var updatedString = converted.ToString();
        StringBuilderCleaner.RemoveLineMarkersAndTrailingSpaces(ref updatedString);

        // The header goes after the package statement, which ends at the first ';', with a blank
        // line between. E.g. "package a;" CRLF "class X" becomes "package a;", two CRLFs, the
        // header, then "class X", since TrimStart removes the line break after ';'. With no
        // package line or no ';', the header is prepended.
        if (!MethodImplementation.IsConvertingSnippet && Options.FileLayout.FileHeaderText.Length > 0) {
            string tempString = updatedString;

            if (ConversionHelperMethods.StartsWithAtIndex(tempString, 0, "package ", true, true)) {
                int semicolonIndex = tempString.IndexOf(';');
                if (semicolonIndex > -1) {
                    string packageLine = tempString.Substring(0, semicolonIndex + 1);

                    if (semicolonIndex + 1 < tempString.Length) {
                        tempString = packageLine + "\r\n\r\n" + Options.FileLayout.FileHeaderText + tempString.Substring(semicolonIndex + 1).TrimStart();
                    }
                    else {
                        tempString = packageLine + "\r\n\r\n" + Options.FileLayout.FileHeaderText;
                    }
                }
                else {
                    tempString = Options.FileLayout.FileHeaderText + tempString;
                }
            }
            else {
                tempString = Options.FileLayout.FileHeaderText + tempString;
            }

            updatedString = tempString;
        }

        // The debug header is added only in debug mode, and only to non-empty full-file output.
        if (MethodImplementation.DebugMode && !MethodImplementation.IsConvertingSnippet && !string.IsNullOrWhiteSpace(updatedString)) {
            return AppCore.DebugModeHeader + updatedString;
        }

        return updatedString;
    }

    /// <summary>
    /// A raw string arrives as a quote, the open tag, the content, the close tag and a closing
    /// quote. The span from the opening quote to the first quote after the close tag is replaced by
    /// a Java literal, and placeholders inside the content mark double quotes, backslashes and line
    /// joins.
    /// </summary>
    private static void UpdateRawStringLiteralBlocks(ref string line) {
        const string rawOpenTag = "DorbevoTempRawStringOpenTag";
        const string rawCloseTag = "DorbevoTempRawStringCloseTag";

        bool updatedRawStringConversions = false;
        int openTagIndex = -1;

        while ((openTagIndex = StringSplicer.OrdinalIndexOf(line, "\"" + rawOpenTag, openTagIndex + 1)) > -1) {
            if (AppCore.IsCancelled) {
                return;
            }

            updatedRawStringConversions = true;

            // A missing close tag or closing quote stops all further work on the line and leaves
            // that tag in place.
            int closeTagIndex = StringSplicer.OrdinalIndexOf(line, rawCloseTag, openTagIndex + rawOpenTag.Length);
            if (closeTagIndex == -1) { //guard against potentially bad code conversions
                break;
            }

            int endingQuote = StringSplicer.OrdinalIndexOf(line, "\"", closeTagIndex);
            if (endingQuote == -1) {
                break;
            }

            // Content starts after the quote and open tag and ends right before the close tag.
            int beginIndex = openTagIndex + "\"".Length + rawOpenTag.Length;
            string content = line.Substring(beginIndex, closeTagIndex - beginIndex);

            // Text block mode turns placeholders into real characters. Runs of three or more
            // quotes, and a run that ends the content, are escaped, because Java would read them
            // as, or merge them into, the closing """ delimiter.
            if (Options.JavaOutputSettings.RawStringsAsTextBlocks) {
                content = content.Replace("DorbevoTempRawStringDoubleQuote", "\"");

                int index = -1;

                while (index < content.Length && (index = content.IndexOf('\"', index + 1)) > -1) {
                    int numberOfConsecQuotes = 1;

                    for (int i = index + 1; i < content.Length; i++) {
                        if (content[i] != '\"') {
                            break;
                        }

                        numberOfConsecQuotes++;
                    }

                    // E.g. content a"""b becomes a\"\"\"b, and index then jumps twice the run
                    // length, past the added backslashes. A run at the very end is escaped and
                    // ends the scan.
                    if (index + numberOfConsecQuotes == content.Length) { // handle ending on a quote
                        content = StringSplicer.SpliceRange(content, index, numberOfConsecQuotes, ConversionHelperMethods.RepeatText(numberOfConsecQuotes, "\\\""));
                        break;
                    }
                    if (numberOfConsecQuotes > 2) {
                        content = StringSplicer.SpliceRange(content, index, numberOfConsecQuotes, ConversionHelperMethods.RepeatText(numberOfConsecQuotes, "\\\""));
                        index += numberOfConsecQuotes * 2; // Skip over the newly added backslash quotes to avoid re-processing
                    }
                    else {
                        index += numberOfConsecQuotes;
                    }
                }

                // The backslash placeholder becomes two backslash characters, the text block
                // escape for one backslash. Line-join placeholders become real line breaks.
                content = content.Replace("DorbevoTempRawStringBackslash", "\\\\");
                content = content.Replace("DorbevoTempRawStringStringLiteralLineJoin", "\r\n");

                // Content that starts, after any leading CR, without whitespace is closed right
                // after it. Otherwise the delimiter goes on its own line, and stripTrailing()
                // removes the trailing whitespace this adds to the value.
                if (ConversionHelperMethods.LeadingWhitespaceOf(content.TrimStart('\r')).Length == 0) {
                    line = StringSplicer.SpliceRange(line, openTagIndex, 1 + endingQuote - openTagIndex, "\"\"\"" + "\r\n" + content + "\"\"\"");
                    continue;
                }

                line = StringSplicer.SpliceRange(line, openTagIndex, 1 + endingQuote - openTagIndex, "\"\"\"" + "\r\n" + content + "\r\n\"\"\".stripTrailing()");
                continue;
            }

            // Without text blocks, the content becomes ordinary literals: quotes and backslashes
            // are escaped, and each line join becomes a concatenated "\r\n". E.g. a, join, b gives
            // "a" + "\r\n" + "b".
            content = content.Replace("DorbevoTempRawStringDoubleQuote", "\\\"");
            content = content.Replace("DorbevoTempRawStringStringLiteralLineJoin", "\" + \"\\r\\n\" + \"");
            content = content.Replace("DorbevoTempRawStringBackslash", "\\\\");
            content = content.Replace(" + \"\" + ", " + "); //if a tag is at the beginning/end of the string
            // A join at the very end leaves a dangling " + ", which is cut off here before the
            // outer quotes are added.
            if (StringSplicer.OrdinalEndsWith(content, "\" + \"")) {
                content = content.Substring(0, content.Length - "\" + \"".Length);
            }
            line = StringSplicer.SpliceRange(line, openTagIndex, 1 + endingQuote - openTagIndex, "\"" + content + "\"");
        }

        // In concatenation mode, a real line break is inserted after every "\r\n" + so that each
        // joined piece starts a new output line.
        if (updatedRawStringConversions) {
            if (!Options.JavaOutputSettings.RawStringsAsTextBlocks) {
                line = line.Replace("\"\\r\\n\" + ", "\"\\r\\n\" + " + "\r\n");
            }
        }
    }
}
