global using BlockType = StatementContext;

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The kind of statement a line is, as far as placing extra statements around it goes.
/// </summary>
public enum StatementContext
{
    None,
    IfBlock,
    ElseIfBlock,
    ForBlock,
    WhileBlock,
    DoWhileEnd,
    SwitchBlock,
    CaseLabel
}

/// <summary>
/// Places helper statements (temporaries and write-backs) before or after a converted line.
/// </summary>
internal static class StatementInsertion
{
    /// <summary>
    /// The statement kind of the code line, read from its first words.
    /// </summary>
    public static StatementContext GetContext(string code)
    {
        string text = code.TrimStart();
        while (text.StartsWith('}'))
            text = text.Substring(1).TrimStart();
        string first = Identifiers.GetIdentifierAtStart(text, 0);
        switch (first)
        {
            case "if":
                return StatementContext.IfBlock;
            case "else":
                return Identifiers.GetIdentifierAtStart(text.Substring(4), 0) == "if" ? StatementContext.ElseIfBlock : StatementContext.None;
            case "for":
                return StatementContext.ForBlock;
            case "while":
                return code.TrimStart().StartsWith('}') ? StatementContext.DoWhileEnd : StatementContext.WhileBlock;
            case "switch":
                return StatementContext.SwitchBlock;
            case "case":
            case "default":
                return StatementContext.CaseLabel;
            default:
                return StatementContext.None;
        }
    }

    /// <summary>
    /// Puts statement on its own line before the code, with the code's indentation. An
    /// "else if" header becomes "else { statement if ... }" so the statement runs only on that
    /// branch; the closing brace follows the code line. The statement is recorded in
    /// tempVarConversions.
    /// </summary>
    public static void InsertBefore(ref string code, StatementContext context, StringBuilder sb, string statement, List<string> tempVarConversions, int conversionNumber, out bool inserted, ConversionArguments arguments)
    {
        inserted = false;
        if (statement.Length == 0 || (context != StatementContext.None && context != StatementContext.IfBlock && context != StatementContext.ElseIfBlock && context != StatementContext.ForBlock && context != StatementContext.WhileBlock))
            return;
        string indentation = code.Substring(0, code.Length - code.TrimStart().Length);
        sb.Clear();
        if (context == StatementContext.ElseIfBlock)
        {
            string header = code.TrimStart();
            int elsePos = header.IndexOf("else", StringComparison.Ordinal);
            sb.Append(indentation).Append(header, 0, elsePos + 4).Append(" {").Append("\r\n")
              .Append(indentation).Append(statement).Append("\r\n")
              .Append(indentation).Append(header.Substring(elsePos + 4).TrimStart()).Append(" }");
        }
        else
        {
            sb.Append(indentation).Append(statement).Append("\r\n").Append(code);
        }
        code = sb.ToString();
        Record(tempVarConversions, conversionNumber, statement);
        inserted = true;
    }

    /// <summary>
    /// Puts statement on its own line after the code. After an if, for or while header the
    /// statement would land in the body, so with plainStatementsOnly it is placed only after
    /// ordinary statements.
    /// </summary>
    public static void InsertAfter(ref string code, StatementContext context, List<string> tempVarConversions, int conversionNumber, string statement, ref bool inserted, bool plainStatementsOnly)
    {
        if (statement.Length == 0 || (plainStatementsOnly && context != StatementContext.None))
            return;
        string indentation = code.Substring(0, code.Length - code.TrimStart().Length);
        code = code + "\r\n" + indentation + statement;
        Record(tempVarConversions, conversionNumber, statement);
        inserted = true;
    }

    public static bool IsLiteral(string text) => CodeParsing.IsLiteral(text);
    public static bool IsConstant(string text) => CodeParsing.IsConstant(text);

    private static void Record(List<string> tempVarConversions, int conversionNumber, string statement)
    {
        if (tempVarConversions == null)
            return;
        if (conversionNumber >= 0 && conversionNumber < tempVarConversions.Count)
            tempVarConversions.Insert(conversionNumber, statement);
        else
            tempVarConversions.Add(statement);
    }
}
