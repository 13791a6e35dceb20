namespace CPlusToJavaLogic;

using System.Collections.Generic;
using static AppCore;
static partial class LambdaUtilities
{
    public static int IndexOfLambda(string text, int start, List<string> lines, int index, out bool opPushType)
    {
        opPushType = false; //This boolean is needed when converting:  Operator().(...) {...}; to Operator((op_push_type)...) {...}

        int lastStartPos = start - 1;
        // The loop condition is "> 0", so a '[' at index 0 is never examined; that also keeps
        // charAt(lastStartPos - 1) from reading index -1.
        while ((lastStartPos = text.IndexOf('[', lastStartPos + 1)) > 0)
        {
            if (IsCancelled)
            {
                return -1;
            }
            bool possibleLambda = false;
            char prevChar = text[lastStartPos - 1];
            if (prevChar == '=' || prevChar == '(' || prevChar == ',') // prevChar == ',' is for outlined polymorphic virtual methods having a lambda passed as a parameter
            {
                possibleLambda = true;
            }
            else if (text.Substring(0, lastStartPos).Trim() == LambdaData.LAMBDA_TEMPLATED_OPERATOR_INVOCATION)
            {
                possibleLambda = true;
            }

            if (possibleLambda)
            {
                int matchingEndPos = MiscUtilities.FindClosing(text, lastStartPos);
                if (matchingEndPos == -1)
                {
                    return -1;
                }

                // Trailing ';' is trimmed so a lambda closed on this line still has its '(' or '{'
                // at matchingEndPos + 1 instead of reading ';'.
                text = text.TrimEnd(';');
                //lambdas always need {...} braces, so return -1 if they are missing; also need something after the '}' like another ')'
                //for example:  int x = [] { return 10; }; --- so text[matchingEndPos + 1] will be ';' (if text had no space before the ';', since it was trimmed off)
                if (matchingEndPos >= text.Length - 1) // will not be true in the above example due to the TrimEnd of ';'
                {
                    // When the capture list ends the line, the body may start on the next line
                    // with code; lambda-ness is then decided by that line starting with '{'.
                    if (lines != null && index < lines.Count - 1)
                    {
                        int nextLineWithCode = CSharpToJavaConverterUtils.getNextLineWithCode(lines, index + 1, true);
                        if (nextLineWithCode > -1 && TranspilerAPI.startsWith(lines[nextLineWithCode], 0, '{', true))
                            return lastStartPos;
                    }
                    else
                    {
                        return -1;
                    }
                }

                // Whatever follows the capture list decides the lambda form: '(' for parameters,
                // '{' for a body with no parameter list, "->" for a trailing return type.
                char followingChar = TranspilerAPI.charAt(text, matchingEndPos + 1);
                if (followingChar == '<') // templated lambda
                {
                    // Finds the '<' itself, which is the opening bracket that
                    // FindClosingAngleBracket matches.
                    int openAngleBracket = text.IndexOf('<', matchingEndPos + 1);
                    int matchingTemplateEndPos = MiscUtilities.FindClosingAngleBracket(text, openAngleBracket);
                    if (matchingTemplateEndPos > -1)
                    {
                        followingChar = TranspilerAPI.charAt(text, matchingTemplateEndPos + 1);
                    }
                }

                if (followingChar == '(')
                {
                    return lastStartPos;
                }
                else if (followingChar == '{')
                {
                    // A body with no parameter list sets opPushType so the caller converts it to
                    // the op_push_type form.
                    opPushType = true;
                    return lastStartPos;
                }
                else if (followingChar == '-' && TranspilerAPI.startsWith(text, matchingEndPos + 1, "->", true, true)) // lambda as function pointer: [] -> int32_t? {...}
                {
                    return lastStartPos;
                }
            }
        }

        return -1;
    }

