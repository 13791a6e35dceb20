/*
 * Rewrites C++ cast syntax inside one statement string into the cast form of the active target
 * language. The static constructor picks the primitive type list once, from TargetLanguage, so the
 * target must already be set when the class is first touched. ConvertCasts rewrites static_cast
 * into a parenthesized cast and then runs the pointer-cast pass over the result. The other public
 * methods are independent passes over the same ref string. Each loop rescans from one past its
 * last hit and returns early once AppCore.IsCancelled is set.
 */
using System.Collections.Generic;

internal static class CastConversion
{
    /// <summary>
    /// Type names that can appear as function-style casts such as int(x). The static constructor
    /// fills this list for the current target, and the list is never changed afterwards.
    /// </summary>
    private static readonly List<string> PrimitiveTypeNames;

    /// <summary>
    /// Runs once, on first use of the class, so the list reflects whichever target language is
    /// active at that moment.
    /// </summary>
    static CastConversion()
    {
        if (TargetLanguage.IsJava)
        {
            PrimitiveTypeNames = new List<string>(10)
            {
                "boolean",
                "byte",
                "char",
                "double",
                "float",
                "int",
                "long",
                "sbyte",
                "short",
                "String",
            };
        }
        else if (TargetLanguage.IsPython)
        {
            PrimitiveTypeNames = new List<string>(9)
            {
                "bool",
                "byte",
                "char",
                "double",
                "float",
                "int",
                "long",
                "short",
                "String",
            };
        }
        else if (TargetLanguage.IsCSharp)
        {
            PrimitiveTypeNames = new List<string>(15)
            {
    "bool",
    "byte",
    "char",
    "decimal",
    "double",
    "float",
    "int",
    "long",
    "object",
    "sbyte",
    "short",
    "string",
    "uint",
    "ulong",
    "ushort",
            };
        }
    }

    public static void ConvertCasts(ref string stmt)
    {
        // Only static_cast is converted by name here; dynamic_cast has its own method. Pointer
        // casts are converted second, over the already rewritten text.
        ConvertNamedCast(ref stmt, "static_cast");
        ConvertPointerCasts(ref stmt);
    }

    /// <summary>
    /// Turns function-style casts into C-style casts for each listed type. The first step collapses
    /// "int (" to "int(", so one whole-word search finds both spellings. The rewritten text no
    /// longer contains "int(", so the next search from startPos + 1 does not hit it again.
    /// </summary>
    public static void ConvertFunctionStyleCasts(ref string stmt)
    {
        foreach (string typeName in PrimitiveTypeNames)
        {
            stmt = TextHelper.ReplaceAll(stmt, typeName + " (", typeName + "(", true, true);
            int startPos = -1;
            while ((startPos = TextHelper.IndexOfWordInCode(stmt, typeName + "(", startPos + 1, true)) > -1)
            {
                if (AppCore.IsCancelled) return;

                string textBefore = stmt[..startPos].TrimEnd();
                // Any function< text earlier in the statement makes this hit count as part of a
                // signature, such as std::function<int(int)>, and the hit is left alone.
                if (StringExtras.ContainsText(textBefore, "std::function<") || StringExtras.ContainsText(textBefore, "function<"))
                    continue;

                int openParen = startPos + typeName.Length;
                int closeParen = Brackets.FindClosing(stmt, openParen);
                if (closeParen == -1)
                    continue;

                string parenInterior = Brackets.GetContents(stmt, openParen, closeParen);
                if (parenInterior.Length == 0)
                    continue;

                // An interior of a lone '*' is not a value operand, as in a function-pointer type,
                // so it is skipped.
                if (parenInterior == "*")
                    continue;

                // Whether new precedes the cast decides the rewrite. For string types, new is
                // dropped together with the cast. For other types, a new-expression is left
                // unchanged.
                bool isNewExpression = Words.PreviousWord(stmt, startPos - 1) == Keywords.New;

                // A string-kind type applied to a plain identifier reduces to that identifier:
                // String(name) becomes name, and new String(name) also loses its "new ".
                if (TypeHelper.GetTypeKind(typeName) == TypeKind.String && TextHelper.IsIdentifier(parenInterior))
                {
                    stmt = StringExtras.ReplaceRange(stmt, startPos, 1 + closeParen - startPos, parenInterior);

                    if (isNewExpression)
                    {
                        // ReplaceRange only changed text from startPos onwards, so new is found by
                        // searching backwards from startPos. The removal assumes exactly one space
                        // follows new.
                        int newIndex = StringExtras.LastIndexOfWord(stmt, Keywords.New, startPos);
                        stmt = stmt.Remove(newIndex, Keywords.New.Length + " ".Length);
                    }
                }
                else if (!isNewExpression)
                {
                    // Simple operands lose their own parentheses, while compound ones keep them
                    // for precedence. For example, int(x) becomes (int)x, but int(a+b) becomes
                    // (int)(a+b).
                    if (!CodeHelper.IsCompoundExpression(parenInterior))
                    {
                        // The close paren is removed before the open one, so openParen stays a
                        // valid index. For the same reason ")" is inserted before "(": inserting
                        // at startPos first would shift openParen by one.
                        stmt = stmt.Remove(closeParen, 1);
                        stmt = stmt.Remove(openParen, 1);
                    }
                    stmt = stmt.Insert(openParen, ")");
                    stmt = stmt.Insert(startPos, "(");
                }
            }
        }
    }

