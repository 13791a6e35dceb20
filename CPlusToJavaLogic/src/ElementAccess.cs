/// <summary>
/// How a subscript on a variable is converted: not at all, as an array of objects, as a
/// collection element (get/set) or through the indexer of a non-generic type.
/// </summary>
public enum ElementAccess
{
    None,
    ArrayObjectType,
    CollectionElement,
    NonGenericTypeWithIndexer
}