    public static bool fixAddrOfOperatorForOutlinePolymorphicVirtualMethods(ref string text, int captureListEnd)
    {
        if (captureListEnd < text.Length - 1 && TranspilerAPI.startsWith(text, captureListEnd + 1, "->", true, true)) // .. indicates the lambda is a function pointer
        {
            int openCurly = text.IndexOf('{', captureListEnd + 1);
            if (openCurly > -1)
            {
                // Removes everything between captureListEnd and the '{', e.g. captureListEnd=3 and '{' at 12
                // removes the 8 chars at 4..11, so the brace stays right after position 3.
                text = text.Remove(captureListEnd + 1, (openCurly - captureListEnd) - 1);
            }
            else
            {
                // With no '{' on the line, everything after captureListEnd is dropped.
                text = text.Substring(0, captureListEnd + 1);
            }

            return true;
        }
        return false;
    }

    //reports captures that cannot be converted (parameter packs, or locals not passed by reference)
    public static void getCaptures(string text, int start)
    {
        string captures = MiscUtilities.GetContents(text, start);
        // An empty capture list or a lone "&" captures nothing that needs reporting.
        if (captures.Length == 0)
        {
            return;
        }
        if (captures == "&")
        {
            return;
        }
        List<string> arguments = TranspilerAPI.tokenize(captures, ',', false);
        for (int j = 0; j < arguments.Count; j++)
        {
            // Only the first unconvertible capture is reported; the method returns after one
            // error.
            if (TextHelper.find(arguments[j], "...") > -1)
            {
                ErrorLogger.Log(ErrorMessage.LambdasCapturingParameterPacksCannotBeConverted);
                return;
            }
            if (!TranspilerAPI.startsWith(arguments[j], 0, '&', true))
            {
                ErrorLogger.Log(ErrorMessage.OnlyLambdasHavingAllLocalsPassedByReferenceCanBeConverted);
                return;
            }
        }
    }

    public static void removeNoexcept(ref string text, int start)
    {
        int closeParen = MiscUtilities.FindClosing(text, start);
        // Removes from start through the matching ')', so the noexcept keyword and its argument
        // list go together; start must sit where FindClosing can find a matching ')'.
        text = text.Remove(start, 1 + closeParen - start); //remove the noexcept keyword
    }

    //decltype remains unchanged
    public static void removeTrailingReturnStatement(ref string text, int start)
    {
        int arrow = TextHelper.find(text, "->", start);
        if (arrow > -1)
        {
            string retType = text.Substring(arrow + "->".Length).Trim();
            // The return type is dropped only when the text after the arrow's '>' trims to the
            // same text as the type, so the "->" lies at the end and everything after it is its
            // type.
            if (text.Substring(arrow + "->".Length, text.Length - (arrow + "->".Length)).Trim() == retType)
            {
                text = text.Remove(arrow).TrimEnd();
            }
        }
    }

    public static void fixConstexpr(ref string text, ref int start)
    {
        if (TextHelper.endsWith(text, "constexpr"))
        {
            ErrorLogger.Log(ErrorMessage.ConstexprLambda);
            text = text.Substring(0, text.Length - "constexpr".Length).TrimEnd();
        }
        else if (TranspilerAPI.startsWith(text, 0, "constexpr ", true, true))
        {
            ErrorLogger.Log(ErrorMessage.ConstexprLambda);
            int constexprPos = TextHelper.find(text, "constexpr ");
            text = text.Remove(constexprPos, "constexpr ".Length);
            // start is shifted back by the removed length, since callers keep using it as a
            // position in the shortened text.
            start -= "constexpr ".Length;
        }
    }

    public static void removeLambdaTemplate(ref string text, int start)
    {
        int matchingEndPos = MiscUtilities.FindClosing(text, start);
        // A '<' directly after the capture list marks a templated lambda; the template header is
        // removed and reported as an error.
        if (TranspilerAPI.charAt(text, matchingEndPos + 1) == '<')
        {
            int templateStart = text.IndexOf('<', matchingEndPos + 1);
            int templateEnd = MiscUtilities.FindClosingAngleBracket(text, templateStart);
            if (templateEnd > -1)
            {
                text = text.Remove(templateStart, 1 + templateEnd - templateStart); //remove templated lambda declaration

                ErrorLogger.Log(ErrorMessage.TemplatedLambda);
            }
        }
    }

}
