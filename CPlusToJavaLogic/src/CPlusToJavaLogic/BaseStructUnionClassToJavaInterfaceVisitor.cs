/*
 * Converts C++ enum declarations, one line at a time, into Java enum syntax. ProcessEnumHeader
 * rewrites the header: it drops export, sets access, collapses enum class and enum struct, splits
 * off an underlying type and names anonymous enums, then pushes an EnumBlock entry.
 * ProcessEnumBodyLine turns each enumerator into a Java constant, adding a constructor argument
 * once values are explicit. FinishEnum passes the body and the collected name, underlying type and
 * explicit-value flag to ConvertedClassCode and resets them. Because the fields carry state
 * between these calls, one enum must be handled at a time, in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic;

internal sealed class BaseStructUnionClassToJavaInterfaceVisitor {
    private bool _hasExplicitValues;
    /// <summary>
    /// MemberwiseClone gives a shallow copy; every field is a string or a bool, so the copy's enum
    /// state changes independently of this instance.
    /// </summary>
    public BaseStructUnionClassToJavaInterfaceVisitor Copy => (BaseStructUnionClassToJavaInterfaceVisitor)MemberwiseClone();

    /// <summary>
    /// _lastValue holds the value text of the previous enumerator, so that an enumerator without
    /// '=' can be numbered from it.
    /// </summary>
    private string _enumName = "";
    private string _underlyingType = "";
    private string _lastValue = "";

    /// <summary>
    /// Call this after the header and all body lines of one enum, because it reads the name,
    /// underlying type and flag they collected; afterwards all four fields are back to their
    /// initial values.
    /// </summary>
    public void FinishEnum(string enumBody, StringBuilder output) {
        ConvertedClassCode.AppendEnumValueMembers(output, enumBody, _enumName, _underlyingType, _hasExplicitValues);
        _enumName = "";
        _hasExplicitValues = false;
        _lastValue = "";
        _underlyingType = ""; //reset for multiple classes in the same output file
    }

    public void ProcessEnumHeader(ref string line, ConversionHelpersClasses helpers, Stack<string> originStack, ref string originComment) {
        // Value tracking is cleared here too, so numbering never continues from an earlier enum.
        _hasExplicitValues = false;
        _lastValue = "";

        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "export ", true, true)) {
            line = ConversionHelperMethods.ReplaceInCode(line, "export ", "", false, true);
        }

        // With the Default setting, only a missing access modifier is supplied: the line becomes
        // its leading whitespace, then PublicKeyword, then the trimmed text. Otherwise
        // InsertAggregateTypeSpec applies the nested-type modifiers.
        if (ConversionSettings.Instance.OpenTypeCount == EnumConversionStyle.Default) {
            if (ConvertedClassCode.StartsWithAccessModifier(line) == false) {
                line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.PublicKeyword + " " + line.Trim();
            }
        } else {
            TypeConverterBase.InsertAggregateTypeSpec(ref line, helpers.NestedTypeModifiers, ConversionSettings.Instance.HasExplicitAccess, false);
        }

        // Both scoped forms collapse to the plain enum keyword, since Java has one enum form; text
        // inside literals is left alone.
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.EnumKeyword + " " + KeywordReplacements.ClassKeyword, KeywordReplacements.EnumKeyword, false, true);
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.EnumKeyword + " " + KeywordReplacements.StructKeyword, KeywordReplacements.EnumKeyword, false, true);

        // The last colon outside "::" separates the underlying type, e.g. "enum Color : std::uint8_t"
        // gives _underlyingType "std::uint8_t" and leaves "enum Color".
        if (line.IndexOf(':') > -1) {
            // Replacing "::" with two spaces keeps the length unchanged, so the index found here
            // is valid in the original line.
            int colonIndex = line.Replace("::", "  ").LastIndexOf(':');
            // Without such a colon every colon belongs to "::", so nothing is split off.
            if (colonIndex > -1) { //handle :: scope operator
                _underlyingType = line.Substring(colonIndex + 1).Trim();
                line = line.Substring(0, colonIndex).TrimEnd();
            }
        }

        _enumName = TypeNameExtractor.GetEnumName(line);
        // An unnamed enum gets a name that starts from AnonymousEnum and is made unique. A note is
        // logged, and the name is written after the enum keyword in the line.
        if (_enumName.Length == 0) {
            _enumName = "AnonymousEnum";
            IdentifierRenamer.Instance.MakeUniqueTypeName(ref _enumName);
            MessageLogger.Log(ConverterOption.EnumsMustBeNamed);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.EnumKeyword, KeywordReplacements.EnumKeyword + " " + _enumName, false, true);
        }

        // The entry uses _enumName before the renaming below; that same spelling is later passed
        // to QualifyEnumMembers and AppendEnumValueMembers.
        helpers.OpenTypeDeclarations.Push(new TypeLineStruct(DeclarationType.EnumBlock, _enumName));

        // The origin comment is set only when the option is on and originStack is not empty; it
        // names the top entry.
        if (Options.CppInputSettings.ShowOriginalFileName && originStack.Count > 0) {
            originComment = "Type originates from: " + originStack.Peek();
        }

        string renamedEnumName;
        // Only the header text is renamed; _enumName keeps the original spelling.
        if (GlobalEnumMethodRenames.TryLowerCaseNamespace(_enumName, out renamedEnumName)) {
            line = ConversionHelperMethods.ReplaceInCode(line, _enumName, renamedEnumName, false, true);
        }
    }

    public void ProcessEnumBodyLine(string line, ConversionHelpersClasses helpers, List<string> lines, int lineIndex, StringBuilder output, string comment, ref string trailingComment, out bool handled) {
        handled = false;

        // Blank lines and lines that are only "{" or "};" leave handled false, so the caller deals
        // with them.
        if (!string.IsNullOrWhiteSpace(line) && line.Trim() != "{" && line.Trim() != "};") {
            string leadingSpace = ConversionHelperMethods.LeadingWhitespaceOf(line);

            //If there is no equals sign before the comma, we can't be sure the
            //comma was used in an enumerator assignment, so check if one of the
            //following lines has an equals sign.
            bool hasEqualsSign = line.IndexOf('=') > -1;
            // The forward scan stops at the first line containing '}', so equals signs beyond the
            // enum block are not counted.
            if (!hasEqualsSign && line.EndsWith(',')) {
                for (int i = lineIndex + 1; i < lines.Count; i++) {
                    if (lines[i].TrimStart().IndexOf('}') > -1)
                        break;
                    if (lines[i].IndexOf('=') > -1) {
                        hasEqualsSign = true;
                        break;
                    }
                }
            }

            // The line comment is repeated before every enumerator written below, so a note is
            // logged and flushed into output first.
            if (comment.Length > 0) {
                MessageLogger.Log(ConverterOption.EnumLineCommentRepeated);
                MessageLogger.WritePendingNotes(output);
            }

            // If the next code line, skipping directives, starts with '}', then this line holds
            // the last enumerators, and a ';' is appended after them.
            int nextLine = LineScanner.NextCodeLineSkippingDirectives(lines, lineIndex + 1, true);
            bool needsFinalSemicolon = ConversionHelperMethods.StartsWithAtIndex(lines[nextLine], 0, '}', true);

            // Several enumerators can share one line. An empty piece, such as the one after a
            // trailing comma, is skipped but still counts for the comma rule at the end of the
            // loop.
            List<string> enumerators = ConversionHelperMethods.SplitAtTopLevel(line, ',', false);

            for (int i = 0; i < enumerators.Count; i++) {
                string enumerator = enumerators[i].Trim();
                if (enumerator.Length == 0)
                    continue;

                if (enumerator.StartsWith('[')) {
                    TypeConverterBase.ConvertParenGroupsToSquareBrackets(ref enumerator, out _);
                }

                // For an explicit value, RemoveIntegerSuffixes runs first; QualifyEnumMembers may
                // rewrite references in the value, and only then is the enumerator rebuilt as
                // name, " = ", value.
                int equalsSignIndex = enumerator.IndexOf('=');
                if (equalsSignIndex > -1) {
                    TypeReplacerTransformer.RemoveIntegerSuffixes(ref enumerator);

                    string assignedValue = enumerator.Substring(equalsSignIndex + 1);
                    string assignedValueWithUpdates = assignedValue;

                    EnumValueQualifier.QualifyEnumMembers(ref assignedValueWithUpdates, helpers.ScopeQualifier, _enumName);
                    if (assignedValueWithUpdates != assignedValue) {
                        enumerator = enumerator.Substring(0, equalsSignIndex).TrimEnd() + " = " + assignedValueWithUpdates.TrimStart();
                    }

                    // Recomputed because enumerator may have been rebuilt with " = " and the old index
                    // would be stale.
                    equalsSignIndex = enumerator.IndexOf('=');
                }

                if (comment.Length > 0) {
                    output.Append("\r\n" + leadingSpace + CommentWriter.OutputLineComment + comment);
                }

                string convertedEnumerator;
                // Worked example for the line "A, B = 5, C": hasEqualsSign is true, so A becomes
                // "A(0)", B becomes "B(5)", and C gets NextEnumeratorValue("5"). When no '='
                // appears, names are written bare.
                if (equalsSignIndex > -1) {
                    _lastValue = enumerator.Substring(equalsSignIndex + 1).TrimStart();
                    convertedEnumerator = enumerator.Substring(0, equalsSignIndex).TrimEnd() + '(' + _lastValue + ')';
                    _hasExplicitValues = true;
                } else if (hasEqualsSign && _hasExplicitValues == false) {
                    _lastValue = "0";
                    convertedEnumerator = enumerator + "(0)";
                    _hasExplicitValues = true;
                } else if (_lastValue.Length > 0) {
                    string nextValue = NumericLiteralHelper.NextEnumeratorValue(_lastValue);
                    convertedEnumerator = enumerator + '(' + nextValue + ')';
                    _lastValue = nextValue;
                } else
                    convertedEnumerator = enumerator;

                // The leading identifier is replaced when TryLowerCaseQualifiedType gives a
                // lowercase form for it.
                string type = MethodOrVarTypeOrDelegateConverter.GetIdentifierAtStart(convertedEnumerator, 0);
                string modifiedType;
                if (GlobalEnumMethodRenames.TryLowerCaseQualifiedType(type, out modifiedType)) {
                    convertedEnumerator = ConversionHelperMethods.ReplaceInCode(convertedEnumerator, type, modifiedType, false, true);
                }

                // Method references are converted only while enum renaming is active; j only fills
                // the by-ref index parameter.
                if (GlobalEnumMethodRenames.EnumRenameState != ResultState.None) {
                    int j = -1;
                    IdentifierRenamer.Instance.ConvertQualifiedMethodReferences(ref convertedEnumerator, "", null, ref j, false, false);
                    IdentifierRenamer.Instance.ConvertMethodReferencesInType(ref convertedEnumerator, _enumName);
                }

                // Every piece except the last gets a comma. So "A," splits into "A" plus an empty
                // piece and keeps its comma, while a lone "C" gets none.
                if (i < enumerators.Count - 1) {
                    output.Append("\r\n" + leadingSpace + convertedEnumerator + ',');
                }
                else {
                    output.Append("\r\n" + leadingSpace + convertedEnumerator);
                }
            }

            if (needsFinalSemicolon) {
                output.Append(';');
            }

            // The trailing comment goes after the last enumerator and any ';', and the ref
            // parameter is then cleared.
            if (trailingComment.Length > 0) {
                output.Append(" " + CommentWriter.OutputLineComment + trailingComment);
                trailingComment = "";
            }

            // handled is true only when this line was written to output.
            handled = true;
        }
    }
}
