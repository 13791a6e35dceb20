using System.Collections.Generic;

/// <summary>
/// Takes the top-level parenthesised groups out of a piece of code.
/// </summary>
internal static class ParenGroups
{
    /// <summary>
    /// Removes every top-level "(...)" group from code and returns them in order, each with its
    /// parentheses. Parentheses inside literals are ignored; an unclosed group is left in place.
    /// </summary>
    public static void Extract(ref string code, out List<string> groups)
    {
        groups = new List<string>();
        var rest = new System.Text.StringBuilder(code.Length);
        for (int i = 0; i < code.Length; i++)
        {
            if (Brackets.IsLiteralStart(code, i))
            {
                i = Brackets.AppendLiteral(rest, code, i);
            }
            else if (code[i] == '(')
            {
                int close = Brackets.FindClosing(code, i);
                if (close == -1)
                {
                    rest.Append(code, i, code.Length - i);
                    break;
                }
                groups.Add(code.Substring(i, close - i + 1));
                i = close;
            }
            else
            {
                rest.Append(code[i]);
            }
        }
        code = rest.ToString();
    }
}
