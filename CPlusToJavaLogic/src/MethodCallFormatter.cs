/*
 * Rewrites a line so that a space or tab between an identifier and "(" is dropped. String and char
 * literals are copied unchanged, and so is any comment. Words in Keywords, and words starting with
 * a digit, keep their gap.
 */
using System.Text;

/// <summary>
/// Java formatting of calls: no space between a method name and its argument list.
/// </summary>
internal static class MethodCallFormatter
{
    private static readonly System.Collections.Generic.HashSet<string> Keywords = new System.Collections.Generic.HashSet<string>
    {
        "if", "for", "while", "switch", "catch", "return", "synchronized", "try", "do", "else", "new", "throw", "case", "assert", "instanceof", "and", "or", "not"
    };

    /// <summary>
    /// "foo (x)" becomes "foo(x)" outside literals and comments; statement keywords keep their
    /// space.
    /// </summary>
    public static void RemoveSpaceBeforeCallParentheses(ref string line)
    {
        // A line with no " (" or "\t(" has nothing to change, so it returns before building a
        // copy.
        if (line.IndexOf(" (", System.StringComparison.Ordinal) == -1 && line.IndexOf("\t(", System.StringComparison.Ordinal) == -1)
            return;
        var result = new StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (Brackets.IsLiteralStart(line, i))
            {
                i = Brackets.AppendLiteral(result, line, i);
                continue;
            }
            if (c == '/' && i + 1 < line.Length && (line[i + 1] == '/' || line[i + 1] == '*'))
            {
                result.Append(line, i, line.Length - i);
                break;
            }
            if ((c == ' ' || c == '\t') && result.Length > 0 && Identifiers.IsIdentifierChar(result[result.Length - 1]))
            {
                int next = i;
                while (next < line.Length && (line[next] == ' ' || line[next] == '\t'))
                    next++;
                if (next < line.Length && line[next] == '(')
                {
                    // The word is read from the output built so far, so it is the identifier just
                    // before the gap.
                    string word = Identifiers.GetIdentifierAtEnd(result.ToString(), -1);
                    if (word.Length > 0 && !Keywords.Contains(word) && !char.IsDigit(word[0]))
                    {
                        // Setting i to next - 1 lets the loop's increment land on "(", which skips
                        // the whole gap: "foo  (x)" becomes "foo(x)", while "if (x)" keeps its
                        // space.
                        i = next - 1;
                        continue;
                    }
                }
            }
            result.Append(c);
        }
        line = result.ToString();
    }
}
