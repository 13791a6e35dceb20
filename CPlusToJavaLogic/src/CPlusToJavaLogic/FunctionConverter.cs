/*
 * Rewrites single lines of translated C++ source for a Java, C# or VB target, chosen by the
 * ProgramConstants flags, and merges C++ module files into one text per module. FinishConceptFix
 * turns concept-constrained template parameters into typename plus a requires clause placed right
 * after the parameter list. It can also pull an existing clause from later in the line or from the
 * next one or two lines, and it logs clauses that IsConvertibleConstraint rejects. Other steps
 * replace bare uppercase macro words, [[...]] attributes, asserts, raw string literals, block
 * comments and #ifndef include guards. Methods that see the whole line list consume neighbouring
 * lines by overwriting them with "ignore". ConvertMultilineComments carries block-comment state
 * from line to line through two flags and the shared static commentIndentation field.
 */
using CPlusToJavaLogic;
using System;
using System.Collections.Generic;

    public static partial class CppToJavaConverter
    {
        /// <summary>
        /// Worked example: "template&lt;Number T&gt;" gives the parameter "Number T", whose first
        /// word is neither typename, class nor a built-in type, so the line becomes
        /// "template&lt;typename T&gt; requires Number&lt;T&gt;". When no concept parameter exists,
        /// a requires clause found later in the line, or on the next one or two active lines, is
        /// moved next to '&gt;'. When the directly following line is emptied, nextLineIndex and
        /// after are moved on to the next active line so the caller sees the real following line.
        /// </summary>
        private static void FinishConceptFix(ref string mainText, List<string> transcribed, int index,
            ref string after, ref int nextLineIndex, ref string slashAfter)
        {
            // Only the first '<' and the first '>' in the line are used, and the parameter list is
            // taken as everything between them. firstGreaterThan is then the insertion point for
            // every requires clause added below.
            int firstLessThan = mainText.IndexOf('<');
            int firstGreaterThan = mainText.IndexOf('>');
            // A line without '>' is left untouched, including the requires search and the
            // constraint report.
            if (firstGreaterThan > -1)
            {
                bool requiresClausePlaced = false;
                // Text strictly between the two brackets; the later Remove at firstLessThan + 1
                // with length firstGreaterThan - firstLessThan - 1 replaces exactly this span.
                string typeParams = StringHelperFunctions.Substring(mainText,
                    firstLessThan, firstGreaterThan);

                if (typeParams.Length > 0)
                {
                    // Split into single template parameters at commas, e.g. "Number T, typename U"
                    // gives "Number T" and "typename U".
                    List<string> list = CommonConverter.GetArguments(typeParams, ',', false);
                    // newTypeParams rebuilds the list with ", " between entries, and concepts
                    // collects one "Concept<Param>" term per constrained parameter in parameter
                    // order.
                    string newTypeParams = "";
                    List<string> concepts = new List<string>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0)
                        {
                            newTypeParams += ", ";
                        }

                        string p = list[i].Trim();

                        // Parameter packs are copied unchanged, so "typename... Ts" or "class
                        // ...Ts" never becomes a concept term.
                        if (p.StartsWith("typename...") || p.StartsWith("typename ...") ||
                            p.StartsWith("class...") || p.StartsWith("class ..."))
                        {
                            newTypeParams += p;
                            continue;
                        }

                        // The leading identifier, e.g. "Number" from "Number T", "typename" from
                        // "typename T" or "int" from "int N".
                        string first = p.TakeIdentifierChars(0);

                        if (first.Length > 0)
                        {
                            // Built-in type words mark non-type parameters, so "int N" is copied
                            // as written and not read as a concept.
                            if (first != "typename" && first != "class" &&
                                !BoolKeywords.IsBuiltInTypeWord(first))
                            {
                                //If we know that we have a one-word concept being used to constrain a type 
                                //parameter, add a corresponding requires clause for it.
                                string param = (p.Substring(first.Length)).NextIdentifier(0);

                                // For "Number T" the remainder after the first word is " T" and
                                // its next identifier is "T", so the term is "Number<T>" and the
                                // parameter is rewritten as "typename T".
                                concepts.Add(first + "<" + param + ">");
                                newTypeParams = newTypeParams + "typename " + param;
                            }
                            else
                            {
                                newTypeParams += p;
                            }
                        }
                        else
                        {
                            // A parameter that starts with a non-identifier character is kept as
                            // written.
                            newTypeParams += p;
                        }
                    }

                    // The parameter list is replaced only when at least one concept was found;
                    // otherwise the original text stays in place.
                    if (concepts.Count > 0)
                    {
                        requiresClausePlaced = true;
                        mainText = StringHelperFunctions.Remove(mainText,
                            firstLessThan + 1, firstGreaterThan - firstLessThan - 1, newTypeParams);
                        // The new list can differ in length, e.g. "Number T" (8 characters)
                        // becomes "typename T" (10), moving '>' two places right, so its position
                        // is looked up again before the insert.
                        firstGreaterThan = mainText.IndexOf('>');
                        string requires = " requires ";
                        // Two or more terms are joined with && and wrapped in parentheses, e.g.
                        // "template<A T, B U>" gets " requires (A<T> && B<U>)"; a single term gets
                        // no parentheses.
                        if (concepts.Count > 1)
                        {
                            requires += "(";
                        }

                        for (int i = 0; i < concepts.Count; i++)
                        {
                            if (i > 0)
                            {
                                requires += " && ";
                            }

                            requires += concepts[i];
                        }

                        if (concepts.Count > 1)
                        {
                            requires += ")";
                        }

                        // The clause goes directly after '>', ahead of whatever followed the
                        // header on this line.
                        mainText = mainText.Insert(firstGreaterThan + 1, requires);
                    }
                }

                // requiresClausePlaced records that a clause was generated or moved, which skips the
                // search steps that follow.
                if (!requiresClausePlaced)
                {
                    //Move a requires clause found elsewhere in the declaration to directly after the
                    //template parameter list.
                    if (firstGreaterThan < mainText.Length - 1 && !mainText.HasWordAt(firstGreaterThan + 1,
                        "requires", true, true))
                    {
                        // This runs only when '>' is not the last character and "requires" does
                        // not already follow it. The first whole-word "requires" in the line is
                        // taken, e.g. in "template<typename T> void f(T t) requires C<T> {".
                        int requiresIndex = mainText.IndexOfWord("requires",
                            0, true);

                        if (requiresIndex > -1)
                        {
                            int afterRequires = requiresIndex + "requires".Length;
                            string clauseSearchText;
                            // The search text is cut at the first '{' after the keyword, so a
                            // function body on the same line is not read as part of the constraint
                            // expression.
                            int openBrace = mainText.IndexOf('{', afterRequires);

                            if (openBrace > -1)
                            {
                                //Text before brackets should be where concept requirements are specified.
                                clauseSearchText = mainText.Substring(0, openBrace);
                            }
                            else
                            {
                                clauseSearchText = mainText;
                            }

                            // ExpressionAt reads the constraint expression starting just after the
                            // keyword, e.g. the C<T> part in the example above.
                            string requiresClause = CSharpHelperFunctions.ExpressionAt(clauseSearchText,
                                afterRequires, ExpressionEndMode.None);

                            //Remove the requires clause from its original position.
                            int endFirstRequires = mainText.IndexOf(requiresClause, afterRequires)
                                + requiresClause.Length;

                            // The clause is cut out before the insert; when the keyword lies after
                            // '>', the removal does not shift firstGreaterThan, so the insert
                            // position is still right.
                            mainText = mainText.Remove(requiresIndex,
                                endFirstRequires - requiresIndex);

                            // In the example the clause now follows '>' directly, ahead of "void
                            // f(T t)", and the body brace stays at the end of the line.
                            mainText = mainText.Insert(firstGreaterThan + 1,
                                " requires " + requiresClause);

                            requiresClausePlaced = true;
                        }
                    }

                    // The next line is tried only if nothing was placed, no "requires" follows '>'
                    // in this line, and the caller passed a valid next line index.
                    if (!requiresClausePlaced && mainText.IndexOfWord("requires", firstGreaterThan + 1, true) == -1 &&
                        nextLineIndex > -1)
                    {
                        //If we didn't find the constraints clause yet, look on the next line.
                        string next = transcribed[nextLineIndex].TrimEnd();
                        int nextRequires = next.IndexOfWord("requires",
                            0, true);

                        if (nextRequires > -1)
                        {
                            requiresClausePlaced = true;
                            // When the following line also opens the body, only the text between
                            // the keyword and '{' is moved to the header.
                            int bracketStart = next.IndexOfCode('{', 0);

                            if (bracketStart > -1)
                            {
                                // E.g. a next line "requires C<T> {" moves "requires C<T>" to the
                                // header and leaves "{" on that line.
                                string requires = next.Substring(nextRequires,
                                    bracketStart - nextRequires).TrimEnd();

                                // Appending and inserting give the same placement right after '>';
                                // the branch only picks the string operation for a '>' at the very
                                // end of the line.
                                if (firstGreaterThan == mainText.Length - 1)
                                {
                                    mainText = mainText + " " + requires;
                                }
                                else
                                {
                                    mainText = mainText.Insert(firstGreaterThan + 1, " " + requires);
                                }

                                //Remove this line entirely if it only contained the concept
                                //requirements and the opening bracket.
                                next = next.Substring(0, nextRequires).TrimEnd() + next.Substring(bracketStart);
                            }
                            else
                            {
                                // Without a brace, the whole rest of the line from the keyword is
                                // the clause, and the line keeps only what preceded the keyword.
                                string requires = next.Substring(nextRequires);

                                if (firstGreaterThan == mainText.Length - 1)
                                {
                                    mainText = mainText + " " + requires;
                                }
                                else
                                {
                                    mainText = mainText.Insert(firstGreaterThan + 1, " " + requires);
                                }

                                //Remove this line entirely if it only contained the concept
                                //requirements.
                                next = next.Substring(0, nextRequires).TrimEnd();
                            }

                            // CodeFileParser.lastRewrittenTemplateHeader receives the rewritten header whenever a
                            // following line contributed to it.
                            CodeFileParser.lastRewrittenTemplateHeader = mainText;

                            // If nothing is left, the line is marked "ignore" and nextLineIndex
                            // moves to the next active line after index; after takes that line's
                            // trimmed text with its attributes stripped, so the caller continues
                            // with the real following line.
                            if (next.Length == 0)
                            {
                                //No other text, delete this line.
                                transcribed[nextLineIndex] = "ignore";
                                nextLineIndex = CSharpHelperFunctions.NextActiveLine(
                                    transcribed, index + 1, true);

                                if (nextLineIndex > -1)
                                {
                                    after = transcribed[nextLineIndex].Trim();
                                    CommonConverter.RemoveAttributes(ref after,
                                        out string attributes);
                                }
                            }
                            else
                            {
                                // Otherwise the shortened line is written back and after becomes
                                // its left-trimmed text.
                                transcribed[nextLineIndex] = next;
                                after = next.TrimStart();
                            }
                        }
                        else
                        {
                            //Check one line further.
                            int nextIndex = CSharpHelperFunctions.NextActiveLine(
                                transcribed, nextLineIndex + 1, true);

                            // At most one further active line is checked; lines beyond it are
                            // never searched for a clause.
                            if (nextIndex > -1)
                            {
                                string second = transcribed[nextIndex].TrimEnd();
                                int secondRequires = second.IndexOfWord("requires",
                                    0, true);

                                if (secondRequires > -1)
                                {
                                    requiresClausePlaced = true;
                                    int bracketStart = second.IndexOfCode('{', 0);

                                    if (bracketStart > -1)
                                    {
                                        // In this case the clause is appended at the end of the
                                        // header text, and nextLineIndex and after keep their
                                        // values.
                                        mainText = mainText + " " + second.Substring(secondRequires,
                                            bracketStart - secondRequires).TrimEnd();
                                        second = second.Substring(0, secondRequires).TrimEnd() + second.Substring(bracketStart);
                                    }
                                    else
                                    {
                                        mainText = mainText + " " + second.Substring(secondRequires);
                                        second = second.Substring(0, secondRequires).TrimEnd();
                                    }

                                    CodeFileParser.lastRewrittenTemplateHeader = mainText;

                                    // A line left empty is marked "ignore"; otherwise it keeps the
                                    // text around the removed clause.
                                    if (second.Length == 0)
                                    {
                                        //No other text, delete this line.
                                        transcribed[nextIndex] = "ignore";
                                    }
                                    else
                                    {
                                        transcribed[nextIndex] = second;
                                    }
                                }
                            }
                        }
                    }
                }

                //Report requires clauses that can't be expressed as constraints in the output.
                if (firstGreaterThan < mainText.Length - 1)
                {
                    // The report looks at the first "requires" after '>' and takes everything
                    // after the keyword, to the end of the line, as the clause.
                    int requiresConstraint = mainText.IndexOfWord("requires",
                            firstGreaterThan + 1, true);

                    if (requiresConstraint > -1)
                    {
                        bool notConverted = false;
                        string requires = mainText.Substring(requiresConstraint +
                            "requires".Length).Trim();

                        // E.g. "A<T> && B<T>" has no outer parentheses and becomes "(A<T> &&
                        // B<T>)" in both the local copy and the header.
                        if (requires.Contains("&&") || requires.Contains("||"))
                        {
                            // Wrapping happens only when neither end has a parenthesis; "(A<T>) &&
                            // B<T>" starts with '(' and is left as it is.
                            if (!requires.StartsWith('(') && !requires.EndsWith(')'))
                            {
                                // Replace acts on every occurrence of the clause text in the
                                // header, not only the one after "requires".
                                mainText = mainText.Replace(requires, "(" + requires + ")");
                                requires = "(" + requires + ")";
                            }
                        }

                        // Any disjunction marks the clause as not convertible without checking its
                        // terms.
                        if (requires.IndexOf("||") > -1)
                        {
                            notConverted = true;
                        }
                        else
                        {
                            // && is collapsed to a single '&' so GetArguments can split on one
                            // character, e.g. "(derived_from<T, B> & default_initializable<T>)"
                            // yields two terms.
                            requires = requires.Replace("&&", "&");

                            // With outer parentheses, these are dropped and every term must pass
                            // IsConvertibleConstraint, so one failing term flags the whole clause;
                            // without them, the whole clause is checked as one term.
                            if (requires.StartsWith('(') && requires.EndsWith(')'))
                            {
                                List<string> parts = CommonConverter.GetArguments(
                                    requires.Substring(1, requires.Length - 2), '&', false);

                                for (int i = 0; i < parts.Count; i++)
                                {
                                    if (!IsConvertibleConstraint(parts[i].Trim()))
                                    {
                                        notConverted = true;
                                    }
                                }
                            }
                            else if (!IsConvertibleConstraint(requires))
                            {
                                notConverted = true;
                            }
                        }

                        if (notConverted)
                        {
                            // At most one message is logged per header, however many terms fail.
                            ErrorMessages.Log(ConversionErrorMessages.ConstraintsNotConverted);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides by prefix alone. Java accepts nothing; derived_from and default_initializable,
        /// with or without std::, are accepted for any other target; default_constructible only
        /// when the target is C#. E.g. for VB "default_constructible&lt;T&gt;" is rejected while
        /// "std::derived_from&lt;T, Base&gt;" is accepted.
        /// </summary>
        private static bool IsConvertibleConstraint(string requires)
        {
            if (ProgramConstants.ToJava)
            {
                return false;
            }

            if (requires.StartsWith("derived_from<") ||
                requires.StartsWith("std::derived_from<"))
            {
                return true;
            }

            // The && binds ToCSharp only to the default_constructible pair; the
            // default_initializable pair is accepted on its own.
            if ((ProgramConstants.ToCSharp &&
                (requires.StartsWith("default_constructible") ||
                requires.StartsWith("std::default_constructible"))) ||
                (requires.StartsWith("default_initializable") ||
                requires.StartsWith("std::default_initializable")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces uppercase macro-style words, e.g. "if (p == NULL OR done == TRUE)" becomes "if
        /// (p == null | done == true)" when TrueFalseToBoolean is set, and ends in "== 1)" when it
        /// is not.
        /// </summary>
        internal static void GenericConversions(ref string text, bool outputForTranscription)
        {
            if (Options.ConversionSettings.TrueFalseToBoolean)
            {
                ReplaceBareWord(ref text, "TRUE", "true", outputForTranscription);
                ReplaceBareWord(ref text, "FALSE", "false", outputForTranscription);
            }
            else
            {
                ReplaceBareWord(ref text, "TRUE", "1", outputForTranscription);
                ReplaceBareWord(ref text, "FALSE", "0", outputForTranscription);
            }

            // OR and AND become the single-character operators | and &, applied after the TRUE and
            // FALSE replacements.
            ReplaceBareWord(ref text, "OR", "|", outputForTranscription);
            ReplaceBareWord(ref text, "AND", "&", outputForTranscription);
            ReplaceBareWord(ref text, "NULL", "null", outputForTranscription);
        }

        private static void ReplaceBareWord(ref string text, string search, string replacement,
            bool outputForTranscription)
        {
            // A word that SymbolRegistry knows as a type is never replaced; a user-defined macro
            // of that name is also kept unless the text is produced for transcription.
            if (SymbolRegistry.Instance.IsKnownType(search) ||
                (!outputForTranscription && SymbolRegistry.Instance.IsUserMacro(search)))
            {
                return;
            }

            // Starting at -1 makes the first search begin at index 0; each later search starts one
            // past the last match.
            int loc = -1;

            // Every whole-word occurrence in the text is considered.
            while ((loc = text.IndexOfWord(search, loc + 1, true)) > -1)
            {
                // The next non-whitespace character after the word decides: before '(' or '[' the
                // word is used as a call or an index, e.g. "TRUE(x)" or "NULL[0]", and is kept.
                switch (StringHelperFunctions.CharAtIgnoringWhitespace(text, loc + search.Length))
                {
                    case '(':
                    {
                        // continue here goes to the next while iteration, while break in the
                        // default case only leaves the switch; both paths search again from loc +
                        // 1.
                        continue;
                    }
                    case '[':
                    {
                        continue;
                    }
                    default:
                    {
                        // Remove with a replacement swaps the search.Length characters at loc for
                        // the replacement text.
                        text = StringHelperFunctions.Remove(text, loc,
                            search.Length, replacement);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles each "[[...]]" in the line: deprecated becomes System.Obsolete for C# and VB, an
        /// assert attribute becomes an assert statement, contract attributes are dropped with their
        /// own log entry, and any other attribute is removed with the CPlusAttributesIgnored
        /// message. With moveToStart, an attribute that follows other code is first moved to the
        /// start of the line.
        /// </summary>
        private static void ConvertBracketAttributes(ref string text, bool moveToStart)
        {
            int found = -1;
            // IndexOfCode searches from one past the previous find, so each pass looks for the
            // next "[[".
            while ((found = text.IndexOfCode("[[", found + 1, true)) > -1)
            {
                // Cancellation returns at once, leaving only the attributes handled so far
                // converted.
                if (AppCore.IsCancelled)
                {
                    return;
                }

                // endAttribute is used as the index of the last character of the whole attribute,
                // so 1 + endAttribute - found is its full length; when it is -1 the attribute is
                // left alone.
                int endAttribute = StringHelperFunctions.IndexOfSpecific(text, found);
                if (endAttribute > -1)
                {
                    bool addedCode = false;

                    // Moved only when non-whitespace text precedes the attribute. E.g. "int x
                    // [[maybe_unused]] = 0;" becomes "[[maybe_unused]]int x = 0;" once double
                    // spaces are collapsed.
                    if (moveToStart && found > 0 && !string.IsNullOrWhiteSpace(
                        text.Substring(0, found)))
                    {
                        string attribute = text.Substring(found, 1 + endAttribute - found);
                        text = text.Remove(found, attribute.Length);
                        text = text.BeforeFirstCharIgnoringWhitespace() + attribute + text.TrimStart();
                        StringHelperFunctions.RemoveDoubleSpaces(ref text);
                        // The first '[' in the line is now the moved attribute, since it sits
                        // right after the leading whitespace, so found and endAttribute are taken
                        // again from it.
                        found = text.IndexOf('[');
                        endAttribute = StringHelperFunctions.IndexOfSpecific(text, found);
                    }
                    // found + 1 is the inner '['; the text between it and its partner is the
                    // attribute list, e.g. "deprecated" for "[[deprecated]]".
                    int firstOpenBracket = found + 1;

                    int firstCloseBracket = StringHelperFunctions.IndexOfSpecific(text, firstOpenBracket);
                    // Lines starting with "namespace " skip the conversions, so their attributes
                    // fall through to the generic removal below.
                    if (firstCloseBracket > -1 &&
                        !text.HasWordAt(0, "namespace ", true, true))
                    {
                        string attrs = StringHelperFunctions.Substring(text,
                            firstOpenBracket, firstCloseBracket);

                        // For [[deprecated("old")]] the message is the text inside the parentheses
                        // with its quotes; C# gets [System.Obsolete("old")] and VB a bare
                        // [System.Obsolete].
                        if (attrs.StartsWith("deprecated("))
                        {
                            int openParen = attrs.IndexOf('(');
                            int closeParen = StringHelperFunctions.IndexOfSpecific(attrs, openParen);

                            if (closeParen > -1)
                            {
                                string message = StringHelperFunctions.Substring(attrs,
                                    openParen, closeParen);

                                // For any other target the text keeps the attribute, but addedCode
                                // is still set, so the generic removal does not run.
                                if (ProgramConstants.ToCSharp)
                                {
                                    text = StringHelperFunctions.Remove(text, found,
                                    1 + endAttribute - found, "[System.Obsolete(" + message + ")]");
                                }
                                else if (ProgramConstants.ToVB)
                                {
                                    text = StringHelperFunctions.Remove(text, found,
                                    1 + endAttribute - found, "[System.Obsolete]");
                                }

                                addedCode = true;
                            }
                        }
                        else if (attrs == "deprecated")
                        {
                            // A bare deprecated attribute becomes [System.Obsolete] whatever the
                            // target.
                            text = StringHelperFunctions.Remove(text, found,
                            1 + endAttribute - found, "[System.Obsolete]");

                            addedCode = true;
                        }
                        else if (attrs.StartsWith("assert:") || attrs.StartsWith("assert "))
                        {
                            // The whole line is replaced by its indentation plus
                            // "assert(condition);", e.g. "[[assert: x > 0]]" gives "assert(x >
                            // 0);", and other text on the line is dropped. The form "assert "
                            // without a colon finds no ':' and falls through to the generic
                            // removal.
                            int index = attrs.IndexOf(':');

                            if (index > -1)
                            {
                                string condition = attrs.Substring(index + 1).Trim();

                                text = text.BeforeFirstCharIgnoringWhitespace() +
                                "assert(" + condition + ");";

                                addedCode = true;
                            }
                        }
                        else if (attrs.StartsWith("expects:") || attrs.StartsWith("expects ") ||
                            attrs.StartsWith("ensures:") || attrs.StartsWith("ensures "))
                        {
                            // Contract attributes have no equivalent in the output; they are
                            // removed and logged with their own message.
                            ErrorMessages.Log(ConversionErrorMessages.ContractAttributesNotConverted);
                            text = text.Remove(found, 1 + endAttribute - found);
                            addedCode = true;
                        }
                    }

                    // Any attribute not handled above is removed together with one preceding
                    // space, or one leading space when it was at the start, so no double space
                    // remains.
                    if (!addedCode)
                    {
                        ErrorMessages.Log(ConversionErrorMessages.CPlusAttributesIgnored);
                        text = text.Remove(found, 1 + endAttribute - found);

                        if (found > 0)
                        {
                            if (text[found - 1] == ' ')
                            {
                                text = text.Remove(found - 1, 1);
                            }
                        }
                        else if (text.Length > 0 && text[0] == ' ')
                        {
                            text = text.Remove(0, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each file whose "export module M;" names M without ':' and is accepted by
        /// IsSimpleCsVariable is treated as the primary module. Partition files named by its
        /// "export import :P;" and "import :P;" lines are appended to it, and then files declaring
        /// "module M;", each without its module declaration. newFiles maps M to the merged text. In
        /// files, the primary's entry gets the merged text and every merged file's entry becomes
        /// "ignore".
        /// </summary>
        public static void SplitExportModules(Dictionary<string, string> files,
          out Dictionary<string, string> newFiles)
        {
            newFiles = new Dictionary<string, string>();
            // modified collects every change, so files is only written after the enumeration of
            // its keys has finished.
            Dictionary<string, string> modified = new Dictionary<string, string>();

            foreach (string fileName in files.Keys)
            {
                string content = files[fileName];
                // Only the first "export module " in a file is examined.
                int exportModuleIndex = content.IndexOf("export module ");

                if (exportModuleIndex > -1)
                {
                    int start = exportModuleIndex + "export module ".Length;
                    int end = content.IndexOf(';', start);

                    if (end > -1)
                    {
                        string moduleName = content.Substring(start, end - start).Trim();

                        // Names containing ':' declare partitions and get no entry of their own in
                        // newFiles.
                        if (moduleName.Contains(':') == false && moduleName.IsSimpleCsVariable())
                        {
                            //This is the main module with partitions.
                            content = content.Replace("export import:", "export import :");
                            // "export import:P;" was just normalised to "export import :P;", so
                            // one search pattern finds both spellings.
                            int exportImportIndex = -1;

                            //Ensure separate partitions are separate files.
                            while ((exportImportIndex = content.IndexOf("export import :",
                                exportImportIndex + 1)) > -1)
                            {
                                // partName is the text between ':' and the next ';', e.g. "Shapes"
                                // from "export import :Shapes;".
                                int partStart = content.IndexOf(':', exportImportIndex) + 1;
                                int partEnd = content.IndexOf(';', partStart);
                                string partName = content.Substring(partStart, partEnd - partStart).Trim();

                                if (partName.IsSimpleCsVariable())
                                {
                                    // The first other file not yet merged whose text holds "export
                                    // module M:P" followed by ';' is appended, and the search for
                                    // this partition stops there.
                                    foreach (string otherFileName in files.Keys)
                                    {
                                        if (otherFileName != fileName)
                                        {
                                            // Files already merged are marked "ignore" in modified
                                            // and skipped, so no file is appended twice.
                                            if (!modified.ContainsKey(otherFileName) ||
                                                 modified[otherFileName] != "ignore")
                                            {
                                                string otherContent = files[otherFileName];
                                                int otherExportModuleIndex = otherContent.IndexOf(
                                                    "export module " + moduleName + ":" + partName);

                                                if (otherExportModuleIndex > -1)
                                                {
                                                    int otherStart = otherExportModuleIndex +
                                                        ("export module " + moduleName + ":" + partName).Length;

                                                    // The next non-whitespace character must be ';', so
                                                    // a search for "export module M:A" does not accept
                                                    // "export module M:AB;".
                                                    if (otherContent.CharAtIgnoringWhitespace(
                                                        otherStart) == ';')
                                                    {
                                                        // The declaration must be the first code on its
                                                        // line. Only "\r\n" counts as a line break, so when
                                                        // none precedes it, everything before it in the file
                                                        // must be whitespace. A failing file is skipped with
                                                        // continue and the next file is tried.
                                                        if (otherExportModuleIndex > 0)
                                                        {
                                                            int lastNewLine = otherContent.LastIndexOf(
                                                                "\r\n", otherExportModuleIndex);
                                                            if (lastNewLine == -1)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                                    0, otherExportModuleIndex)))
                                                                {
                                                                    //Not top of file.
                                                                    continue;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                int lineStart = lastNewLine + "\r\n".Length;

                                                                if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                                    lineStart, otherExportModuleIndex - lineStart)))
                                                                {
                                                                    //Other content on line before the module.
                                                                    continue;
                                                                }
                                                            }
                                                        }

                                                        int semicolon = otherContent.IndexOf(';', otherStart);
                                                        // Everything up to and including the declaration's
                                                        // ';' is dropped, and the rest is added after a
                                                        // blank line.
                                                        content = content + "\r\n\r\n" + otherContent.Substring(
                                                            semicolon + 1).TrimStart();

                                                        // modified always holds the latest merged text of
                                                        // the primary file.
                                                        if (modified.ContainsKey(fileName))
                                                        {
                                                            modified[fileName] = content;
                                                        }
                                                        else
                                                        {
                                                            modified.Add(fileName, content);
                                                        }

                                                        // The merged file is marked "ignore" unless it
                                                        // already has an entry; both paths end the search
                                                        // for this partition.
                                                        if (modified.ContainsKey(otherFileName))
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            modified.Add(otherFileName, "ignore");
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Normalised after the export pass. Since "export import :P;" also
                            // contains "import :", those lines are visited again, but their
                            // partition files are already marked and skipped. content grows as
                            // files are appended, so imports inside appended text are searched
                            // too.
                            content = content.Replace("import:", "import :");
                            int importIndex = -1;

                            while ((importIndex = content.IndexOf("import :",
                                importIndex + 1)) > -1)
                            {
                                int partStart = content.IndexOf(':', importIndex) + 1;
                                int partEnd = content.IndexOf(';', partStart);
                                string partName = content.Substring(partStart, partEnd - partStart).Trim();

                                if (partName.IsSimpleCsVariable())
                                {
                                    foreach (string otherFileName in files.Keys)
                                    {
                                        if (otherFileName != fileName)
                                        {
                                            if (!modified.ContainsKey(otherFileName) ||
                                                 modified[otherFileName] != "ignore")
                                            {
                                                string otherContent = files[otherFileName];
                                                // The pattern has no "export", so it accepts both
                                                // "module M:P;" and "export module M:P;".
                                                int otherExportModuleIndex = otherContent.IndexOf(
                                                    "module " + moduleName + ":" + partName);

                                                if (otherExportModuleIndex > -1)
                                                {
                                                    int otherStart = otherExportModuleIndex +
                                                        ("module " + moduleName + ":" + partName).Length;

                                                    if (otherContent.CharAtIgnoringWhitespace(
                                                        otherStart) == ';')
                                                    {
                                                        if (otherExportModuleIndex > 0)
                                                        {
                                                            int lastNewLine = otherContent.LastIndexOf(
                                                                "\r\n", otherExportModuleIndex);
                                                            if (lastNewLine == -1)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                                    0, otherExportModuleIndex)))
                                                                {
                                                                    //Not top of file.
                                                                    continue;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                int lineStart = lastNewLine + "\r\n".Length;

                                                                if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                                    lineStart, otherExportModuleIndex - lineStart)))
                                                                {
                                                                    //Other content on line before the module.
                                                                    continue;
                                                                }
                                                            }
                                                        }

                                                        int semicolon = otherContent.IndexOf(';', otherStart);

                                                        content = content + "\r\n\r\n" + otherContent.Substring(
                                                            semicolon + 1).TrimStart();

                                                        if (modified.ContainsKey(fileName))
                                                        {
                                                            modified[fileName] = content;
                                                        }
                                                        else
                                                        {
                                                            modified.Add(fileName, content);
                                                        }

                                                        if (modified.ContainsKey(otherFileName))
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            modified.Add(otherFileName, "ignore");
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Last pass: every remaining file with "module M" followed by ';' is
                            // appended, with no break, so all such files are merged in the
                            // enumeration order of files.Keys.
                            foreach (string otherFileName in files.Keys)
                            {
                                if (otherFileName != fileName)
                                {
                                    if (!modified.ContainsKey(otherFileName) ||
                                         modified[otherFileName] != "ignore")
                                    {
                                        string otherContent = files[otherFileName];
                                        int otherExportModuleIndex = otherContent.IndexOf(
                                            "module " + moduleName);

                                        if (otherExportModuleIndex > -1)
                                        {
                                            int otherStart = otherExportModuleIndex +
                                                ("module " + moduleName).Length;

                                            // The ';' check rejects "module M:P" and longer names
                                            // such as "module MX".
                                            if (otherContent.CharAtIgnoringWhitespace(
                                                otherStart) == ';')
                                            {
                                                if (otherExportModuleIndex > 0)
                                                {
                                                    int lastNewLine = otherContent.LastIndexOf(
                                                        "\r\n", otherExportModuleIndex);
                                                    if (lastNewLine == -1)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                            0, otherExportModuleIndex)))
                                                        {
                                                            //Not top of file.
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        int lineStart = lastNewLine + "\r\n".Length;

                                                        if (!string.IsNullOrWhiteSpace(otherContent.Substring(
                                                            lineStart, otherExportModuleIndex - lineStart)))
                                                        {
                                                            //Other content on line before the module.
                                                            continue;
                                                        }
                                                    }
                                                }

                                                int semicolon = otherContent.IndexOf(';', otherStart);
                                                content = content + "\r\n\r\n" + otherContent.Substring(
                                                    semicolon + 1).TrimStart();


                                                if (modified.ContainsKey(fileName))
                                                {
                                                    modified[fileName] = content;
                                                }
                                                else
                                                {
                                                    modified.Add(fileName, content);
                                                }

                                                // Here the merged file is marked only if it has no
                                                // entry yet.
                                                if (!modified.ContainsKey(otherFileName))
                                                {
                                                    modified.Add(otherFileName, "ignore");
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Dictionary.Add throws an ArgumentException if two files declare the
                            // same primary module name.
                            newFiles.Add(moduleName, content);
                        }
                    }
                }
            }

            // files now maps each merged file to "ignore" and each primary file to its combined
            // text.
            foreach (string fileName in modified.Keys)
            {
                files[fileName] = modified[fileName];
            }
        }

        //An "#ifndef"/"#define" include guard is removed entirely instead of being converted.
        public static bool IfndefDefineGuard(string text,
            List<string> transcribed, int i, ref bool commentedPart)
        {
            // Returns true when the line opens an include guard. E.g. "#ifndef FOO_H" followed by
            // "#define FOO_H", with a matching #endif that has no code after it, marks the #define
            // and #endif lines "ignore"; the #ifndef line itself is not changed here.
            string condition;

            if (text.HasWordAt(0, "#ifndef ", true, true))
            {
                // Leading whitespace is trimmed first, so the fixed-length prefix can be cut off.
                condition = text.TrimStart().Substring("#ifndef ".Length).Trim();
            }
            else if (text.Replace(" ", string.Empty).StartsWith("#if!defined("))
            {
                // All spaces are removed, so "#if !defined( FOO_H )" gives "FOO_H" once the
                // closing parenthesis is trimmed.
                condition = text.Replace(" ", string.Empty).Substring(
                    "#if!defined(".Length).TrimEnd(')').Trim();
            }
            else
            {
                // An empty condition means the line is not a guard, and false is returned.
                condition = "";
            }

            if (condition.Length > 0)
            {
                // The #define must be on the next active line.
                int nextLine = CSharpHelperFunctions.NextActiveLine(transcribed, i + 1);

                if (nextLine > -1)
                {
                    string next = transcribed[nextLine].Trim();
                    // Comments are removed, so a #define with a trailing comment still counts.
                    next = CSharpHelperFunctions.RemoveComments(next);

                    if (next.StartsWith("#define"))
                    {
                        // Tabs become spaces and runs of spaces collapse, so a tab between #define
                        // and the name still compares equal.
                        next = next.ReplaceOutsideStrings("\t", TextConstants.Space, true, true);
                        StringHelperFunctions.RemoveDoubleSpaces(ref next);

                        // isBareDefine is the exact "#define X". definesValue is "#define X
                        // value".
                        bool isBareDefine = next == "#define " + condition;
                        // E.g. "#define FOO_H 1" defines a value: the guard is still recognised,
                        // but that #define line is kept, since only a bare define is marked
                        // "ignore".
                        bool definesValue = isBareDefine == false &&
                            next.StartsWith("#define " + condition + " ");

                        if (isBareDefine || definesValue)
                        {
                            //Found #ifndef, #define matching.
                            int endIfLine = CSharpHelperFunctions.MatchingEndIf(
                                transcribed, i);

                            // commentedPart is set as soon as the pair matches, even if the #endif
                            // test below fails and false is returned.
                            commentedPart = true;

                            // The guard is removed only when the #endif directly follows the
                            // #define, no #endif exists, or no code follows the #endif.
                            if (endIfLine == (nextLine + 1) || endIfLine == -1 ||
                                !CSharpHelperFunctions.LinesHaveCodeAfter(transcribed, endIfLine + 1))
                            {
                                //Clear both lines.
                                if (endIfLine != -1)
                                {
                                    transcribed[endIfLine] = "ignore";
                                }

                                if (isBareDefine)
                                {
                                    transcribed[nextLine] = "ignore";
                                }

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Converts block comments across the whole line list, one line per pass.
        /// </summary>
        internal static void ConvertMultilineComments(List<string> lines)
        {
            // CommentCleaner runs over the lines before the line-by-line pass.
            CommentCleaner.Clean(lines);

            // multilineComment and commentOnDefineLine carry the open-comment state from one line
            // to the next through ConvertMultilineComment.
            bool multilineComment = false;
            bool commentOnDefineLine = false;
            // i starts at -1 and is incremented at the top of each pass, so a continue still moves
            // on to the next line. lines.Count is read on each pass, so lines inserted during a
            // pass are visited too.
            int i = -1;

            while (i < lines.Count - 1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }

                ErrorMessages.BeginLine();

                i++;
                int lineWhereCodeEnds = i;
                string code = lines[i];

                if (multilineComment == false)
                {
                    if (code.HasWordAt(0, CommonConverter.LineCommentStart,
                        true, true))
                    {
                        continue;
                    }
                    else if (code.Trim() == "/**/")
                    {
                        // An empty block comment alone on its line is dropped by marking the line
                        // "ignore".
                        lines[i] = "ignore";
                        continue;
                    }
                }

                // ConvertMultilineComment may insert lines after i, so the current line stays at
                // position i.
                ConvertMultilineComment(ref code,
                    lines, ref lineWhereCodeEnds,
                    ref multilineComment, ref commentOnDefineLine,
                    out bool madeReplacement);

                // TellConverter reports how many lines to skip; code is then written to lines[i]
                // at the advanced position.
                ErrorMessages.TellConverter(lines, i, out int skipLines);
                i += skipLines;
                lines[i] = code;
            }
        }

        private static void ConvertMultilineComment(ref string mainText, List<string> transcribed,
            ref int index, ref bool multilineComment, ref bool commentOnDefineLine, out bool madeSpecificConversion)
        {
            madeSpecificConversion = false;

            if (multilineComment)
            {
                int ending = mainText.IndexOf("*/");

                if (ending > -1)
                {
                    if (commentOnDefineLine)
                    {
                        mainText = "ignore";
                    }
                    else if (ProgramConstants.ToJava)
                    {
                        mainText = mainText.Remove(ending, 2);
                        mainText = "//" + mainText;
                    }
                    else if (mainText.StartsWith(commentIndentation))
                    {
                        // A line that starts with the opener's indentation gets the marker right
                        // after it, keeping any deeper indentation inside the comment; other lines
                        // get it after their own leading whitespace.
                        mainText = commentIndentation + "//Dorbevo multiline preserve" +
                            mainText.Substring(commentIndentation.Length);
                    }
                    else
                    {
                        mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                            "//Dorbevo multiline preserve" + mainText.TrimStart();
                    }

                    madeSpecificConversion = true;
                    multilineComment = false;
                    commentOnDefineLine = false;
                    return;
                }

                if (commentOnDefineLine)
                {
                    mainText = "ignore";
                }
                else if (ProgramConstants.ToJava)
                {
                    mainText = "//" + mainText;
                }
                else if (mainText.StartsWith(commentIndentation))
                {
                    mainText = commentIndentation + "//Dorbevo multiline preserve" +
                        mainText.Substring(commentIndentation.Length);
                }
                else
                {
                    mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                        "//Dorbevo multiline preserve" + mainText.TrimStart();
                }

                madeSpecificConversion = true;
                return;
            }
            else
            {
                if (mainText.IndexOfCode("/*", 0, true) == -1)
                {
                    return;
                }

                // commentIndentation is reset for each new comment. It is set again only when that
                // comment starts at the beginning of its line.
                commentIndentation = "";

                int lineCommentStart = CommonConverter.IndexOfLineComment(mainText);
                int commentStart = -1;

                while ((commentStart = mainText.IndexOfCode("/*",
                    commentStart + 1, true)) > -1)
                {
                    if (AppCore.IsCancelled)
                    {
                        return;
                    }

                    if (lineCommentStart > -1 && lineCommentStart < commentStart)
                    {
                        break;
                    }

                    bool commentStartsLine;

                    // commentStartsLine is tested at position 0 of the line, not at commentStart.
                    if (mainText.HasWordAt(0, "/*",
                        true, true))
                    {
                        commentStartsLine = true;
                    }
                    else if (mainText[commentStart - 1] == '/')
                    {
                        return;
                    }
                    else
                    {
                        commentStartsLine = false;
                    }

                    int commentEnd = mainText.IndexOf("*/", commentStart + 2);

                    if (commentEnd > -1 && commentEnd + 2 < mainText.Length &&
                        mainText.HasWordAt(commentEnd + 2, "/*", false, true))
                    {
                        commentEnd = mainText.IndexOf("*/", commentEnd + 2);
                    }

                    if (commentEnd == -1)
                    {
                        //Ending on different line if there is one.
                        multilineComment = true;
                        commentOnDefineLine = mainText.HasWordAt(0, "#define", true, true);

                        if (commentOnDefineLine)
                        {
                            mainText = mainText.Substring(0, commentStart).TrimEnd();
                            return;
                        }
                        else if (commentStartsLine)
                        {
                            if (ProgramConstants.ToJava)
                            {
                                mainText = "//" + mainText.Remove(
                                    commentStart, 2);
                            }
                            else
                            {
                                commentIndentation = mainText.BeforeFirstCharIgnoringWhitespace();
                                mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                                    "//Dorbevo multiline preserve" + mainText.TrimStart();
                                commentStart += "//Dorbevo multiline preserve".Length;
                            }

                            madeSpecificConversion = true;
                            continue;
                        }
                        else if (mainText.PrecedingCharIgnoringWhitespace(commentStart - 1) == '{')
                        {
                            //Move the comment after an opening brace to its own line.
                            int openBrace = mainText.LastIndexOf('{', commentStart);
                            string commentText = mainText.Substring(commentStart);
                            index++;

                            transcribed.Insert(index,
                                mainText.BeforeFirstCharIgnoringWhitespace() + "{");

                            index++;

                            transcribed.Insert(index,
                                mainText.BeforeFirstCharIgnoringWhitespace() +
                                commentText);

                            mainText = mainText.Substring(0, openBrace).TrimEnd();
                            multilineComment = false;
                            return;
                        }

                        if (ProgramConstants.ToJava)
                        {
                            mainText = StringHelperFunctions.Remove(mainText,
                            commentStart, 2, "//");
                        }
                        else
                        {
                            mainText = mainText.Insert(commentStart, "//Dorbevo multiline preserve");
                            commentStart += "//Dorbevo multiline preserve".Length;
                        }
                    }
                    else if (mainText.Length > commentEnd + 2 &&
                        !string.IsNullOrWhiteSpace(mainText.Substring(commentEnd + 2)))
                    {
                        //Other code later in the same line, so get rid of the comment.
                        if (commentStartsLine)
                        {
                            mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                            mainText.Substring(commentEnd + 2).Trim();
                        }
                        else
                        {
                            mainText = mainText.Substring(0, commentStart) + mainText.Substring(commentEnd + 2);
                            StringHelperFunctions.RemoveDoubleSpaces(ref mainText);
                        }
                    }
                    else if (commentStartsLine)
                    {
                        if (ProgramConstants.ToJava)
                        {
                            mainText = mainText.Remove(commentEnd, 2);
                            mainText = StringHelperFunctions.Remove(mainText, commentStart,
                            2, "//");
                        }
                        else
                        {
                            mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                                "//Dorbevo multiline preserve" + mainText.TrimStart();
                            commentStart += "//Dorbevo multiline preserve".Length;
                        }

                        madeSpecificConversion = true;
                    }
                    else
                    {
                        mainText = mainText.Remove(commentEnd, 2);
                        mainText = StringHelperFunctions.Remove(mainText, commentStart,
                            2, "//");
                    }
                }
            }
        }

        /// <summary>
        /// Converts C++ asserts into the target language's asserts.
        /// </summary>
        /// <returns>Whether converted.</returns>
        internal static bool AssertConversions(ref string mainText)
        {
            //Replaces asserts:
            if (ProgramConstants.ToVB || ProgramConstants.ToJava)
            {
                // Java and VB match a line starting with "@assert" or "ASSERT" whose next
                // non-whitespace character is '('; the offset for that check is the length of
                // whichever keyword matched.
                if ((mainText.HasWordAt(0, "@assert", true, true) || mainText.HasWordAt(0,
                    "assert".ToUpper(), true, true)) && mainText.TrimStart().CharAtIgnoringWhitespace(
                    mainText.HasWordAt(0, "@assert", true, true) ? "@assert".Length : "assert".Length) == '(')
                {
                    // openParen is the first '(' in the line, the one after the keyword.
                    int openParen = mainText.IndexOf('(');
                    int closeParen = StringHelperFunctions.IndexOfSpecific(mainText, openParen);

                    // closeParen must be the second-to-last character, so the line is exactly the
                    // call plus one trailing character such as ';'. "ASSERT(x); // c" is left
                    // alone.
                    if (closeParen > -1 && closeParen == mainText.Length - 2)
                    {
                        string inParen = StringHelperFunctions.Substring(mainText,
                            openParen, closeParen);

                        // Only single-argument calls convert: "ASSERT(x > 0);" becomes "assert x >
                        // 0;", while "ASSERT(x, msg);" has two arguments and false is returned.
                        if (inParen.Length > 0 && CommonConverter.GetArguments(
                            inParen, ',', false).Count == 1)
                        {
                            mainText = mainText.BeforeFirstCharIgnoringWhitespace() + "assert " +
                                inParen + ";";

                            return true;
                        }
                    }
                }
            }
            else if (mainText.HasWordAt(0, "assert", true, true) || mainText.HasWordAt(0,
                "assert".ToUpper(), true, true))
            {
                // The other targets require the same shape: "assert(x > 0);" becomes
                // "System.Diagnostics.Debug.Assert(x > 0);" with the original indentation kept.
                if (mainText.TrimStart().CharAtIgnoringWhitespace("assert".Length) == '(')
                {
                    int openParen = mainText.IndexOf('(');
                    int closeParen = StringHelperFunctions.IndexOfSpecific(mainText, openParen);

                    if (closeParen > -1 && closeParen == mainText.Length - 2)
                    {
                        string inParen = StringHelperFunctions.Substring(mainText,
                            openParen, closeParen);

                        if (inParen.Length > 0 && CommonConverter.GetArguments(
                            inParen, ',', false).Count == 1)
                        {
                            mainText = mainText.BeforeFirstCharIgnoringWhitespace() +
                                "System.Diagnostics.Debug.Assert(" +
                                inParen + ");";

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns each C++ raw string, R then a quote, delimiter and '(', into a quoted literal
        /// wrapped by RawStringOpenTag and RawStringCloseTag. Backslashes and double quotes inside
        /// are replaced by RawStringBackslash and RawStringDoubleQuote. A literal that does not
        /// close on this line absorbs following lines, joined with RawStringStringLiteralLineJoin,
        /// and each absorbed line is marked "ignore".
        /// </summary>
        private static void RawStrings(ref string mainText, List<string> transcribed,
            int index)
        {
            // nextLine is the first line not yet absorbed. After a multi-line literal it moves
            // past the line holding the close, so a second literal on the merged line continues
            // from there.
            int nextLine = index + 1;
            // -2 makes the first search, at next + 2, start at index 0.
            int next = -2;

            while ((next = mainText.IndexOfIgnoringComments("R\"", next + 2, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }

                // Removing the 'R' leaves next on the opening quote; e.g. s = R"x(a"b)x"; becomes
                // s = "x(a"b)x"; at this step.
                mainText = mainText.Remove(next, 1);
                int openParen = mainText.IndexOf('(', next);

                // Without a '(' the method returns, with the 'R' already removed.
                if (openParen == -1)
                {
                    return;
                }

                string delimiter;
                // With an empty delimiter, as in R"(text)", only the '(' is removed.
                if (openParen == next + 1)
                {
                    delimiter = "";
                    mainText = mainText.Remove(openParen, 1);
                }
                else
                {
                    // The delimiter is the text between the quote and '(', "x" in the example. The
                    // delimiter and '(' are removed, leaving s = "a"b)x";.
                    delimiter = mainText.Substring(next + 1, 
                        openParen - next-1);
                    mainText = mainText.Remove(next + 1, 
                        openParen - next);
                }

                // The literal ends at ')' plus the delimiter plus a quote, so )x" in the example.
                // The open tag goes right after the opening quote.
                string closing = ")" + delimiter + "\"";
                mainText = mainText.Insert(next + 1, RawStringOpenTag);
                int closingIndex;

                if (next + 1 < mainText.Length)
                {
                    closingIndex = mainText.IndexOf(closing, next);
                }
                else
                {
                    closingIndex = -1;
                }

                if (closingIndex == -1)
                {
                    // Each following line is appended with the join text and marked "ignore". The
                    // close is only searched in the newly appended part, from 1 + previousEnd +
                    // the join length. If no line closes the literal, all remaining lines are
                    // absorbed and closingIndex stays -1.
                    for (int i = nextLine; i < transcribed.Count; i++)
                    {
                        int previousEnd = mainText.Length - 1;

                        mainText = mainText + RawStringStringLiteralLineJoin +
                            transcribed[i];

                        transcribed[i] = "ignore";

                        closingIndex = mainText.IndexOf(closing,
                            1 + previousEnd +
                            RawStringStringLiteralLineJoin.Length);

                        if (closingIndex > -1)
                        {
                            nextLine = i + 1;
                            break;
                        }
                    }
                }

                if (closingIndex > -1)
                {
                    // closing.Length - 1 characters are removed, so ')' and the delimiter go but
                    // the final quote stays; the close tag then sits just before that quote.
                    mainText = mainText.Remove(closingIndex, closing.Length - 1);

                    mainText = mainText.Insert(closingIndex, RawStringCloseTag);
                    // closingIndex now points at the kept closing quote. Both escaping loops below
                    // stop there, so text after the literal is not touched.
                    closingIndex += RawStringCloseTag.Length;

                    int plusConcat = -1;

                    // Every + "" + sequence that IndexOfCode finds from the start of the line
                    // becomes a single '+'.
                    while ((plusConcat = mainText.IndexOfCode("+ \"\" +",
                        plusConcat + 1, true)) > -1)
                    {
                        if (AppCore.IsCancelled)
                        {
                            return;
                        }

                        mainText = StringHelperFunctions.Remove(mainText,
                            plusConcat, "+ \"\" +".Length, '+');

                        // Each collapse shortens the text by the pattern length minus one, so
                        // closingIndex moves back by the same amount.
                        closingIndex -= "+ \"\" +".Length - "+".Length;
                    }

                    // The search resumes at backslash + 2, so it first looks at next + 1,
                    // just past the opening quote.
                    int backslash = next - 1;

                    // Backslashes between the opening quote and closingIndex are replaced with
                    // RawStringBackslash, and after each replacement the search resumes two
                    // characters on.
                    while (backslash + 2 < mainText.Length &&
                        (backslash = mainText.IndexOf('\\',
                        backslash + 2)) > -1)
                    {
                        if (AppCore.IsCancelled)
                        {
                            return;
                        }

                        if (backslash > closingIndex)
                        {
                            break;
                        }

                        mainText = mainText.Remove(backslash, 1);
                        // closingIndex follows the closing quote through each removal and
                        // insertion, so the bound stays correct as the text grows.
                        closingIndex -= 1;

                        mainText = mainText.Insert(backslash,
                            RawStringBackslash);

                        closingIndex += RawStringBackslash.Length;
                    }

                    // quoteIndex starts on the opening quote and the search begins at the next
                    // character, so the opening quote is kept. The loop stops at closingIndex, so
                    // the closing quote is kept too. In the example, the quote between a and b is
                    // replaced by RawStringDoubleQuote.
                    int quoteIndex = next;

                    while (quoteIndex + 1 < mainText.Length &&
                        (quoteIndex = mainText.IndexOf('"', quoteIndex +
                        1)) > -1)
                    {
                        if (AppCore.IsCancelled)
                        {
                            return;
                        }

                        if (quoteIndex >= closingIndex)
                        {
                            break;
                        }

                        mainText = mainText.Remove(quoteIndex, 1);
                        closingIndex -= 1;
                        mainText = mainText.Insert(quoteIndex,
                            RawStringDoubleQuote);

                        closingIndex += RawStringDoubleQuote.Length;
                    }
                }
            }
        }
    }
