/// <summary>
/// Rewrites indexer use on a variable whose type declares operator[].
/// </summary>
internal static class IndexerConversions
{
    /// <summary>
    /// After end, "[i] = v" becomes ".set(i, v)" and "[i]" becomes ".get(i)" (with the given
    /// accessor names). A named indexer written as a property, "x.Items[i]", is rewritten the same
    /// way with the name folded into the accessor: ".getItems(i)".
    /// </summary>
    public static void ConvertAccessor(ref string line, int end, string indexerName, string getterName, string setterName)
    {
        int open = StatementScan.NextNonSpace(line, end);
        if (open == -1)
            return;

        string getter = getterName;
        string setter = setterName;
        int replaceStart = open;
        // "Item" and "this" name the default indexer, which is written as plain brackets rather
        // than as a property.
        if (line[open] == '.' && indexerName.Length > 0 && indexerName != "Item" && indexerName != "this")
        {
            int nameStart = StatementScan.NextNonSpace(line, open + 1);
            if (nameStart == -1 || string.CompareOrdinal(line, nameStart, indexerName, 0, indexerName.Length) != 0)
                return;
            int afterName = nameStart + indexerName.Length;
            // Stops a prefix match: indexer "Items" must not match "ItemsCount[i]".
            if (afterName < line.Length && StatementScan.IsIdentifierChar(line[afterName]))
                return;
            getter = getterName + indexerName;
            setter = setterName + indexerName;
            open = StatementScan.NextNonSpace(line, afterName);
            if (open == -1)
                return;
        }
        if (line[open] != '[')
            return;

        int close = Brackets.FindClosing(line, open);
        if (close == -1)
            return;
        string index = line.Substring(open + 1, close - open - 1).Trim();

        int afterClose = StatementScan.NextNonSpace(line, close + 1);
        if (afterClose > -1 && StatementScan.IsPlainAssignment(line, afterClose))
        {
            int valueStart = StatementScan.NextNonSpace(line, afterClose + 1);
            if (valueStart > -1)
            {
                int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
                string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
                // replaceStart stays before ".Items", so the property name is replaced together
                // with the brackets.
                line = StatementScan.Replace(line, replaceStart, valueEnd - replaceStart, "." + setter + "(" + index + ", " + value + ")");
                return;
            }
        }
        // "[i] += v" and "[i]++" set the element to a value computed from it: ".set(i, x.get(i) + v)".
        string element = TypeResolver.GetQualifierBefore(line, end, QualifierOptions.None) + "." + getter + "(" + index + ")";
        if (afterClose > -1 && (StatementScan.IsAt(line, afterClose, "++") || StatementScan.IsAt(line, afterClose, "--")))
        {
            // "x[i]++" becomes ".set(i, x.get(i) + 1)". The prefix form "++x[i]" is not matched
            // here.
            line = StatementScan.Replace(line, replaceStart, afterClose + 2 - replaceStart, "." + setter + "(" + index + ", " + element + " " + line[afterClose] + " 1)");
            return;
        }
        foreach (string compound in new[] { "<<=", ">>=", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=" })
        {
            if (afterClose == -1 || !StatementScan.IsAt(line, afterClose, compound))
                continue;
            int valueStart = StatementScan.NextNonSpace(line, afterClose + compound.Length);
            // A compound operator with nothing after it leaves the line unchanged.
            if (valueStart == -1)
                return;
            int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
            string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
            // Keeps precedence: "x[i] *= a + b" becomes ".set(i, x.get(i) * (a + b))".
            if (CodeParsing.IsCompoundExpression(value))
                value = "(" + value + ")";
            line = StatementScan.Replace(line, replaceStart, valueEnd - replaceStart, "." + setter + "(" + index + ", " + element + " " + compound.TrimEnd('=') + " " + value + ")");
            return;
        }
        // With no assignment, increment or compound operator after the brackets, the access is a
        // read.
        line = StatementScan.Replace(line, replaceStart, close + 1 - replaceStart, "." + getter + "(" + index + ")");
    }
}
