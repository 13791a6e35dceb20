/*
 * Runs C++ snippets through TestApp.ConvertSnippet and looks for the Java that each joined rule
 * should produce. The three tests cover template calls with reference arguments, C library calls
 * and console reads that need helper classes, and using lines. Each assertion checks a substring,
 * so other text in the output does not matter.
 */
using Xunit;

/// <summary>
/// Issue 14, first-commit rules that nothing called: each is reached through the snippet
/// conversion, as the main window's Convert button runs it.
/// </summary>
public class JoinedHelperRuleTests
{
    [Fact]
    public void TemplateCallsAndReferenceTemporaries_UseTheTemplateArgumentAndIdentifierRules()
    {
        // The explicit argument in maxOf<int> is dropped. Passing arr[2] to an int& parameter
        // needs a temporary, named from the expression without its brackets: arr[2] gives
        // tempRef_arr2.
        string java = TestApp.ConvertSnippet("template <typename T>\nT maxOf(T a, T b)\n{\n    return a > b ? a : b;\n}\nvoid bump(int& v)\n{\n    v++;\n}\n"
            + "void g(int arr[])\n{\n    int m = maxOf<int>(1, 2);\n    bump(arr[2]);\n}\n");
        Assert.Contains("int m = maxOf(1, 2);", java);
        Assert.Contains("helpers.RefObject<Integer> tempRef_arr2 = new helpers.RefObject<Integer>(arr[2]);", java);
    }

    [Fact]
    public void CLibraryCallsAndReads_CallTheHelperClassesTheSnippetAppends()
    {
        // The second strtok call passes nullptr to go on tokenising the same buffer. realloc is
        // tested both on an int array and on an array of the user type Vec, whose padding helper
        // is named after that type.
        string java = TestApp.ConvertSnippet("struct Vec { int x; };\nvoid f(char* buf, int n)\n{\n    char* tok = strtok(buf, \" \");\n    if (isxdigit(buf[0]))\n        tok = strtok(nullptr, \" \");\n"
            + "    int k;\n    std::cin >> k;\n    if (std::cin.fail())\n        return;\n    int* data = (int*)malloc(sizeof(int) * 4);\n    data[0] = k;\n"
            + "    data = (int*)realloc(data, n * sizeof(int));\n    Vec* vs = new Vec[2];\n    vs = (Vec*)realloc(vs, sizeof(Vec) * n);\n}\n");
        Assert.Contains("String tok = helpers.StringFunctions.strTok(buf, \" \");", java);
        Assert.Contains("if (helpers.StringFunctions.isXDigit(", java);
        Assert.Contains("k = Integer.parseInt(ConsoleInput.readToWhiteSpace(true));", java);
        Assert.Contains("if (!ConsoleInput.lastReadWasGood())", java);
        // realloc with a new element count becomes a padding call that takes the length n first
        // and then the old array.
        Assert.Contains("data = Arrays.padIntArrayWithNull(n, data);", java);
        Assert.Contains("vs = Arrays.padWithDefaultVecInstances(n, vs);", java);
        // HelperFlags.appendActiveHelperFilesToOutput: the classes called follow the code.
        Assert.Contains("public static String strTok(String stringToTokenize, String delimiters)", java);
        Assert.Contains("public static boolean lastReadWasGood()", java);
        Assert.Contains("public static Vec[] padWithDefaultVecInstances(int length, Vec[] existingItems)", java);
    }

    [Fact]
    public void UsingLines_ImportAKnownNamespaceAndDropOthers()
    {
        // The snippet has two using lines for std and two for geo. Only the geo lines become
        // imports, one for the whole namespace and one for a single name.
        string java = TestApp.ConvertSnippet("using namespace std;\nnamespace geo\n{\n    class Pt\n    {\n    public:\n        int x;\n    };\n}\nusing namespace geo;\nusing geo::Pt;\nusing std::cout;\n"
            + "void use()\n{\n    Pt p;\n}\n");
        Assert.Contains("import geo.*;", java);
        Assert.Contains("import geo.Pt;", java);
        Assert.DoesNotContain("using", java);
        Assert.DoesNotContain("import std", java);
    }
}
