/*
 * Converts whole snippets with TestApp.ConvertSnippet, which resets settings and conversion state
 * before each run. Each test then checks that particular Java fragments appear somewhere in the
 * result. Every test pairs C++ declarations with their uses, so a declaration's Java name or type
 * must agree with how its uses are rewritten. Contains is used throughout, so neither the
 * surrounding lines nor their order are tested.
 */
using Xunit;

/// <summary>
/// Issue 14: statements and declarations through the snippet conversion the main window's Convert
/// button runs, with the default options.
/// </summary>
public class StatementRuleTests
{
    [Fact]
    public void StandardContainerCallsBecomeJavaCollectionCalls()
    {
        // The member items is declared after fill uses it, and p is a reference parameter. All
        // must be recognised as containers, so member lookup does not depend on declaration order.
        string java = TestApp.ConvertSnippet("class Bag { void fill() { std::vector<int> v; std::map<std::string, int> m; v.push_back(3); int first = v[0]; m[\"k\"] = 4; items.push_back(first); bool e = v.empty(); }"
            + " void take(std::vector<int>& p) { p.push_back(1); } std::vector<int> items; };");

        foreach (string expected in new[] { "v.add(3);", "int first = v.get(0);", "m.put(\"k\", 4);", "items.add(first);", "boolean e = v.isEmpty();", "p.add(1);" })
            Assert.Contains(expected, java);
    }

    [Fact]
    public void OperatorDeclarationsTakeTheNamesTheirUsesCall()
    {
        string java = TestApp.ConvertSnippet("class Money { public: Money operator+(const Money& o) const; bool operator==(const Money& o) const; Money& operator++(); Money operator++(int); operator int() const; int& operator[](int i); int operator*() const; int cents; };\n"
            + "void f() { Money a; Money b; Money c = a + b; bool q = a == b; ++a; b = a++; for (int i = 0; i < 3; a++) { } int n = (int)a + a[1]; int k = *a; }");

        // Operator names map as follows: + to add, == to equalsTo, prefix ++ to increment, the int
        // conversion to toInt, [] to get, and unary * to dereference. Postfix "b = a++" becomes "b
        // = a; a.increment();", assigning first. The eight-space entry is the standalone "++a"
        // statement inside f's body.
        foreach (string expected in new[] { "public Money add(Money o);", "public boolean equalsTo(Money o);", "public Money increment();", "public int toInt();",
            "Money c = a.add(b);", "boolean q = a.equalsTo(b);", "        a.increment();\r\n", "b = a; a.increment();", "for (int i = 0; i < 3; a.increment())", "public int get(int i);", "int n = a.toInt() + a.get(1);", "int k = a.dereference();" })
            Assert.Contains(expected, java);
    }

    [Fact]
    public void IndexersReturningEachOthersTypeAreCalledInAChain()
    {
        // B is forward-declared so that A can refer to it. In x[0][1], x is an A, so [0] yields a
        // B, and [1] on that B yields an A. Both steps become get calls, and the reference A& is
        // declared as plain A.
        string java = TestApp.ConvertSnippet("class B;\nclass A\n{\npublic:\n    B& operator [](int i)\n    {\n        return *b;\n    }\n    B* b;\n};\n"
            + "class B\n{\npublic:\n    A& operator [](int i)\n    {\n        return *a;\n    }\n    A* a;\n};\nvoid f(A& x)\n{\n    A& y = x[0][1];\n}\n");

        Assert.Contains("A y = x.get(0).get(1);", java);
    }

    [Fact]
    public void OverloadDefinitionsTakeTheirOwnDeclarationsPlace()
    {
        // The definitions come in reverse order of the declarations. Each is matched by parameter
        // type and keeps its own access: f(int) public, f(double) private.
        string java = TestApp.ConvertSnippet("class P { public: void f(int a); private: void f(double b); };\nvoid P::f(double b) { }\nvoid P::f(int a) { }");

        Assert.Contains("public void f(int a)", java);
        Assert.Contains("private void f(double b)", java);
    }

    [Fact]
    public void TemporaryObjectsAreCreatedWithNew()
    {
        // Constructor-call expressions, Money(cents * 2), Money(4) and std::vector<int>(), each
        // become a new expression.
        string java = TestApp.ConvertSnippet("class Money { public: Money(int c) { cents = c; } Money twice() const { return Money(cents * 2); } int cents; };\n"
            + "void f() { std::vector<int> w = std::vector<int>(); std::vector<Money> ms; ms.push_back(Money(4)); }");

        Assert.Contains("return new Money(cents * 2);", java);
        Assert.Contains("java.util.ArrayList<Integer> w = new java.util.ArrayList<Integer>();", java);
        Assert.Contains("ms.add(new Money(4));", java);
    }

    [Fact]
    public void CaughtReferenceIsAPlainJavaVariable()
    {
        // A const std::exception& catch becomes a final RuntimeException, and what() becomes
        // getMessage().
        string java = TestApp.ConvertSnippet("void f() { try { g(); } catch (const std::exception& e) { log(e.what()); } }");

        Assert.Contains("catch (final RuntimeException e)", java);
        Assert.Contains("log(e.getMessage());", java);
    }

    [Fact]
    public void ExplicitIteratorTypesAreTheirContainersIterators()
    {
        // Both const_iterator and iterator map to the container's iterator type. The std::string*
        // element type is written as String.
        string java = TestApp.ConvertSnippet("struct Point { int x; };\nint sum(const std::vector<Point>& pts, std::map<int, std::string*>& names) { int total = 0;"
            + " for (std::vector<Point>::const_iterator it = pts.begin(); it != pts.end(); ++it) total += it->x;"
            + " for (std::map<int, std::string*>::iterator it = names.begin(); it != names.end(); ++it) { } return total; }");

        Assert.Contains("for (ArrayListIterator<Point> it = pts.begin();", java);
        Assert.Contains("for (TreeMapIterator<Integer, String> it = names.begin();", java);
    }

    [Fact]
    public void RangeForVariableIsDeclaredWithItsType()
    {
        // The auto range variable takes the element type String, and size() on a string becomes
        // length().
        string java = TestApp.ConvertSnippet("int count(const std::vector<std::string>& names) { int n = 0;"
            + " for (const std::string& s : names) n += s.size(); for (const auto& t : names) n += t.size(); return n; }");

        Assert.Contains("for (final String s : names)", java);
        Assert.Contains("for (final String t : names)", java);
        Assert.Contains("n += s.length();", java);
        Assert.Contains("n += t.length();", java);
    }
}