    /// <summary>
    /// Drops an enum-name cast in front of a parenthesized qualified enum value. For example,
    /// Color(Color::Red) or Color(Color.Red) becomes Color::Red. It only applies when the
    /// parentheses hold a single argument that the type repository recognises as a qualified enum
    /// value.
    /// </summary>
    public static void RemoveRedundantEnumCasts(ref string stmt)
    {
        int openParen = -1;
        while ((openParen = TextHelper.IndexOfInCode(stmt, '(', openParen + 1)) > -1)
        {
            if (AppCore.IsCancelled) return;

            int closeParen = Brackets.FindClosing(stmt, openParen);
            if (closeParen <= -1)
                continue;

            string insides = Brackets.GetContents(stmt, openParen, closeParen);
            if (insides.Length == 0)
                continue;

            if (TextHelper.SplitOutsideBrackets(insides, ',', false).Count != 1)
                continue;

            if (!Repositories.Types.IsQualifiedEnumValue(insides))
                continue;

            // Dots are turned into :: so one scope split works for both spellings. The replacement
            // text therefore always uses ::.
            insides = insides.Replace(".", "::");
            // The last separator is used, so for A::B::C the left side is A::B. That left side
            // must be the word directly before the opening parenthesis.
            int scopeIndex = StringExtras.LastIndexOfWord(insides, "::");
            if (scopeIndex == -1)
                continue;

            string leftSide = insides[..scopeIndex];

            if (TextHelper.IsPrecededBy(stmt, openParen - 1, leftSide, true, true))
            {
                // The cast name is found backwards from the parenthesis. Everything from it
                // through the closing paren is replaced by the enum value.
                int indexOfEnumCast = StringExtras.LastIndexOfWord(stmt, leftSide, openParen);
                stmt = StringExtras.ReplaceRange(stmt, indexOfEnumCast, 1 + closeParen - indexOfEnumCast, insides);
            }
        }
    }

