/*
 * Converts snippets with the default options and checks two cases. In the first, a name begins
 * with the letters of a keyword, such as double with do, or returnCode and throwCount with return
 * and throw. In the second, an element of a vector or map is assigned a value that must be
 * converted as well.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issue 23: names that begin with a keyword's letters, and the value of an indexed assignment,
/// through the snippet conversion the main window's Convert button runs, with the default options.
/// </summary>
public class KeywordAndAssignedValueTests
{
    [Fact]
    public void FunctionReturningDoubleIsNotTakenForADoStatement()
    {
        // The return type double begins with "do", and the function must still become a method in
        // Globals rather than a do statement.
        string java = TestApp.ConvertSnippet("#include <vector>\ndouble average(const std::vector<double>& v) {\n    double s = 0;\n    for (double x : v) s += x;\n    return v.empty() ? 0 : s / v.size();\n}");

        Assert.Contains("public class Globals", java);
        Assert.Contains("public static double average(java.util.ArrayList<Double> v)", java);
        Assert.Contains("return v.isEmpty() ? 0 : s / v.size();", java);
    }

    [Fact]
    public void BreakAfterANameBeginningWithReturnOrThrowIsKept()
    {
        string java = TestApp.ConvertSnippet("int pick(int a) {\n    int returnCode = 0;\n    int throwCount = 0;\n    switch (a) {\n    case 1:\n        returnCode = 10;\n        break;\n"
            + "    case 2:\n        throwCount++;\n        break;\n    default:\n        returnCode = 30;\n        break;\n    }\n    return returnCode + throwCount;\n}");

        // The snippet has exactly three breaks, so a count of 3 means none was dropped after the
        // lines that begin with returnCode or throwCount. \b counts only the whole word.
        Assert.Equal(3, Regex.Matches(java, @"\bbreak;").Count);
    }

    [Fact]
    public void ValueOfAnIndexedAssignmentIsConverted()
    {
        // Each right-hand side needs converting too: w[i] becomes w.get(i) and s.size() becomes
        // s.length(). A compound += becomes a set of the element's own get plus the value.
        string java = TestApp.ConvertSnippet("#include <vector>\n#include <string>\n#include <map>\n"
            + "void fill(std::vector<int>& v, std::vector<int>& w, std::string s, std::map<std::string, int>& m, int i) {\n"
            + "    v[i] = w[i] + 1;\n    v[1] = v[0] + 1;\n    v[0] = s.size();\n    m[\"a\"] = m[\"b\"] + 1;\n    v[i] += w[i];\n}");

        foreach (string expected in new[] { "v.set(i, w.get(i) + 1);", "v.set(1, v.get(0) + 1);", "v.set(0, s.length());", "m.put(\"a\", m.get(\"b\") + 1);", "v.set(i, v.get(i) + w.get(i));" })
            Assert.Contains(expected, java);
    }
}
