/*
 * Rewrites one line of C++ source toward target-language text, and decides where a line should be
 * split into separate statements. ConvertCppIdioms runs a fixed chain of text rewrites on a ref
 * line, and each stage reads what the stage before it produced. ConvertDeclspecModifiers handles
 * the first __declspec(...) on a line: it turns it into an attribute prefix, records it as
 * property accessors, comments the line out, or removes it with a logged message.
 * FindStatementSplit looks at a line together with the next one and reports a split index, the
 * index of an unmatched '{', and whether the line is unfinished, all through out parameters. It
 * also keeps the caller's indent stack and line list up to date. Many of the search loops check
 * AppCore.IsCancelled so they can return at once.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static partial class CppToJavaConverter
{
    /// <summary>
    /// Works on line in place, one stage after another, and the order matters. nullptr is first
    /// spaced as " == nullptr" and only later renamed to TargetKeywords.Null, and the null-first
    /// comparison swap can only find that renamed keyword after the rename. Quick IndexOf tests for
    /// '=', '&gt;', '_', '(' and '&lt;' let lines without those characters skip whole groups of
    /// rewrites.
    /// </summary>
    private static void ConvertCppIdioms(ref string line, ref string extraText)
    {
        if (line.IndexOf('=') > -1)
        {
            // Spacing is normalized in three steps. For "x ==true", this call rewrites the
            // "==true" part and gives "x  == true" with two spaces, and the next call collapses
            // that to "x == true". So "x==true", "x ==true" and "x  == true" all end up as "x ==
            // true". The same three calls are repeated for !=, for false and for nullptr.
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "==true", " == true", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  == true", " == true", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " ==true", " == true", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "!=true", " != true", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  != true", " != true", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " !=true", " != true", true, true);
            
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "==false", " == false", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  == false", " == false", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " ==false", " == false", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "!=false", " != false", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  != false", " != false", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " !=false", " != false", true, true);
            
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "==nullptr", " == nullptr", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  == nullptr", " == nullptr", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " ==nullptr", " == nullptr", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "!=nullptr", " != nullptr", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "  != nullptr", " != nullptr", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, " !=nullptr", " != nullptr", true, true);
            
            // Comparisons of size() with 0 get single spaces on both sides. For example,
            // "v.size()==0" and "v.size() ==0" both become "v.size() == 0".
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()==0", "size() == 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size() ==0", "size() == 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()== 0", "size() == 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()!=0", "size() != 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size() !=0", "size() != 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()!= 0", "size() != 0", true, true);
        }
        
        if (line.IndexOf('>') > -1)
        {
            // The same spacing rule for "size() > 0". It only runs when the line contains a '>' at
            // all.
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()>0", "size() > 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size() >0", "size() > 0", true, true);
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "size()> 0", "size() > 0", true, true);
        }
        
        // The member-access form is removed before the bare form is replaced. This turns
        // "p.shared_from_this()" into "p". The other order would first produce "p." followed by
        // the this keyword.
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, ".shared_from_this()", "", true, true);
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "shared_from_this()", KeywordReplacements.ThisKeyword, true, true);
        
        // For each entry of SmartPointerTypes (call it Ptr), every word match followed by '<' is
        // reduced to its type argument. Ptr<Foo>(p) becomes p. Ptr<Foo> x(new Foo) becomes Foo x =
        // new Foo(). Ptr<Foo> a, b; becomes Foo *a, *b;. Ptr<Foo> with no name after it, as in
        // f(Ptr<Foo>), becomes f(Foo*). If the '>' is the last character of the line, the match is
        // left as it is.
        foreach (string factory in SmartPointerTypes)
        {
            int factoryPos = -1;
            // Each search starts one past the previous match. Because every rewrite removes the
            // entry's name from that spot, the same position is never matched twice.
            while ((factoryPos = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, factory, factoryPos + 1, true)) > -1)
            {
                // Whenever AppCore.IsCancelled is set, the method returns at once. The line keeps only
                // the rewrites already applied.
                if (AppCore.IsCancelled)
                {
                    return;
                }
                int afterName = factoryPos + factory.Length;
                if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterName) == '<')
                {
                    int openAngle = line.IndexOf('<', afterName);
                    // An unbalanced '<' (closeAngle of -1) leaves this match unchanged, and the
                    // search moves on.
                    int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);
                    if (closeAngle > -1)
                    {
                        string typeArgument = Brackets.RawContents(line, openAngle, closeAngle);
                        if (closeAngle < line.Length - 1)
                        {
                            // A '(' right after the angle list means a call form. The entry name,
                            // the angle list and both parentheses are all replaced by the text
                            // inside the parentheses.
                            if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, closeAngle + 1) == '(')
                            {
                                int openParen = line.IndexOf('(', closeAngle + 1);
                                int closeParen = Brackets.FindClosing(line, openParen);
                                if (closeParen > -1)
                                {
                                    string arguments = Brackets.RawContents(line, openParen, closeParen);
                                    line = StringSplicer.SpliceRange(line, factoryPos, 1 + closeParen - factoryPos, arguments);
                                }
                            }
                            else
                            {
                                // Otherwise the line is treated as a declaration, and the code
                                // reads the declared name that follows the '>'.
                                string identifier = Identifiers.GetQualifiedIdentifierAtStart(line, closeAngle + 1);
                                if (identifier.Length > 0)
                                {
                                    int identifierPos = ConversionHelperMethods.IndexOfOutsideLiterals(line, identifier, closeAngle + 1, true);
                                    int identifierEnd = identifierPos + identifier.Length;
                                    // A '(' after the declared name means constructor-style
                                    // initialization, as in Ptr<Foo> x(...). Any other name gets a
                                    // '*' prefix in the else branch.
                                    if (identifierEnd < line.Length - 1 && ConversionHelperMethods.NextNonWhitespaceCharacter(line, identifierEnd) == '(')
                                    {
                                        int ctorOpen = line.IndexOf('(', identifierEnd);
                                        int ctorClose = Brackets.FindClosing(line, ctorOpen);
                                        if (ctorClose > -1)
                                        {
                                            string ctorArguments = Brackets.RawContents(line, ctorOpen, ctorClose);
                                            // Only constructor arguments that begin with "new "
                                            // are rewritten into an assignment. Other arguments
                                            // keep their parentheses, so Ptr<Foo> x(p); becomes
                                            // Foo x(p);.
                                            if (ConversionHelperMethods.StartsWithAtIndex(ctorArguments, 0, "new ", false, true))
                                            {
                                                // A bare "new Foo" is given "()" just before the
                                                // constructor's closing ')'. ctorArguments and
                                                // ctorClose are moved by the same two characters, so
                                                // the splice below still ends on that ')'.
                                                if (!ctorArguments.EndsWith(')'))
                                                {
                                                    line = line.Insert(ctorClose, "()");
                                                    ctorArguments += "()";
                                                    ctorClose += "()".Length;
                                                }
                                                int newOpen = ctorArguments.IndexOf('(');
                                                int newClose = Brackets.FindClosing(ctorArguments, newOpen);
                                                // The rewrite needs the first '(' inside the
                                                // arguments to close at their last character. Any
                                                // text after the new-expression's closing
                                                // parenthesis blocks it.
                                                if (newClose == ctorArguments.Length - 1)
                                                {
                                                    int typeStart = "new ".Length;
                                                    string newType = ctorArguments.Substring(typeStart, newOpen - typeStart);
                                                    string newArguments = Brackets.RawContents(ctorArguments, newOpen, newClose);
                                                    // Trace for "Ptr<Foo> x(new Foo())": newOpen is 7,
                                                    // so newType is the substring from 4 with length 3,
                                                    // "Foo", and newArguments is empty. The span "(new
                                                    // Foo())" is replaced by " = new Foo()".
                                                    line = StringSplicer.SpliceRange(line, ctorOpen, ctorClose - ctorOpen + 1, " = new " + newType + "(" + newArguments + ")");
                                                }
                                            }
                                        }
                                        // This runs whether or not the constructor arguments were
                                        // rewritten. It replaces the entry name and its whole
                                        // angle list with the bare type argument.
                                        line = StringSplicer.SpliceRange(line, factoryPos, 1 + closeAngle - factoryPos, typeArgument);
                                    }
                                    else
                                    {
                                        // A plain declared name becomes a pointer: "Ptr<Foo> a;"
                                        // turns into "Ptr<Foo> *a;", and then into "Foo *a;".
                                        // identifierEnd is moved past the inserted '*'.
                                        line = line.Insert(identifierPos, "*");
                                        identifierEnd++;
                                        // A comma after the name starts a loop that also stars
                                        // each following declarator in the same declaration.
                                        if (identifierEnd < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, identifierEnd) == ',')
                                        {
                                            char separator;
                                            do
                                            {
                                                if (AppCore.IsCancelled)
                                                {
                                                    return;
                                                }
                                                int commaPos = line.IndexOf(',', identifierEnd);
                                                // The next name is read from the text after the
                                                // comma with leading whitespace trimmed. It is then
                                                // found again in line so that identifierPos is an
                                                // index into the full line.
                                                string nextIdentifier = Identifiers.GetIdentifierAtStart(line.Substring(commaPos + 1).TrimStart(), 0);
                                                if (nextIdentifier.Length == 0)
                                                {
                                                    break;
                                                }
                                                identifierPos = StringSplicer.OrdinalIndexOf(line, nextIdentifier, commaPos + 1);
                                                identifierEnd = identifierPos + nextIdentifier.Length;
                                                // A name that ends the line has no separator after
                                                // it, so the loop stops without starring it.
                                                if (identifierEnd == line.Length)
                                                {
                                                    break;
                                                }
                                                separator = ConversionHelperMethods.NextNonWhitespaceCharacter(line, identifierEnd);
                                                // Only names followed by ',', ';' or '=' get a '*'.
                                                // A ',' keeps the loop going, and ';' or '=' ends it
                                                // after the insert.
                                                if (separator != ',' && separator != ';' && separator != '=')
                                                {
                                                    continue;
                                                }
                                                line = line.Insert(identifierPos, "*");
                                                identifierEnd++;
                                            } while (separator == ',');
                                        }
                                        line = StringSplicer.SpliceRange(line, factoryPos, 1 + closeAngle - factoryPos, typeArgument);
                                    }
                                }
                                else
                                {
                                    // No declared name follows the angle list, as in a parameter
                                    // type f(Ptr<Foo>). The type argument plus '*' replaces the
                                    // entry, giving f(Foo*).
                                    line = StringSplicer.SpliceRange(line, factoryPos, 1 + closeAngle - factoryPos, typeArgument + "*");
                                }
                            }
                        }
                    }
                }
            }
        }
        
        // For each entry of MakeSharedFunctions followed by an angle list, only the name and the
        // angle list are replaced, and the parentheses after them stay. So Make<Foo>(1, 2) becomes
        // new Foo(1, 2).
        foreach (string allocator in MakeSharedFunctions)
        {
            int allocatorPos = -1;
            while ((allocatorPos = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, allocator, allocatorPos + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }
                int afterName = allocatorPos + allocator.Length;
                if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterName) == '<')
                {
                    int openAngle = line.IndexOf('<', afterName);
                    int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);
                    if (closeAngle > -1)
                    {
                        string typeArgument = Brackets.RawContents(line, openAngle, closeAngle);
                        line = StringSplicer.SpliceRange(line, allocatorPos, 1 + closeAngle - allocatorPos, "new " + typeArgument);
                    }
                }
            }
        }
        
        int castPos = -1;
        // Looks for "(string)" directly in front of an opening double quote.
        while ((castPos = ConversionHelperMethods.IndexOfOutsideLiterals(line, "(string)\"", castPos + 1, false)) > -1)
        {
            if (AppCore.IsCancelled)
            {
                return;
            }
            // After the cast text is removed, the literal starts at castPos. StringLiteralEnd
            // moves the search past the literal so that text inside it is never matched. An
            // unterminated literal (-1) ends the loop.
            line = line.Remove(castPos, "(string)".Length);
            castPos = ConversionHelperMethods.StringLiteralEnd(line, castPos);
            if (castPos == -1)
            {
                break;
            }
        }
        
        // Joins "* *" into "**". The two new-keyword rewrites after it drop a C-style struct or
        // class tag after new.
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "* *", "**", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "new struct ", "new ", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "new class ", "new ", true, true);
        
        if (line.IndexOf('_') > -1)
        {
            // None of these predefined macros is rewritten. The line keeps them, and one
            // NoEquivalentToTheFollowingMacro message is logged. The else-if group logs the same
            // code, so a line matching both groups logs only once.
            if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__LINE__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__FILE__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__DATE__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__TIME__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__TIMESTAMP__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__STDC__", 0, true) > -1)
            {
                MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToTheFollowingMacro);
            }
            else if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__cplusplus", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__AVX__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__COUNTER__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__FUNCSIG__", 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__FUNCDNAME__", 0, true) > -1)
            {
                MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToTheFollowingMacro);
            }
            
            // __FUNCTION__ becomes a reflection call that returns the current method's name when
            // the target is C#. For other targets it is only logged.
            if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__FUNCTION__", 0, true) > -1)
            {
                if (TargetLanguage.IsCSharp)
                {
                    line = ConversionHelperMethods.ReplaceInCode(line, "__FUNCTION__", "System.Reflection.MethodBase.GetCurrentMethod().Name", true, true);
                }
                else
                {
                    MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToTheFollowingMacro);
                }
            }
        }
        
        // A far or near qualifier right after the new keyword is dropped, in lower or upper case.
        // The space that follows it is kept.
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.NewKeyword + " far ", KeywordReplacements.NewKeyword + " ", true, true);
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.NewKeyword + " FAR ", KeywordReplacements.NewKeyword + " ", true, true);
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.NewKeyword + " near ", KeywordReplacements.NewKeyword + " ", true, true);
        line = ConversionHelperMethods.ReplaceOutsideLiterals(line, KeywordReplacements.NewKeyword + " NEAR ", KeywordReplacements.NewKeyword + " ", true, true);
        
        // Only a line that begins with "typename " with no indentation is touched, because the
        // test is on the untrimmed line.
        if (StringSplicer.OrdinalStartsWith(line, "typename "))
        {
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "typename ", "", false, true);
        }
        
        if (line.IndexOf('_') > -1)
        {
            // __super becomes the target's super keyword. The '_' test only skips lines that
            // cannot contain it.
            line = ConversionHelperMethods.ReplaceInCode(line, "__super", TargetKeywords.Super, true, true);
        }
        
        // Removes the S prefix in front of a string literal, so S"abc" becomes "abc".
        line = ConversionHelperMethods.ReplaceInCode(line, "S\"", "\"", true, true);
        
        if (line.IndexOf('(') > -1)
        {
            // "( void )" is normalized first so the loop needs only one pattern. After '=', '(' or
            // ',', the whole "(void)" goes. Otherwise only the keyword goes, so "f(void)" becomes
            // "f()". A match at position 0 is left unchanged.
            string parenthesizedKeyword = "(" + KeywordReplacements.VoidKeyword + ")";
            line = ConversionHelperMethods.ReplaceOutsideLiterals(line, "( " + KeywordReplacements.VoidKeyword + " )", parenthesizedKeyword, true, true);
            int keywordPos = -1;
            // After each removal the next search starts one past keywordPos, so text that has
            // already been rewritten is not scanned again for this pattern.
            while ((keywordPos = ConversionHelperMethods.IndexOfOutsideLiterals(line, parenthesizedKeyword, keywordPos + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }
                if (keywordPos > 0)
                {
                    char previous = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, keywordPos - 1);
                    if (previous == '=' || previous == '(' || previous == ',')
                    {
                        // The whole parenthesized keyword goes, so "x = (void)y;" becomes "x =
                        // y;".
                        line = line.Remove(keywordPos, parenthesizedKeyword.Length);
                    }
                    else
                    {
                        // Removes only the inner keyword and keeps both parentheses. The length
                        // removed is the keyword length, which is the pattern length minus its two
                        // parentheses.
                        line = line.Remove(keywordPos + 1, parenthesizedKeyword.Length - 2);
                    }
                }
            }
        }
        
        // Each endl becomes a quoted newline literal. The two null spellings become
        // TargetKeywords.Null.
        line = ConversionHelperMethods.ReplaceInCode(line, "endl", "\"\\n\"", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "nullptr", TargetKeywords.Null, true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "__nullptr", TargetKeywords.Null, true, true);
        
        // Swaps a null-first comparison so null comes last. Trace for "if (null == p)": the text "
        // == p" after null is removed, giving "if (null)", and then "p == " is inserted before
        // null, giving "if (p == null)". The next search then finds that same null at its new
        // position, but nothing after it starts with ==, so it is left alone.
        if (line.Contains("=="))
        {
            int nullPos = -1;
            while ((nullPos = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, TargetKeywords.Null, nullPos + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }
                int afterNull = nullPos + TargetKeywords.Null.Length;
                if (afterNull < line.Length && ConversionHelperMethods.StartsWithAtIndex(line, afterNull, "==", true, true))
                {
                    int equalsPos = StringSplicer.OrdinalIndexOf(line, "==", afterNull);
                    string operand = CodeParsing.GetExpressionAfter(line, equalsPos + 1, ExpressionOptions.None).Trim();
                    // The operand is found again after the "==" so its end index covers any
                    // whitespace before it. The Remove then takes out everything from the end of
                    // null to the end of the operand.
                    int operandEnd = StringSplicer.OrdinalIndexOf(line, operand, equalsPos + 1) + operand.Length;
                    line = line.Remove(afterNull, operandEnd - afterNull);
                    line = line.Insert(nullPos, operand + " == ");
                }
            }
        }
        
        // Drops the nothrow placement argument after new in four spacings, with or without spaces
        // inside or before the parentheses. After that the line's leading whitespace is trimmed.
        if (line.IndexOf('(') > -1 && ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "nothrow", 0, true) > -1)
        {
            line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.NewKeyword + " ( nothrow )", KeywordReplacements.NewKeyword + " ", true, true);
            line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.NewKeyword + " (nothrow)", KeywordReplacements.NewKeyword + " ", true, true);
            line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.NewKeyword + "( nothrow )", KeywordReplacements.NewKeyword + " ", true, true);
            line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.NewKeyword + "(nothrow)", KeywordReplacements.NewKeyword + " ", true, true);
            
            ConversionHelperMethods.TrimLeadingWhitespace(ref line);
        }
        
        // This drops "void" from angle-bracket argument lists. "<A, void>" becomes "<A>" and
        // "<void>" disappears. An argument after the keyword leaves the list unchanged, as in "<void,
        // B>".
        if (line.IndexOf('<') > -1)
        {
            int keywordPos = -1;
            while ((keywordPos = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.VoidKeyword, keywordPos + 1, true)) > -1)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }
                // Only a keyword that lies inside an angle-bracket list is considered. Other uses
                // of the keyword on the line are left as they are.
                if (Brackets.IsWithin(line, keywordPos, BracketType.Angle))
                {
                    int openAngle = Brackets.FindEnclosingOpening(line, keywordPos, BracketType.Angle);
                    if (openAngle > -1)
                    {
                        int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);
                        if (closeAngle > -1)
                        {
                            // When the list closes the line and the line contains "class" or "struct",
                            // the whole keyword scan stops.
                            if (closeAngle == line.Length - 1 && (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.ClassKeyword, 0, true) > -1 || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StructKeyword, 0, true) > -1))
                            {
                                break;
                            }
                            string argumentText = Brackets.RawContents(line, openAngle, closeAngle);
                            string remainingArguments = "";
                            bool keywordFound = false;
                            bool keywordFirst = false;
                            bool argumentAfterKeyword = false;
                            // The arguments are re-joined with ", " no matter how they were
                            // spaced. So "<A,B,void>" becomes "<A, B>".
                            List<string> arguments = ConversionHelperMethods.SplitAtTopLevel(argumentText, ',', false);
                            for (int index = 0; index < arguments.Count; index++)
                            {
                                string argument = arguments[index].Trim();
                                if (argument == KeywordReplacements.VoidKeyword)
                                {
                                    keywordFound = true;
                                    // A keyword at index 0 makes the whole list go, brackets
                                    // included, unless a non-keyword argument comes after it. So
                                    // "<void>" and "<void, void>" both disappear.
                                    if (index == 0)
                                    {
                                        keywordFirst = true;
                                    }
                                }
                                else
                                {
                                    if (keywordFound)
                                    {
                                        argumentAfterKeyword = true;
                                        break;
                                    }
                                    if (remainingArguments.Length > 0)
                                    {
                                        remainingArguments += ", ";
                                    }
                                    remainingArguments += argument;
                                }
                            }
                            if (!argumentAfterKeyword)
                            {
                                if (keywordFirst)
                                {
                                    line = line.Remove(openAngle, 1 + closeAngle - openAngle);
                                }
                                else
                                {
                                    line = StringSplicer.SpliceRange(line, openAngle + 1, closeAngle - openAngle - 1, remainingArguments);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Looks only at the first word match of __declspec on the line, and only when a '(' follows
    /// it. An unbalanced parenthesis leaves the line unchanged. The modifier is the name directly
    /// after the '('. Known modifiers are converted; anything else is removed and logged.
    /// </summary>
    private static void ConvertDeclspecModifiers(ref string line, StringBuilder output)
    {
        int declspecPos = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__declspec", 0, true);
        if (declspecPos > -1 && ConversionHelperMethods.NextNonWhitespaceCharacter(line, declspecPos + "__declspec".Length) == '(')
        {
            int openParen = line.IndexOf('(', declspecPos);
            int closeParen = Brackets.FindClosing(line, openParen);
            if (closeParen > -1)
            {
                // One space after the closing ')' is removed first. This does not change
                // declspecLength, but it means that removing the span later leaves the declaration
                // with no gap in front. For example, "__declspec(dllexport) void f();" ends up as
                // "void f();".
                if (closeParen + 1 < line.Length && line[closeParen + 1] == ' ')
                {
                    line = line.Remove(closeParen + 1, 1);
                }
                bool handled = false;
                int declspecLength = 1 + closeParen - declspecPos;
                string modifier = Identifiers.GetQualifiedIdentifierAtStart(line, openParen + 1);
                // An explicit "template class" line is commented out whole. dllimport and
                // dllexport each log their own message, and every modifier returns here without
                // any further handling.
                if (line.Substring(0, declspecPos).Trim() == "template class")
                {
                    line = CommentWriter.CommentOut(line);
                    if (modifier == "dllimport")
                    {
                        MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedToImportTemplateClasses);
                        return;
                    }
                    if (modifier == "dllexport")
                    {
                        MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedToExportTemplateClasses);
                    }
                    return;
                }
                // dllimport is converted only for a declaration that ends with ';' and that
                // IsMethodHeader accepts once the __declspec span is removed. Any other case, or a
                // Python target, falls through to the unhandled path below.
                if (modifier == "dllimport" && !TargetLanguage.IsPython)
                {
                    if (line.EndsWith(';'))
                    {
                        string declaration = line.Remove(declspecPos, declspecLength);
                        bool isFunction;
                        if (CPlusCodeAnalysis.IsMethodHeader(declaration, "", false, out isFunction))
                        {
                            MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.EnterDllNameInLoadLibraryCall);
                            // The keyword "static" is added only if the line does not already
                            // contain it.
                            if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1)
                            {
                                // The attribute text goes in front of the declaration, after the
                                // original line's leading whitespace. The declaration's own
                                // leading whitespace is trimmed so the two do not double up.
                                line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "[DllImport(<dll file name>)]" + declaration.TrimStart();
                            }
                            else
                            {
                                line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "[DllImport(<dll file name>)]" + KeywordReplacements.StaticKeyword + " " + declaration.TrimStart();
                            }
                            handled = true;
                        }
                    }
                }
                else if (modifier == "deprecated" && !TargetLanguage.IsPython)
                {
                    handled = true;
                    string message;
                    // A '(' after the modifier's opening parenthesis and before the __declspec's
                    // closing parenthesis supplies the message. For example, deprecated("use g")
                    // gives an attribute whose argument is "use g". Without one, the attribute has
                    // empty parentheses.
                    int messageOpen = line.IndexOf('(', openParen + 1);
                    if (messageOpen > -1 && messageOpen < closeParen)
                    {
                        message = Brackets.RawContents(line, messageOpen);
                    }
                    else
                    {
                        message = "";
                    }
                    line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "[Obsolete(" + message + ")]" + line.Remove(declspecPos, declspecLength);
                }
                else if (modifier == "property")
                {
                    // The property name is the last identifier once trailing ';', spaces and
                    // square brackets are trimmed. So "int X;" and "int X[];" both give X. If no
                    // name is found, handled stays false.
                    string propertyName = Identifiers.GetQualifiedIdentifierAtEnd(line.TrimEnd(new char[]
                    {
                        ';',
                        ' ',
                        ']',
                        '['
                    }), -1);
                    if (propertyName.Length > 0)
                    {
                        int settingsOpen = line.IndexOf('(', openParen + 1);
                        // The settings are the contents of the inner parentheses with all
                        // whitespace removed. "get = GetX, put = SetX" becomes
                        // "get=GetX,put=SetX", which yields getter GetX and setter SetX. A missing
                        // side is recorded as an empty string.
                        string settings = StringSplicer.RemoveAllWhitespace(Brackets.GetContents(line, settingsOpen));
                        int getPos = StringSplicer.OrdinalIndexOf(settings, "get=");
                        int putPos = StringSplicer.OrdinalIndexOf(settings, "put=");
                        if (getPos > -1 || putPos > -1)
                        {
                            string getter;
                            if (getPos > -1)
                            {
                                getter = Identifiers.GetQualifiedIdentifierAtStart(settings.Substring(getPos + "get=".Length), 0);
                            }
                            else
                            {
                                getter = "";
                            }
                            string setter;
                            if (putPos > -1)
                            {
                                setter = Identifiers.GetQualifiedIdentifierAtStart(settings.Substring(putPos + "put=".Length), 0);
                            }
                            else
                            {
                                setter = "";
                            }
                            PropertyAccessors.Add(new PropertyAccessorConverter(getter, setter, propertyName));
                            handled = true;
                            // The declaration itself is not output. Its accessor names go to
                            // PropertyAccessors, and the line text becomes the word ignore.
                            line = "ignore";
                        }
                    }
                }
                if (!handled)
                {
                    // The line is saved in LineState.OriginalLine before the __declspec span is
                    // cut out, so the text with the span still in it is kept there.
                    LineState.OriginalLine = line;
                    line = line.Remove(declspecPos, declspecLength);
                    MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.MostDeclSpecModifiersCannotBeConverted);
                }
            }
        }
    }
    
    /// <summary>
    /// Decides where line should split, using the first rule that applies. Rules checked in order:
    /// brace-only lines; lines starting with a brace; initializer lists; do, try and else prefixes;
    /// if, for, while, switch and catch headers; template headers; case and other labels; and
    /// finally a scan for ';', braces and brackets. splitPosition is the index of the last
    /// character kept before the split, or -1. isIncomplete asks for the next line to be joined on.
    /// Apart from line, the method may edit indentStack and an entry of lines.
    /// </summary>
    private static void FindStatementSplit(ref string line, string nextLine, List<string> lines, int lineIndex, ref int nextLineIndex, Stack<string> indentStack, bool inInitializer, out bool isIncomplete, out int splitPosition, out int openBracePosition)
    {
        isIncomplete = false;
        splitPosition = -1;
        openBracePosition = -1;
        string trimmed = line.TrimStart();
        // A line that is only "{" records its indentation, and a line that is only "}" or "};"
        // drops the latest entry. Neither splits. The pop is guarded so a stray brace on an empty
        // stack does nothing.
        if (trimmed == "{")
        {
            indentStack.Push(ConversionHelperMethods.LeadingWhitespaceOf(line));
            return;
        }
        if (trimmed == "}" || trimmed == "};")
        {
            if (indentStack.Count > 0)
            {
                indentStack.Pop();
            }
            return;
        }
        // A line starting with '{' plus more text records its indentation and splits right after
        // the brace, so the brace is kept as the first piece.
        if (trimmed.StartsWith('{'))
        {
            indentStack.Push(ConversionHelperMethods.LeadingWhitespaceOf(line));
            splitPosition = line.IndexOf('{');
            return;
        }
        // For a line starting with '}' plus more text: "}; int y;" splits after the ';', and "}
        // else" splits after the '}'. "} while (x);" is not split here, and neither is a lone "}"
        // followed only by whitespace. Both go on to the later rules.
        if (trimmed.StartsWith('}'))
        {
            if (indentStack.Count > 0)
            {
                indentStack.Pop();
            }
            int closeBracePos = line.IndexOf('}');
            if (closeBracePos < line.Length - 1)
            {
                if (ConversionHelperMethods.NextNonWhitespaceCharacter(trimmed, 1) == ';')
                {
                    splitPosition = closeBracePos + 1;
                    return;
                }
                if (!ConversionHelperMethods.StartsWithAtIndex(line.Substring(closeBracePos + 1).TrimStart(), 0, "while", false, true))
                {
                    splitPosition = closeBracePos;
                    return;
                }
            }
        }
        // Inside a brace initializer, a '}' anywhere on the line gives a split just before it, so
        // the closing brace starts the next piece.
        if (inInitializer)
        {
            int bracePos = ConversionHelperMethods.IndexOfOutsideLiterals(line, '}', 0);
            if (bracePos > -1)
            {
                splitPosition = bracePos - 1;
                return;
            }
            // The line is returned unsplit unless it starts with '[' and its trailing comma sits
            // inside square brackets. Such lines go on to the later rules. If the next line closes
            // the list, the trailing comma is removed, so "1, 2," followed by "}" leaves "1, 2".
            if (trimmed.EndsWith(','))
            {
                if (!trimmed.StartsWith('[') || !Brackets.IsWithin(trimmed, trimmed.Length - 1, BracketType.Square))
                {
                    if (nextLine.StartsWith('}'))
                    {
                        line = line.TrimEnd(',');
                    }
                    return;
                }
            }
            else
            {
                // A line without a trailing comma is returned as it is when the next line closes
                // the list.
                if (nextLine.StartsWith('}'))
                {
                    return;
                }
                // A next line that starts with a comma is rewritten in lines so that the comma
                // moves up. This line gains the ',', and the next line loses its leading comma but
                // keeps its indentation.
                if (nextLine.StartsWith(','))
                {
                    line = line + ",";
                    lines[nextLineIndex] = ConversionHelperMethods.LeadingWhitespaceOf(lines[nextLineIndex]) + lines[nextLineIndex].TrimStart().TrimStart(',');
                    return;
                }
            }
        }
        int prefixLength = 0;
        bool splitAfterParentheses = false;
        // prefixLength marks a leading word or label that is split off from the statement after
        // it. splitAfterParentheses splits right after the first balanced parenthesis group.
        string firstWord = Identifiers.GetQualifiedIdentifierAtStart(trimmed, 0);
        if (firstWord == KeywordReplacements.DoKeyword)
        {
            prefixLength = KeywordReplacements.DoKeyword.Length;
        }
        else if (firstWord == KeywordReplacements.TryKeyword)
        {
            prefixLength = KeywordReplacements.TryKeyword.Length;
        }
        else if (firstWord == KeywordReplacements.ElseKeyword)
        {
            // "else if" is treated like "if" and splits after its condition. A plain else is split
            // off as a prefix, so "else x = 1;" keeps "else" as its own piece.
            if (ConversionHelperMethods.StartsWithAtIndex(trimmed, KeywordReplacements.ElseKeyword.Length, KeywordReplacements.IfKeyword, true, true))
            {
                splitAfterParentheses = true;
            }
            else
            {
                prefixLength = KeywordReplacements.ElseKeyword.Length;
            }
        }
        else if (firstWord == KeywordReplacements.IfKeyword)
        {
            // An "if consteval" header splits just before its '{'. If the line has no '{', it is
            // returned unsplit and not marked incomplete.
            if (StringSplicer.OrdinalStartsWith(trimmed, "if consteval"))
            {
                int bracePos = line.IndexOf('{');
                if (bracePos > -1)
                {
                    splitPosition = bracePos - 1;
                    return;
                }
                return;
            }
            else
            {
                splitAfterParentheses = true;
            }
        }
        else
        {
            if (firstWord == KeywordReplacements.ForKeyword || firstWord == KeywordReplacements.WhileKeyword || firstWord == KeywordReplacements.SwitchKeyword || firstWord == KeywordReplacements.CatchKeyword)
            {
                splitAfterParentheses = true;
            }
            else if (CPlusCodeAnalysis.IsTemplateHeader(line))
            {
                int openAngle = line.IndexOf('<');
                int closeAngle = Brackets.FindClosingAngleBracket(line, openAngle);
                // A template header whose '<' has no matching '>' on this line is marked
                // incomplete. One that ends with '>' stays whole.
                if (closeAngle == -1)
                {
                    isIncomplete = true;
                    return;
                }
                if (closeAngle == line.Length - 1)
                {
                    return;
                }
                // A requires clause after the parameter list moves the split point to the end of
                // the clause. The clause can be a parenthesized expression, which splits at its
                // ')'. It can also be a constraint name, which splits at the end of its angle list
                // if one follows, or else at the last character of the name.
                if (ConversionHelperMethods.StartsWithAtIndex(line, closeAngle + 1, "requires ", true, true) || ConversionHelperMethods.StartsWithAtIndex(line, closeAngle + 1, "requires(", true, true))
                {
                    int afterRequires = StringSplicer.OrdinalIndexOf(line, "requires", closeAngle + 1) + "requires".Length;
                    if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterRequires) == '(')
                    {
                        int openParen = line.IndexOf('(', afterRequires);
                        int closeParen = Brackets.FindClosing(line, openParen);
                        if (closeParen > -1)
                        {
                            splitPosition = closeParen;
                            return;
                        }
                    }
                    else
                    {
                        // A constraint name may start with the global "::" ("::std::integral<T>").
                        string constraint = Identifiers.GetQualifiedIdentifierAtStart(line, ConversionHelperMethods.StartsWithAtIndex(line, afterRequires, "::", true, true) ? line.IndexOf("::", afterRequires) + 2 : afterRequires);
                        if (constraint.Length > -1)
                        {
                            int constraintEnd = StringSplicer.OrdinalIndexOf(line, constraint, afterRequires) + constraint.Length;
                            if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, constraintEnd) == '<')
                            {
                                int constraintOpen = line.IndexOf('<', constraintEnd);
                                int constraintClose = Brackets.FindClosingAngleBracket(line, constraintOpen);
                                if (constraintClose > -1)
                                {
                                    splitPosition = constraintClose;
                                    return;
                                }
                            }
                            else
                            {
                                splitPosition = constraintEnd;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Without a requires clause, the split comes right after the template
                    // parameter list's closing '>'.
                    splitPosition = closeAngle;
                    return;
                }
            }
            else if (ConversionHelperMethods.StartsWithAtIndex(trimmed, 0, KeywordReplacements.CaseKeyword, false, true))
            {
                int colonPos = -1;
                // The search starts at colonPos + 2. It begins at index 1, and it steps over each
                // "::" pair. For "case A::B: f();" the "::" is passed over, and the loop stops at
                // the ':' after B. If that colon is the last character of the line, the line is
                // returned unsplit.
                while ((colonPos = ConversionHelperMethods.IndexOfOutsideLiterals(line, ':', colonPos + 2)) > -1)
                {
                    if (colonPos == line.Length - 1)
                    {
                        return;
                    }
                    if (line[colonPos + 1] != ':')
                    {
                        break;
                    }
                }
                if (colonPos > -1)
                {
                    // The prefix is "case A::B:" with outer whitespace trimmed. The split then
                    // falls on that colon.
                    prefixLength = line.Substring(0, colonPos + 1).AsSpan().Trim().Length;
                }
            }
            else if (line.IndexOf(':') > -1)
            {
                int colonPos = ConversionHelperMethods.IndexOfOutsideLiterals(trimmed, ':', 0);
                if (colonPos > -1)
                {
                    // A '?' before the first colon means the colon belongs to a conditional
                    // expression, so no label is split off.
                    int questionPos = trimmed.IndexOf('?');
                    if (questionPos == -1 || questionPos > colonPos)
                    {
                        if (colonPos == trimmed.Length - 1 || trimmed[colonPos + 1] != ':')
                        {
                            // The label is the text before a single ':' that is not part of "::".
                            // A colon that is the last character still counts, but a line holding
                            // only its label is never split.
                            string label = trimmed.Substring(0, colonPos).TrimEnd();
                            if (label != "import")
                            {
                                // Only a single identifier, or a label bounded by "public", "private" or
                                // "protected" at both ends, is split off after its colon. "import" is
                                // excluded.
                                if (Identifiers.IsIdentifier(label))
                                {
                                    prefixLength = colonPos + 1;
                                }
                                else if (StringSplicer.OrdinalStartsWith(label, KeywordReplacements.PublicKeyword + " ") || StringSplicer.OrdinalStartsWith(label, KeywordReplacements.PrivateKeyword + " ") || StringSplicer.OrdinalStartsWith(label, KeywordReplacements.ProtectedKeyword + " "))
                                {
                                    if (StringSplicer.OrdinalEndsWith(label, " " + KeywordReplacements.PublicKeyword) || StringSplicer.OrdinalEndsWith(label, " " + KeywordReplacements.PrivateKeyword) || StringSplicer.OrdinalEndsWith(label, " " + KeywordReplacements.ProtectedKeyword))
                                    {
                                        prefixLength = colonPos + 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (splitAfterParentheses)
        {
            int openParen = line.IndexOf('(');
            if (openParen > -1)
            {
                int closeParen = Brackets.FindClosing(line, openParen);
                // A header like "if (x) y = 1;" splits after its closing ')'. An unbalanced '('
                // marks the line incomplete. Without any '(' the line is incomplete unless it ends
                // with ';', in which case it goes on to the scan.
                if (closeParen > -1 && closeParen < line.Length)
                {
                    splitPosition = closeParen;
                    return;
                }
                isIncomplete = true;
                return;
            }
            else if (!line.EndsWith(';'))
            {
                isIncomplete = true;
                return;
            }
        }
        else if (prefixLength > 0)
        {
            if (trimmed.Length > prefixLength)
            {
                // The prefix length counts from the trimmed text, so the leading whitespace is
                // added back. For "  else x = 1;" this gives 2 + 4 - 1 = 5, the index of the last
                // 'e' of else. A line holding only the prefix is not split.
                splitPosition = ConversionHelperMethods.LeadingWhitespaceOf(line).Length + prefixLength - 1;
            }
            return;
        }
        int scanPos = -1;
        // Only the characters in StatementBoundaryChars are examined. Scanning stops once the last character is
        // reached, and string and character literals are skipped so their contents never cause a
        // split.
        while (scanPos < line.Length - 1 && (scanPos = line.IndexOfAny(StatementBoundaryChars, scanPos + 1)) > -1)
        {
            if (AppCore.IsCancelled)
            {
                return;
            }
            if (line[scanPos] == '"')
            {
                scanPos = ConversionHelperMethods.StringLiteralEnd(line, scanPos);
                if (scanPos == -1)
                {
                    isIncomplete = true;
                    return;
                }
            }
            else if (line[scanPos] == '\'')
            {
                int charEnd = ConversionHelperMethods.CharacterLiteralEnd(line, scanPos);
                if (charEnd > -1)
                {
                    scanPos = charEnd;
                }
            }
            else
            {
                // A ';' before the end of the line splits right after it. A ';' that is the last
                // character means the statement is already complete, so there is no split.
                if (line[scanPos] == ';')
                {
                    if (scanPos < line.Length - 1)
                    {
                        splitPosition = scanPos;
                    }
                    return;
                }
                if (line[scanPos] == '}')
                {
                    // A '}' followed by text other than "while" starts a new line at the
                    // brace.
                    if (scanPos < line.Length - 1 && !ConversionHelperMethods.StartsWithAtIndex(line, scanPos + 1, KeywordReplacements.WhileKeyword, true, true))
                    {
                        splitPosition = scanPos - 1;
                        return;
                    }
                }
                else if (line[scanPos] == '{')
                {
                    bool isBraceInitializer;
                    // BraceStartsBlock decides, from the text before the brace, whether the brace
                    // opens a block. A block brace splits just before it.
                    if (BraceStartsBlock(line, line.Substring(0, scanPos).TrimEnd(), lines, lineIndex, out isBraceInitializer))
                    {
                        splitPosition = scanPos - 1;
                        return;
                    }
                    if (isBraceInitializer && !StringSplicer.OrdinalEndsWith(line.Substring(0, scanPos).TrimEnd(), BraceInitializerMarker))
                    {
                        // The inserted BraceInitializerMarker shifts the brace right; scanPos is advanced by the
                        // same length so it still points at the brace.
                        line = line.Insert(scanPos, BraceInitializerMarker);
                        scanPos += BraceInitializerMarker.Length;
                    }
                    int openBrace = scanPos;
                    // A brace that is not a block is skipped as a whole balanced group. If it has
                    // no match on this line, its index goes to openBracePosition and the line is
                    // marked incomplete.
                    scanPos = Brackets.FindClosing(line, scanPos);
                    if (scanPos == -1)
                    {
                        openBracePosition = openBrace;
                        isIncomplete = true;
                        return;
                    }
                }
                else if (line[scanPos] == '[')
                {
                    // A "[[" attribute that closes at the last character of the line returns
                    // unsplit, so the attribute stays on its own line. Any unbalanced '[' marks
                    // the line incomplete.
                    bool isAttribute = scanPos + 1 < line.Length && line[scanPos + 1] == '[';
                    scanPos = Brackets.FindClosingSquareBracket(line, scanPos);
                    if (scanPos == -1)
                    {
                        isIncomplete = true;
                        return;
                    }
                    if (isAttribute && scanPos == line.Length - 1)
                    {
                        return;
                    }
                }
                else if (line[scanPos] == '(')
                {
                    int openParen = scanPos;
                    int closeParen = Brackets.FindClosing(line, scanPos);
                    scanPos = closeParen;
                    if (scanPos == -1)
                    {
                        isIncomplete = true;
                        return;
                    }
                    // Searches for lambdas that start inside this parenthesis group. A lambda
                    // whose body opens with '{', or whose header is followed by "->", makes the
                    // line split just before the body's first '{'.
                    int lambdaPos = openParen;
                    bool lambdaFlag;
                    while ((lambdaPos = LambdaUtilities.IndexOfLambda(line, lambdaPos + 1, lines, lineIndex, out lambdaFlag)) > -1 && lambdaPos < closeParen)
                    {
                        if (AppCore.IsCancelled)
                        {
                            return;
                        }
                        int headerClose = Brackets.FindClosing(line, lambdaPos);
                        int bodyStart;
                        // An optional parameter list after the capture list is stepped over, and
                        // the body is looked for after it. An unbalanced parameter list ends the
                        // search.
                        if (ConversionHelperMethods.StartsWithAtIndex(line, headerClose + 1, '(', true))
                        {
                            int parameterOpen = line.IndexOf('(', headerClose + 1);
                            int parameterClose = Brackets.FindClosing(line, parameterOpen);
                            if (parameterClose <= -1)
                            {
                                break;
                            }
                            bodyStart = parameterClose + 1;
                        }
                        else
                        {
                            bodyStart = headerClose + 1;
                        }
                        char bodyChar = ConversionHelperMethods.NextNonWhitespaceCharacter(line, bodyStart);
                        if (bodyChar == '{')
                        {
                            int enclosingOpen;
                            // If the enclosing round group is preceded by a single ':' with one
                            // identifier between them, this lambda is passed over and the search
                            // goes on to the next one.
                            if (Brackets.IsWithin(line, scanPos - 1, BracketType.Round, out enclosingOpen))
                            {
                                int enclosingStart = Brackets.FindOpening(line, enclosingOpen);
                                if (enclosingStart > 0)
                                {
                                    int labelColon = line.LastIndexOf(':', enclosingStart - 1);
                                    if (labelColon > 0 && line[labelColon - 1] != ':' && Identifiers.IsIdentifier(line.Substring(labelColon + 1, enclosingStart - labelColon - 1).Trim()))
                                    {
                                        continue;
                                    }
                                }
                            }
                            int bodyBrace = line.IndexOf('{', bodyStart);
                            splitPosition = bodyBrace - 1;
                            return;
                        }
                        if (bodyChar == '-' && ConversionHelperMethods.StartsWithAtIndex(line, bodyStart, "->", true, true))
                        {
                            int bodyBrace = line.IndexOf('{', bodyStart);
                            splitPosition = bodyBrace - 1;
                            return;
                        }
                    }
                }
            }
        }
        // Reaching here means no ';' ended the line. A following '{' joins unless BraceStartsBlock says
        // otherwise, and a brace initializer gets BraceInitializerMarker appended first. A following '}' joins only
        // when this line opened a brace. Any other next line joins.
        if (nextLine.StartsWith('{'))
        {
            bool isBraceInitializer;
            if (!BraceStartsBlock(line, trimmed, lines, lineIndex, out isBraceInitializer))
            {
                if (isBraceInitializer && !StringSplicer.OrdinalEndsWith(line, BraceInitializerMarker))
                {
                    line = line + BraceInitializerMarker;
                }
                isIncomplete = true;
                return;
            }
        }
        else if (nextLine.StartsWith('}'))
        {
            // Only when this line contains a '{' is a next line that starts with '}' joined on.
            // Otherwise the method returns with no split and the line is complete.
            if (line.IndexOf('{') > -1)
            {
                isIncomplete = true;
                return;
            }
        }
        else
        {
            isIncomplete = true;
            return;
        }
    }
}
