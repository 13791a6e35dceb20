/*
 * Converts small C++ functions with the default options and checks the Java for arrow member
 * access in iterator loops, pointer assignment and in-place element updates. Each test converts
 * one snippet and checks substrings of the result.
 */
using Xunit;

/// <summary>
/// Issue 19: common loops, pointers and container updates through the snippet conversion the main
/// window's Convert button runs, with the default options.
/// </summary>
public class LoopAndPointerTests
{
    [Fact]
    public void MemberReachedThroughAnArrowIsConvertedWithoutAnException()
    {
        string java = TestApp.ConvertSnippet("struct Item { int qty; int weight() const { return qty * 2; } };\n"
            + "int total(std::map<std::string, Item>& items) { int t = 0; for (std::map<std::string, Item>::iterator it = items.begin(); it != items.end(); ++it) t += it->second.weight(); return t; }\n"
            + "void keys(const std::map<std::string, int>& counts) { for (auto it = counts.begin(); it != counts.end(); ++it) { std::string k = it->first.c_str(); } }");

        Assert.Contains("t += it.second.weight();", java);
        Assert.Contains("String k = it.first", java);
    }

    [Fact]
    public void AssigningAPointerCopiesNothing()
    {
        string java = TestApp.ConvertSnippet("struct Node { int key; Node* next; };\n"
            + "int len(Node* head, Node other) { int c = 0; Node* cur = head; while (cur != nullptr) { c++; cur = cur->next; } Node* p = &other; p = head; return c; }");

        Assert.Contains("cur = cur.next;", java);
        // Taking the address of other becomes a plain reference to it, and a later reassignment
        // just rebinds p.
        Assert.Contains("Node p = other;", java);
        Assert.Contains("p = head;", java);
        // No copyFrom call may appear anywhere, which shows that no pointer assignment was turned
        // into a copy of a value.
        Assert.DoesNotContain("copyFrom", java);
    }

    [Fact]
    public void ElementUpdatedInPlaceIsReadThenSet()
    {
        // Each map or vector update becomes a read of the element followed by a set. The right
        // side of *= is put in parentheses to keep its grouping: v[a] *= b + 1 gives v.get(a) * (b
        // + 1).
        string java = TestApp.ConvertSnippet("void add(std::map<std::string, int>& m, std::vector<int>& v, const std::string& w, int a, int b) { m[w]++; m[w] += a; m[w] = b; v[a] *= b + 1; v[a]--; }");

        foreach (string expected in new[] { "m.put(w, m.get(w) + 1);", "m.put(w, m.get(w) + a);", "m.put(w, b);", "v.set(a, v.get(a) * (b + 1));", "v.set(a, v.get(a) - 1);" })
            Assert.Contains(expected, java);
    }
}
