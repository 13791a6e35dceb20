/*
 * Keeps two process-wide lookup tables, one for default-parameter positions and one for
 * template-argument positions, each keyed by a member type name paired with a target type. The Add
 * methods register a pair of indexes, and the TryGet methods read them back through one shared
 * helper. Both tables are filled and read through the single Instance; nothing here ever clears
 * them.
 */
using System.Collections.Generic;

/// <summary>
/// For a member type that stands for a type parameter, where the concrete type is found: either
/// at an index of the target type's template arguments (default parameters) or at an index of the
/// member type's own template arguments.
/// </summary>
internal sealed class ClassConversion
{
    public static ClassConversion Instance { get; } = new ClassConversion();

    /// <summary>
    /// The key is the pair, so one member type name can hold different indexes for each target
    /// type.
    /// </summary>
    private readonly Dictionary<(string TypeName, string TargetType), (int TypeIndex, int TypeArgIndex)> defaultParameterIndexes = new Dictionary<(string TypeName, string TargetType), (int TypeIndex, int TypeArgIndex)>();
    private readonly Dictionary<(string TypeName, string TargetType), (int TypeIndex, int TypeArgIndex)> templateParameterIndexes = new Dictionary<(string TypeName, string TargetType), (int TypeIndex, int TypeArgIndex)>();

    private ClassConversion()
    {
    }

    public void AddDefaultParameterIndexes(string typeName, string targetType, int typeIndex, int typeArgIndex)
    {
        // Indexer assignment rather than Add, so registering the same pair again replaces the
        // earlier indexes instead of throwing.
        defaultParameterIndexes[(typeName, targetType)] = (typeIndex, typeArgIndex);
    }

    public void AddTemplateParameterIndexes(string typeName, string targetType, int typeIndex, int typeArgIndex)
    {
        templateParameterIndexes[(typeName, targetType)] = (typeIndex, typeArgIndex);
    }

    public bool TryGetDefaultParameterIndexes(string typeName, string targetType, out int typeIndex, out int typeArgIndex)
    {
        return TryGet(defaultParameterIndexes, typeName, targetType, out typeIndex, out typeArgIndex);
    }

    public bool TryGetTemplateParameterIndexes(string typeName, string targetType, out int typeIndex, out int typeArgIndex)
    {
        return TryGet(templateParameterIndexes, typeName, targetType, out typeIndex, out typeArgIndex);
    }

    private static bool TryGet(Dictionary<(string TypeName, string TargetType), (int TypeIndex, int TypeArgIndex)> indexes, string typeName, string targetType, out int typeIndex, out int typeArgIndex)
    {
        if (indexes.TryGetValue((typeName, targetType), out (int TypeIndex, int TypeArgIndex) found))
        {
            typeIndex = found.TypeIndex;
            typeArgIndex = found.TypeArgIndex;
            return true;
        }
        // Both outputs are -1 on a miss, so callers must check the return value before using
        // either as an index.
        typeIndex = -1;
        typeArgIndex = -1;
        return false;
    }
}
