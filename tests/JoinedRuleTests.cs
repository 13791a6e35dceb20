using Xunit;

/// <summary>
/// First-commit rules joined to the conversion, through the snippet conversion as the main
/// window's Convert button runs it.
/// </summary>
public class JoinedRuleTests
{
    [Fact]
    public void DeclarationRulesAndWarnings()
    {
        // Foo::bar has no declaration anywhere in the snippet, which produces the warning.
        // ui::Widget is first declared inside its namespace and then defined under its qualified
        // name, and it comes out as a plain class.
        string java = TestApp.ConvertSnippet("extern int counter;\ntemplate <typename T>\nclass Wrapper : public T\n{\n};\nstruct Opts\n{\n    int native;\n};\n"
            + "void move(struct Pos { int a; } p, int d)\n{\n}\nvoid Foo::bar(int a)\n{\n    int b = a;\n}\nnamespace ui\n{\nclass Widget;\n}\nclass ui::Widget\n{\n};\n");

        Assert.DoesNotContain("extern", java);
        Assert.Contains("// TODO TASK: A Java class cannot inherit from its type parameter:\r\npublic class Wrapper<T> extends T", java);
        Assert.Contains("// TODO TASK: There is no equivalent in Java to defining a struct in a parameter list:\r\n    public static void move(", java);
        Assert.Contains("// TODO TASK: The declaration of the following method implementation was not found:", java);
        Assert.Contains("public class Widget\r\n{", java);
    }

    [Fact]
    public void StatementRules()
    {
        // count is static but is read through the instance c. The member named native collides
        // with a Java keyword. The lambda has no parameter list, and a break follows a return in
        // the switch.
        string java = TestApp.ConvertSnippet("class Counter\n{\npublic:\n    static int count;\n    int native;\n};\nclass Worker\n{\npublic:\n    void run(int n)\n    {\n"
            + "        int* p = reinterpret_cast<int*>(n);\n        Counter c;\n        int k = c.count;\n        c.native = 2;\n        auto f = [] -> int { return 1; };\n"
            + "        switch (n)\n        {\n        case 1:\n            return;\n            break;\n        }\n        std::lock_guard<std::mutex> guard(mtx);\n        k++;\n    }\n    std::mutex mtx;\n};\n");

        Assert.Contains("// TODO TASK: There is no equivalent in Java to 'reinterpret_cast':", java);
        Assert.Contains("int k = Counter.count;", java);
        // The keyword clash is settled by appending the keyword renaming tag, which is "_Keyword"
        // after ClearSettings.
        Assert.Contains("c.native_Keyword = 2;", java);
        Assert.Contains("auto f = () -> { return 1; };", java);
        // The only break in the snippet follows a return, which cannot be passed, so no break is
        // left in the output.
        Assert.DoesNotContain("break;", java);
        // The lock_guard becomes a synchronized block on the mutex that covers the rest of its
        // scope, here only k++, up to the end of the method.
        Assert.Contains("synchronized (mtx)\r\n        {\r\n            k++;\r\n        }\r\n    }", java);
    }
}
