/// <summary>
/// Lists four filter kinds; with no explicit values they number zero to three.
/// </summary>
internal enum ConversionFilter
{
    BypassTypes,
    CPlusToCSharpStructTargets,
    DotNetSourceAssumedNamespaces,
    DotNetSourceIgnoredAssemblies
}
