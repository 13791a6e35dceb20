/*
 * Reshapes C++ array declarations and new-expressions for the target language, and infers whether
 * a variable is used as an array. MoveAllocationFromSizeInit cuts the bracket group that precedes
 * any '=' and returns both its text and a length-free copy. ConvertInitializationListIfNeeded
 * rewrites new T[...] forms: it removes the temporary null-array wrapper, turns pointer stars into
 * extra "[]" groups, and routes single sized allocations through an ArrayHelper call.
 * IsUsedAsArray scans later statements for evidence and reports a rank where one can be read off.
 */
using System.Collections.Generic;

// This class is for statements involving sized arrays and initialization lists.
internal static class SizedArrays
{
    /// <summary>
    /// Placeholder identifier that ConvertInitializationListIfNeeded finds by whole-word search and
    /// removes together with its wrapping parentheses.
    /// </summary>
    public const string NullArrayReplacement = "DorbevoTempNullArray";

    /// <summary>
    /// Produces one bracket pair fewer than numDims, so 3 gives "[][]" and 1 gives "".
    /// </summary>
    public static string BuildAllocation(int numDims)
    {
        return TextHelper.Repeat(numDims - 1, "[]");
    }

    /// <summary>
    /// Keeps only brackets and commas, so "[3][n+1]" becomes "[][]" and "[3,4]" becomes "[,]".
    /// Scanning from the end keeps the indices of characters not yet visited valid while characters
    /// are removed.
    /// </summary>
    private static string GetAllocationWithoutLengths(string alloc)
    {
        string result = alloc;
        for (int i = result.Length - 1; i >= 0; i--)
        {
            switch (result[i])
            {
                case '[':
                case ']':
                case ',':
                    break;
                default:
                    result = result.Remove(i, 1);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Cuts the last bracket group before the first code '=' out of stmt. If there is no '=', it
    /// uses the last group in the statement. For example, "int a[3] = {1,2,3}" leaves "int a =
    /// {1,2,3}", with cSharpAlloc "[3]" and emptyAlloc "[]". Both outputs stay empty when nothing
    /// is cut.
    /// </summary>
    public static void MoveAllocationFromSizeInit(ref string stmt, out string cSharpAlloc, out string emptyAlloc)
    {
        cSharpAlloc = "";
        emptyAlloc = "";
        int posEquals = TextHelper.IndexOfInCode(stmt, '=', 0);
        int lastCloseBracket;
        if (posEquals == -1)
        {
            lastCloseBracket = stmt.LastIndexOf(']');
        }
        else
        {
            // Searching backwards from the '=' ignores any brackets inside the initializer.
            lastCloseBracket = stmt.LastIndexOf(']', posEquals);
        }
        if (lastCloseBracket == -1) return;
        // A bracket inside round or angle brackets belongs to a call or template argument rather
        // than the declarator, so the statement is left unchanged.
        if (Brackets.IsWithin(stmt, lastCloseBracket, BracketScope.Round)) return;
        if (Brackets.IsWithin(stmt, lastCloseBracket, BracketScope.Angle)) return;
        int openingBracketPos = Brackets.IndexOfAllocationStart(stmt, lastCloseBracket);
        if (openingBracketPos == -1) return;

        int len = 1 + lastCloseBracket - openingBracketPos;
        string allocation = stmt.Substring(openingBracketPos, len);
        emptyAlloc = GetAllocationWithoutLengths(allocation);
        // A group with no lengths, such as "[]", gives an empty cSharpAlloc. Only emptyAlloc then
        // carries the shape.
        if (StringExtras.Normalize(allocation) == StringExtras.Normalize(emptyAlloc))
            cSharpAlloc = ""; // it's already C#, so no need to move and duplicate the allocation.
        else
            cSharpAlloc = allocation;
        stmt = stmt.Remove(openingBracketPos, len);
        TextHelper.TrimTrailingWhitespace(ref stmt);
    }

    /// <summary>
    /// Handles each '[' that does not directly follow ']', so only the first group of a
    /// multi-dimensional allocation is examined. It only changes anything when the type word before
    /// the bracket is preceded by new. The loop condition requires a position above 0, so a '[' at
    /// the very start is never examined.
    /// </summary>
    public static void ConvertInitializationListIfNeeded(ref string stmt)
    {
        int startPos = -1;
        while ((startPos = TextHelper.IndexOfInCode(stmt, '[', startPos + 1)) > 0)
        {
            if (AppCore.IsCancelled) return;

            int endPos = Brackets.FindClosing(stmt, startPos);
            if (endPos == -1) return;

            if (TextHelper.NonSpaceCharBefore(stmt, startPos - 1) == ']') continue;

            int numExtraDimensions = 0;
            // Each removed star adds one dimension and moves startPos and endPos left by one, so
            // they keep pointing at the same brackets. For example, new int**[n] gives
            // numExtraDimensions 2.
            while (TextHelper.NonSpaceCharBefore(stmt, startPos - 1) == '*')
            {
                numExtraDimensions++;

                int posAsterisk = stmt.LastIndexOf('*', startPos - 1);
                stmt = stmt.Remove(posAsterisk, 1);
                startPos--;
                endPos--;
            }

            string typeString;
            string genericArguments;
            // When the text before the bracket ends in '>', the type word is the one before the
            // matching '<'. The generic argument text is kept separately, so it can be converted
            // as a type too.
            if (TextHelper.NonSpaceCharBefore(stmt, startPos - 1) == '>')
            {
                int positionAngleBracket = stmt.LastIndexOf('>', startPos - 1);
                int openAngle = Brackets.FindOpeningAngleBracket(stmt, positionAngleBracket);
                if (openAngle == -1) return;

                typeString = Words.WordEndingAt(stmt, openAngle - 1);
                genericArguments = stmt.Substring(openAngle, 1 + positionAngleBracket - openAngle);
            }
            else
            {
                typeString = Words.WordEndingAt(stmt, startPos - 1);
                genericArguments = "";
            }
            if (typeString.Length == 0) return;

            int typeStringPos = StringExtras.LastIndexOfWord(stmt, typeString, startPos);

            if (TextHelper.IsPrecededBy(stmt, typeStringPos - 1, Keywords.New + " ", false, true))
            {
                int newKeywordPos = StringExtras.LastIndexOfWord(stmt, Keywords.New, typeStringPos);
                // This marker wraps a new-expression as "DorbevoTempNullArray(new ...)". Its
                // closing paren is removed first, while newKeywordPos - 1 still points at its
                // opening paren. The marker text comes out after that.
                if (TextHelper.IsPrecededBy(stmt, newKeywordPos - 1, NullArrayReplacement + "(", false, true))
                {
                    // remove the temporary null-array wrapper
                    int openParen = newKeywordPos - 1;
                    int closeParen = Brackets.FindClosing(stmt, openParen);
                    stmt = stmt.Remove(closeParen, 1);

                    int posTempNull = StringExtras.LastIndexOfWord(stmt, NullArrayReplacement, newKeywordPos - 1);
                    stmt = stmt.Remove(posTempNull, (NullArrayReplacement + "(").Length);
                }
                else if (numExtraDimensions == 0)
                {
                    // Only a plain, single-dimension new T[...] whose type is not special is
                    // rewritten. The whole new-expression is replaced by a call to the ArrayHelper
                    // method built for T plus its generic arguments, and the bracket contents are
                    // passed as arguments. The helper class is registered as required first. Empty
                    // brackets are left unchanged.
                    if (endPos == Brackets.FindClosingSquareBracket(stmt, startPos))
                    {
                        TypeHelper.GetTypeKind(typeString);
                        if (!TypeNames.IsSpecialType(typeString))
                        {
                            int openSq = stmt.IndexOf('[', newKeywordPos);
                            int closeSq = Brackets.FindClosing(stmt, openSq);
                            string initializations = Brackets.GetContents(stmt, openSq, closeSq);
                            if (initializations.Length != 0)
                            {
                                HelperClasses.Require(HelperClass.ArrayHelper);
                                TypeConversion.ConvertType(ref typeString);

                                if (genericArguments.Length > 0)
                                    TypeConversion.ConvertType(ref genericArguments);

                                ArrayHelper.AddInitializeWithDefaultType(typeString + genericArguments);
                                stmt = StringExtras.ReplaceRange(stmt, newKeywordPos, 1 + closeSq - newKeywordPos,
                                    ArrayHelper.ClassName + "." + ArrayHelper.BuildArrayInitializationMethodName(typeString + genericArguments) + "(" + initializations + ")");
                            }
                        }
                    }
                }
                else
                {
                    // Pointer arrays: the space before the bracket is removed. Then, for each star
                    // beyond the first, one "[]" is appended after the sized group, as long as
                    // that group has no commas. So new int**[n] becomes new int[n][].
                    if (stmt[startPos - 1] == ' ')
                    {
                        // remove the space that followed the typeString
                        stmt = stmt.Remove(startPos - 1, 1);
                        startPos--;
                        endPos--;
                    }

                    if (Brackets.RawContentsBetween(stmt, startPos, endPos).IndexOf(',') <= -1)
                    {
                        string allocToInsert = TextHelper.Repeat(numExtraDimensions - 1, "[]");
                        stmt = stmt.Insert(endPos + 1, allocToInsert);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides whether expr, declared at index, behaves as an array, checking evidence in a fixed
    /// order. First, a later line starting with an increment, decrement or self-add write of expr
    /// gives false. Next come the initializer (a brace list with a leading cast, new typeName[...],
    /// or a constant), later *(expr+ dereferences, later indexing, an expr=new T[...] assignment,
    /// delete[] expr, and finally range-for iterability. rankCount is left at 0 when no rank can be
    /// read.
    /// </summary>
    public static bool IsUsedAsArray(string expr, List<string> stmts, int index, string typeName, string initializer, bool isRangeForLoop, out int rankCount)
    {
        rankCount = 0;

        var possibleWrites = new List<string>(8)
        {
            expr + "++",
            "++" + expr,
            expr + "+=",
            expr + "--",
            "--" + expr,
            expr + "-=",
            expr + "=" + expr + "+",
            expr + "=" + expr + "-",
        };

        if (StatementSearch.FindLineStartingWith(stmts, possibleWrites, index + 1, false, false, out _, isRangeForLoop))
            return false;

        if (initializer.Length > 0)
        {
            int posEquals = initializer.IndexOf('=');
            if (posEquals > -1 && posEquals + 1 < initializer.Length)
            {
                if (TextHelper.NonSpaceCharAfter(initializer, posEquals + 1) == '{')
                {
                    int openCurly = initializer.IndexOf('{', posEquals + 1);
                    int closeCurly = Brackets.FindClosing(initializer, openCurly);
                    if (closeCurly > -1)
                    {
                        string initListInsides = Brackets.GetContents(initializer, openCurly, closeCurly);
                        // The rank is read from the cast type of the first list element. Commas
                        // count where present, otherwise "][" joints are counted. A first element
                        // cast to int[][] gives 2 + 1 = 3, and int[,] also gives 3.
                        if (initListInsides.Length > 0 && TypeHelper.TryRemoveLeadingCast(TextHelper.SplitOutsideBrackets(initListInsides, ',', false)[0], out _, out _, out string typeAfterCast, false, false) && typeAfterCast.Length > 0)
                        {
                            if (typeAfterCast.IndexOf(',') > -1)
                                rankCount = 2 + TextHelper.CountChar(typeAfterCast, ',');
                            else
                                rankCount = 2 + TextHelper.CountSubstring(typeAfterCast, "][");
                            return true;
                        }
                    }
                }

                // The first word after '=' picks the next test. For new, typeName followed by '['
                // counts the bracket groups. Any other expression gives rank 1 when the type
                // repository knows it as a constant.
                string possibleNewKeyword = Words.WordStartingAt(initializer.Substring(posEquals + 1), 0);
                if (possibleNewKeyword.Length > 0)
                {
                    if (possibleNewKeyword == Keywords.New)
                    {
                        int newPos = StringExtras.IndexOfWord(initializer, Keywords.New, posEquals + 1) + Keywords.New.Length;
                        string newVarTypeName = initializer.Substring(newPos).TrimStart();
                        if (StringExtras.StartsWithText(newVarTypeName, typeName + "[") || StringExtras.StartsWithText(newVarTypeName, typeName + " ["))
                        {
                            int openBracket = newVarTypeName.IndexOf('[');
                            rankCount = Brackets.CountBracketGroups(newVarTypeName, openBracket);
                            if (rankCount > 0) return true;
                        }
                    }
                    else
                    {
                        string assignedValue = CodeHelper.ExtractExpression(initializer, posEquals, ExtractionPurpose.None).Trim();
                        if (Repositories.Types.IsConstant(assignedValue))
                        {
                            rankCount = 1;
                            return true;
                        }
                    }
                }
            }
        }

        if (StatementSearch.FindLineStartingWith(stmts, "*(" + expr + "+", index + 1, false, false, out _, "", isRangeForLoop))
            return true;

        // Indexing counts as evidence only when the type is not a string, not a built-in of the
        // current target, and not a collection.
        if (TypeHelper.GetTypeKind(typeName) != TypeKind.String)
        {
            if (!TargetLanguage.IsJava || !CodeHelper.IsJavaBuiltInType(typeName))
            {
                if (!TargetLanguage.IsPython || !CodeHelper.IsPythonBuiltInType(typeName))
                {
                    if (!TargetLanguage.IsCSharp || !CodeHelper.IsCSharpBuiltInType(typeName))
                    {
                        if (!IsCollectionType(typeName))
                        {
                            var foundLines = new List<string>();
                            StatementSearch.CollectLinesStartingWith(stmts, expr + "[", index + 1, false, false, foundLines);
                            StatementSearch.CollectLinesStartingWith(stmts, expr + " [", index + 1, false, false, foundLines);

                            foreach (string s in foundLines)
                            {
                                int posOfBeginningBetweenExpr = TextHelper.IndexOfInCode(s, expr + "[", 0, true);
                                if (posOfBeginningBetweenExpr == -1)
                                    posOfBeginningBetweenExpr = TextHelper.IndexOfInCode(s, expr + " [", 0, true);

                                int openBr = s.IndexOf('[', posOfBeginningBetweenExpr);
                                int closeBr = Brackets.FindClosing(s, openBr);
                                // An unbalanced bracket in any found line ends the whole check
                                // with false.
                                if (closeBr == -1) return false;
                                // An element that is assigned new T[...] or new T*... marks an
                                // outer jagged level, so that line is skipped rather than counted.
                                // Among the other lines, the widest bracket run sets rankCount.
                                if (TextHelper.NonSpaceCharAfter(s, closeBr + 1) == '=')
                                {
                                    int posSecondEquals = s.IndexOf('=', closeBr + 1);

                                    if (TextHelper.StartsWithAt(s, posSecondEquals, "= " + Keywords.New, false, true) || TextHelper.StartsWithAt(s, posSecondEquals, "=" + Keywords.New, false, true))
                                    {
                                        int posNew = StringExtras.IndexOfWord(s, Keywords.New, posSecondEquals + 1) + Keywords.New.Length;
                                        string newVarTypeName = Words.WordStartingAt(s.Substring(posNew), 0);
                                        if (newVarTypeName.Length > 0)
                                        {
                                            int posNewVarTypeName = StringExtras.IndexOfWord(s, newVarTypeName, posNew);
                                            char afterNewVarTypeName = TextHelper.NonSpaceCharAfter(s, posNewVarTypeName + newVarTypeName.Length);
                                            if (afterNewVarTypeName == '[' || afterNewVarTypeName == '*')
                                                continue;
                                        }
                                    }
                                }
                                int currRankCount = Brackets.CountBracketGroups(s, openBr);
                                if (currRankCount > rankCount)
                                    rankCount = currRankCount;
                            }
                            if (rankCount > 0) return true;
                        }
                    }
                }
            }
        }

        string newAllocAssign = expr + "=" + Keywords.New;
        // Unlike the searches above, this one starts at index itself, so the declaration line can
        // match.
        if (StatementSearch.FindLineStartingWith(stmts, newAllocAssign, index, false, false, out int lineWithEqNewPos, "", isRangeForLoop))
        {
            string lineWithEqNew = stmts[lineWithEqNewPos].Trim();
            int eqPos = lineWithEqNew.IndexOf('=');
            int newPos = StringExtras.IndexOfWord(lineWithEqNew, Keywords.New, eqPos + 1) + Keywords.New.Length;
            string typeReference = Words.WordStartingAt(lineWithEqNew.Substring(newPos), 0);

            if (typeReference.Length > 0)
            {
                int typeRefPos = StringExtras.IndexOfWord(lineWithEqNew, typeReference, newPos);
                char charAfterTypeRef = TextHelper.NonSpaceCharAfter(lineWithEqNew, typeRefPos + typeReference.Length);
                if (charAfterTypeRef == '[')
                {
                    int assignPos = TextHelper.IndexOfText(StringExtras.Normalize(lineWithEqNew), newAllocAssign, 0, true);
                    if (assignPos > -1)
                    {
                        int openBracket = lineWithEqNew.IndexOf('[', assignPos);
                        rankCount = Brackets.CountBracketGroups(lineWithEqNew, openBracket);
                        if (rankCount > 0) return true;
                    }
                }
                else if (charAfterTypeRef == '*')
                {
                    // For new T**[n], offset counts the stars (2) and the bracket groups add to
                    // it, so rankCount is 2 + 1 = 3.
                    int foundAsterisk = lineWithEqNew.IndexOf('*', typeRefPos + typeReference.Length);
                    int offset = TextHelper.IndexOfFirstOtherThan(lineWithEqNew.Substring(foundAsterisk), '*', 0);
                    if (TextHelper.NonSpaceCharAfter(lineWithEqNew, foundAsterisk + offset) == '[')
                    {
                        int possibleOpenBracket = lineWithEqNew.IndexOf('[', foundAsterisk + offset);
                        int possibleRankCount = Brackets.CountBracketGroups(lineWithEqNew, possibleOpenBracket);
                        if (possibleRankCount > 0)
                        {
                            rankCount = offset + possibleRankCount;
                            return true;
                        }
                    }
                }
            }
        }

        // A later delete[] of expr implies a one-dimensional array.
        if (StatementSearch.FindLineStartingWith(stmts, "delete[]" + expr, index + 1, false, true, out _, "", isRangeForLoop))
        {
            rankCount = 1;
            return true;
        }

        // A range-for over an iterable expr returns true but leaves rankCount at 0.
        if (isRangeForLoop && RangeLoops.IsIterable(expr))
            return true;

        return false;
    }

    /// <summary>
    /// Takes the first later statement that starts with "delete ", reads the deleted name from it,
    /// and runs IsUsedAsArray for that name from index. The type and initializer are passed empty,
    /// so only evidence from other statements can apply.
    /// </summary>
    public static bool IsDeletedVariableUsedAsArray(List<string> stmts, int index)
    {
        if (StatementSearch.FindStatementStartingWith(stmts, Keywords.Delete + " ", index + 1, false, true, out int deleteLineIndex, "", false))
        {
            // "delete buf;" yields buf. The whole-word check rejects names with member access or
            // other extra text.
            string deletedName = stmts[deleteLineIndex].Trim().Substring(Keywords.Delete.Length + 1).TrimEnd(';');
            if (Words.IsWholeWord(deletedName) && IsUsedAsArray(deletedName, stmts, index, "", "", false, out _))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Types the repository does not know count as non-collections.
    /// </summary>
    private static bool IsCollectionType(string typeName)
    {
        TypeEntry entry = Repositories.Types.FindType(typeName);
        return entry != null && entry.IsCollection;
    }
}
