global using StlType = CollectionKind;

/// <summary>
/// The C++ standard containers (and the Java collections they become); None for other types.
/// StlType is the same enum.
/// </summary>
public enum CollectionKind
{
    None,
    STLVector,
    STLDeque,
    STLLinkedList,
    STLMap,
    STLUnorderedMap,
    STLSet,
    STLUnorderedSet,
    STLStack,
    STLQueue
}
