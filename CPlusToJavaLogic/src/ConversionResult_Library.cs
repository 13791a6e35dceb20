/*
 * Adds the single library-related message, about C++ memory management functions, to a
 * caller-owned code-to-message table.
 */
using System.Collections.Generic;

/// <summary>
/// Messages about C++ library functions that have no target-language counterpart.
/// </summary>
internal static class ConversionResult_Library
{
    /// <summary>
    /// Throws ArgumentException from Add if MemoryMgtFunction is already in the map.
    /// </summary>
    public static void AddConversionResults(Dictionary<Convert_Program_Status.Conversion_Result_Codes_Enum,
        Conversion_Result_Code_Properties_Struct> resultCodesToPropertiesMap)
    {
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.MemoryMgtFunction,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to the following C++ memory management function:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));
    }
}
