/// <summary>
/// Clean-up of the whole converted result: C++ references written with a partial namespace
/// ("B::T" after "using namespace A;") are expanded to their full namespace.
/// </summary>
internal static class ConversionCleanup
{
    public static void Reset() => NamespaceUsings.Reset();

    public static void Apply(ref string code) => NamespaceUsings.ShortenReferences(ref code);
}