    /// <summary>
    /// Rewrites dynamic_cast&lt;T&gt;(p) per target. C# gets "p as T". Java gets an instanceof
    /// ternary that yields null on a mismatch. Python gets an isinstance conditional that yields
    /// None. After that, comparing the result with null or 0 for inequality folds into a plain type
    /// test, and comparing for equality folds into the negated test.
    /// </summary>
    public static void ConvertDynamicCasts(ref string statement)
    {
        int startingIndex = -1;
        while ((startingIndex = TextHelper.IndexOfInCode(statement, "dynamic_cast", startingIndex + 1, true)) > -1)
        {
            if (AppCore.IsCancelled) return;

            int openAngleBracket = statement.IndexOf('<', startingIndex);
            if (openAngleBracket == -1) continue;

            int closeAngleBracket = Brackets.FindClosingAngleBracket(statement, openAngleBracket);
            if (closeAngleBracket == -1)
                continue;

            var castType = Brackets.GetContents(statement, openAngleBracket, closeAngleBracket);
            bool isPointer;
            if (castType.EndsWith('*'))
                isPointer = true;
            else
                isPointer = false;

            // The pointer flag is read before the '*' is stripped, so only pointer casts drop a
            // leading '&' from the operand: dynamic_cast<Foo*>(&obj) yields obj.
            castType = castType.TrimEnd(new char[] { ' ', '*' });
            int openParen = statement.IndexOf('(', closeAngleBracket);
            if (openParen == -1)
                continue;

            int closeParen = Brackets.FindClosing(statement, openParen);
            if (closeParen == -1)
                continue;

            string variableName = Brackets.GetContents(statement, openParen, closeParen);
            if (isPointer)
                variableName = variableName.TrimStart(new char[] { '&', ' ' });

            if (TargetLanguage.IsCSharp)
            {
                statement = StringExtras.ReplaceRange(statement, startingIndex, closeParen - startingIndex + 1, variableName + " as " + castType);
                // Null comparisons are first normalized to single-spaced form, so the exact-text
                // folds below match either spelling. For example, "p as T!=null" becomes "p as T
                // != null", which then becomes "p is T".
                statement = TextHelper.ReplaceAll(statement, " !=" + LanguageKeywords.Null, " != " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, "!=" + LanguageKeywords.Null, " != " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, variableName + " as " + castType + " != " + LanguageKeywords.Null, variableName + " is " + castType, false, true);
                statement = TextHelper.ReplaceAll(statement, variableName + " as " + castType + " != 0", variableName + " is " + castType, false, true);
                statement = TextHelper.ReplaceAll(statement, " ==" + LanguageKeywords.Null, " == " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, "==" + LanguageKeywords.Null, " == " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, variableName + " as " + castType + " == " + LanguageKeywords.Null, "!(" + variableName + " is " + castType + ")", false, true);
                statement = TextHelper.ReplaceAll(statement, variableName + " as " + castType + " == 0", "!(" + variableName + " is " + castType + ")", false, true);
            }
            else if (TargetLanguage.IsJava)
            {
                var replace = variableName + " instanceof " + castType + " ? (" + castType + ")" + variableName + " : null";
                statement = StringExtras.ReplaceRange(statement, startingIndex, closeParen - startingIndex + 1, replace);

                // Java folds the whole ternary, as emitted just above, into a bare instanceof
                // test. It does not fold the replacement if the ternary text was changed first.
                statement = TextHelper.ReplaceAll(statement, " !=" + LanguageKeywords.Null, " != " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, "!=" + LanguageKeywords.Null, " != " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, replace + " != " + LanguageKeywords.Null, variableName + " instanceof " + castType, false, true);
                statement = TextHelper.ReplaceAll(statement, replace + " != 0", variableName + " instanceof " + castType, false, true);

                statement = TextHelper.ReplaceAll(statement, " ==" + LanguageKeywords.Null, " == " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, "==" + LanguageKeywords.Null, " == " + LanguageKeywords.Null, true, true);
                statement = TextHelper.ReplaceAll(statement, replace + " == " + LanguageKeywords.Null, "!(" + variableName + " instanceof " + castType + ")", false, true);
                statement = TextHelper.ReplaceAll(statement, replace + " == 0", "!(" + variableName + " instanceof " + castType + ")", false, true);
            }
            else if (TargetLanguage.IsPython)
            {
                var replace = variableName + " if isinstance(" + variableName + ", " + castType + ") else None";
                statement = StringExtras.ReplaceRange(statement, startingIndex, closeParen - startingIndex + 1, replace);

                // Python has no spacing pass, so only single-spaced "is not None", "is None", "!=
                // 0" and "== 0" comparisons are folded into isinstance tests.
                statement = TextHelper.ReplaceAll(statement, replace + " is not None", "isinstance(" + variableName + ", " + castType + ")", false, true);
                statement = TextHelper.ReplaceAll(statement, replace + " != 0", "isinstance(" + variableName + ", " + castType + ")", false, true);

                statement = TextHelper.ReplaceAll(statement, replace + " is None", "not isinstance(" + variableName + ", " + castType + ")", false, true);
                statement = TextHelper.ReplaceAll(statement, replace + " == 0", "not isinstance(" + variableName + ", " + castType + ")", false, true);
            }
        }
    }

    /// <summary>
    /// Converts C-style casts into a bare (T) cast. A cast qualifies when its type ends in * or
    /// &amp;, or starts with const, volatile, struct or class. A dereference written in front of
    /// the cast is absorbed, so *(int*)p becomes (int)p. A parenthesis with no matching close ends
    /// the whole pass.
    /// </summary>
    private static void ConvertPointerCasts(ref string stmt)
    {
        int openDelimPos = -1;
        while ((openDelimPos = TextHelper.IndexOfInCode(stmt, '(', openDelimPos + 1)) > -1)
        {
            if (AppCore.IsCancelled) return;

            int closeDelimPos = Brackets.FindClosing(stmt, openDelimPos);

            if (closeDelimPos == -1)
                return;

            // Skips parentheses with no room for an operand after them. When the statement ends in
            // ';', at least two characters must follow the ')'. So "(T*)x;" is processed, but
            // "(T*);" is not.
            if (stmt.EndsWith(';'))
            {
                if (closeDelimPos + 3 > stmt.Length)
                    continue;
            }
            else if (closeDelimPos + 2 > stmt.Length)
            {
                continue;
            }

            var insides = Brackets.GetContents(stmt, openDelimPos, closeDelimPos);
            if (insides.Length == 0)
                continue;

            // Pointer and reference marks are stripped to get the type name. A qualifier prefix is
            // only looked for when a space remains: "const char *" becomes "const char", then
            // "char", with isCast set.
            var possibleCast = insides.TrimEnd(new char[] { '*', '&', ' ' }).TrimEnd();
            bool isCast = false;
            if (possibleCast.IndexOf(' ') > -1)
            {
                if (StringExtras.StartsWithText(possibleCast, LanguageKeywords.Const + " "))
                {
                    possibleCast = possibleCast[(LanguageKeywords.Const.Length + 1)..];
                    isCast = true;
                }
                else if (StringExtras.StartsWithText(possibleCast, LanguageKeywords.Volatile + " "))
                {
                    possibleCast = possibleCast[(LanguageKeywords.Volatile.Length + 1)..];
                    isCast = true;
                }
                else if (StringExtras.StartsWithText(possibleCast, LanguageKeywords.Struct + " "))
                {
                    possibleCast = possibleCast[(LanguageKeywords.Struct.Length + 1)..];
                    isCast = true;
                }
                else if (StringExtras.StartsWithText(possibleCast, LanguageKeywords.Class + " "))
                {
                    possibleCast = possibleCast[(LanguageKeywords.Class.Length + 1)..];
                    isCast = true;
                }
            }

            // Content that does not begin with a word is rejected before any cast test.
            if (Words.WordStartingAt(possibleCast, 0).Length == 0)
                continue;

            // Without a qualifier, only a trailing * or & makes the parentheses a cast, so (x) and
            // (a + b) are left untouched.
            if (!isCast && (insides.EndsWith('*') || insides.EndsWith('&')))
                isCast = true;

            if (!isCast)
                continue;

            // replaceStart widens the replaced range to the left to swallow dereference stars. The
            // pointer cast and its dereference then collapse into one value cast.
            int replaceStart = openDelimPos;
            if (openDelimPos > 0)
            {
                char before = TextHelper.NonSpaceCharBefore(stmt, openDelimPos - 1);
                if (before == '*')
                {
                    int derefIndex = stmt.LastIndexOf('*', openDelimPos - 1);
                    if (TypeNames.IsDereferenceAt(stmt, derefIndex))
                    {
                        replaceStart = derefIndex;
                        // This handles a doubly dereferenced form: "x = *(*(int*)p)" becomes "x =
                        // (int)p". The wrapper's closing paren lies after closeDelimPos, so
                        // removing it first leaves closeDelimPos valid. The outer check needs
                        // derefOpenParen - 1 > 0, so the wrapper cannot start the statement.
                        if (derefIndex > 0 && TextHelper.NonSpaceCharBefore(stmt, derefIndex - 1) == '(')
                        {
                            int derefOpenParen = stmt.LastIndexOf('(', derefIndex);
                            if (derefOpenParen - 1 > 0 && TextHelper.NonSpaceCharBefore(stmt, derefOpenParen - 1) == '*')
                            {
                                int outerDeref = stmt.LastIndexOf('*', derefOpenParen - 1);
                                if (TypeNames.IsDereferenceAt(stmt, outerDeref))
                                {
                                    int derefCloseParen = Brackets.FindClosing(stmt, derefOpenParen);
                                    if (derefCloseParen > -1)
                                    {
                                        replaceStart = outerDeref;
                                        stmt = stmt.Remove(derefCloseParen, 1);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (before == '(')
                {
                    // Same collapse without an inner star: "x = *((int*)p)" becomes "x = (int)p".
                    int derefOpenParen = stmt.LastIndexOf('(', openDelimPos - 1);
                    if (derefOpenParen - 1 > 0 && TextHelper.NonSpaceCharBefore(stmt, derefOpenParen - 1) == '*')
                    {
                        int outerDeref = stmt.LastIndexOf('*', derefOpenParen - 1);
                        if (TypeNames.IsDereferenceAt(stmt, outerDeref))
                        {
                            int derefCloseParen = Brackets.FindClosing(stmt, derefOpenParen);
                            if (derefCloseParen > -1)
                            {
                                replaceStart = outerDeref;
                                stmt = stmt.Remove(derefCloseParen, 1);
                            }
                        }
                    }
                }
            }

            // Pointers to types that TypeNames treats as character types become string casts. For
            // example, (char*)buf becomes (String)buf for Java and (string)buf for C# and Python.
            if (insides.EndsWith('*') && TypeNames.IsCharacterType(possibleCast))
            {
                if (TargetLanguage.IsCSharp || TargetLanguage.IsPython)
                    stmt = StringExtras.ReplaceRange(stmt, replaceStart, 1 + closeDelimPos - replaceStart, "(string)");
                else if (TargetLanguage.IsJava)
                    stmt = StringExtras.ReplaceRange(stmt, replaceStart, 1 + closeDelimPos - replaceStart, "(String)");
            }
            else
            {
                // Other casts keep only the stripped type name, so (const Foo&)x becomes (Foo)x.
                stmt = StringExtras.ReplaceRange(stmt, replaceStart, 1 + closeDelimPos - replaceStart, "(" + possibleCast + ")");
            }
        }
    }

    /// <summary>
    /// Rewrites castKeyword&lt;T&gt;(expr) into (T)expr. The operand keeps its parentheses only
    /// when it is a compound expression.
    /// </summary>
    private static void ConvertNamedCast(ref string stmt, string castKeyword)
    {
        int startingIndex = -1;
        while ((startingIndex = TextHelper.IndexOfInCode(stmt, castKeyword, startingIndex + 1, true)) > -1)
        {
            if (AppCore.IsCancelled) return;

            int openAngleBracket = stmt.IndexOf('<', startingIndex);
            if (openAngleBracket == -1)
                continue;

            int closeAngleBracket = Brackets.FindClosingAngleBracket(stmt, openAngleBracket);
            if (closeAngleBracket == -1)
                continue;

            // A '(' must follow the template argument; a bare mention of castKeyword<T> is left
            // alone.
            if (TextHelper.NonSpaceCharAfter(stmt, closeAngleBracket + 1) != '(')
                continue;

            string castType = stmt[(openAngleBracket + 1)..closeAngleBracket].Trim();

            int openParen = stmt.IndexOf('(', closeAngleBracket + 1);

            // For pointer target types, an address-of on the operand is dropped:
            // static_cast<Foo*>(&obj) ends as (Foo)obj.
            if (castType.EndsWith('*') && TextHelper.NonSpaceCharAfter(stmt, openParen + 1) == '&')
            {
                int addressOfIndex = stmt.IndexOf('&', openParen);
                stmt = stmt.Remove(addressOfIndex, 1);
            }

            castType = castType.TrimEnd(new char[] { ' ', '*' });

            int closeParen = Brackets.FindClosing(stmt, openParen);
            if (closeParen == -1)
                continue;

            string castOperand = Brackets.RawContentsBetween(stmt, openParen, closeParen);

            // Leading stars and spaces are ignored when judging compoundness, so *p counts as
            // simple. The operand is rewritten before the keyword because it lies further right,
            // which keeps openParen and closeParen valid.
            if (!CodeHelper.IsCompoundExpression(castOperand.TrimStart(new char[] { '*', ' ' })))
                stmt = StringExtras.ReplaceRange(stmt, openParen, 1 + closeParen - openParen, castOperand);

            // Replaces the keyword and its angle-bracket argument with the parenthesized type. The
            // next search then starts one past this point, where the keyword no longer appears.
            stmt = StringExtras.ReplaceRange(stmt, startingIndex, closeAngleBracket - startingIndex + 1, "(" + castType + ")");
        }
    }
}
