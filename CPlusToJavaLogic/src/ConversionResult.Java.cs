/*
 * Fills a map from conversion result codes to their message properties for C++ to Java conversion.
 * Shared entries come first from three registration helpers, and the Java-specific entries are
 * then added one by one. Each entry pairs a code with a message prefix, a category (Task, Warning
 * or Note) and a boolean flag. Dictionary.Add throws when a key is already present, so each code
 * may reach the map only once. This method therefore needs a fresh map, and no code added here may
 * also be added by the helpers it calls first.
 */
using System.Collections.Generic;

internal static class ConversionResult_Java
{
    public static void ConversionResult_Java_SetUpConversionOptions(Dictionary<Convert_Program_Status.Conversion_Result_Codes_Enum,
        Conversion_Result_Code_Properties_Struct> resultCodesToPropertiesMap)
    {
        // Entries shared by every target language go in first. The caller's map is filled in place
        // and nothing is returned.
        Convert_Program_Status.AddConversionResultsCommonToAllLanguages(resultCodesToPropertiesMap);
        
        // Common and library entries follow. A code they add must not appear again among the Java
        // entries below, or Add throws ArgumentException.
        ConversionResult_Common.AddConversionResults(resultCodesToPropertiesMap);
        
        ConversionResult_Library.AddConversionResults(resultCodesToPropertiesMap);

        // Message texts are concatenated once, when this runs. AppCore.CurrentProductName and
        // Conversion_Language.TargetLanguageName must already hold their final values, because
        // later changes do not reach the stored text.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.TemplatedLambda,
            new Conversion_Result_Code_Properties_Struct("Templated lambdas are not converted by " +
            AppCore.CurrentProductName + ":", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        // This is the only entry here in the Warning category; every other entry is Task or Note.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusTemplateSpecifierWasReplaced,
            new Conversion_Result_Code_Properties_Struct("The original C++ template specifier was replaced with a " +
            Conversion_Language.TargetLanguageName + " generic specifier, which may not produce the same behavior:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Warning, true));

        // This entry, the one above and the five std::format entries below are the only ones that
        // name the language through TargetLanguageName. Every later message writes 'Java'
        // literally or names no language.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.MultipleInheritance,
            new Conversion_Result_Code_Properties_Struct("Multiple inheritance is not available in " +
            Conversion_Language.TargetLanguageName + ":", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Five std::format codes follow, one per format-spec feature: presentation type, sign,
        // alternate form, fill character and center alignment. All are Task entries with false as
        // the flag, so each unsupported part of a format spec can be reported under its own code.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToStdFormatType,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to this std::format presentation type:", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToStdFormatSignOption,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to the std::format sign option:", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToStdFormatAlternateForm,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to std::format 'alternate form':", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToStdFormatFillChar,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to the std::format fill character specified:", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToStdFormatCenterAlignment,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to std::format center alignment:", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Lambda default values get their own code, separate from OverloadedMethodsCreated below,
        // which covers default values on method parameters.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.LambdaDefaultParameterValue,
            new Conversion_Result_Code_Properties_Struct("Java does not allow lambda parameter default values:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        // The two name-conflict codes are in the Note category, as are OverloadedMethodsCreated
        // and both static-local-variable codes.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.FieldNameConflictsWithMethodName,
            new Conversion_Result_Code_Properties_Struct("Field name conflicts with a method name of the current type:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.MethodNameConflictsWithOtherMethodName,
            new Conversion_Result_Code_Properties_Struct("Method name conflicts with another method's changed name:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusAttribute,
            new Conversion_Result_Code_Properties_Struct("Java annotations will not correspond to C++ attributes:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.DefineConstantDefinedInDifferentWays,
            new Conversion_Result_Code_Properties_Struct("The following #define constant was defined in different ways:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // A C++ Compare returns a bool telling whether the first argument goes before the second.
        // A Java Comparator returns a negative, zero or positive int instead, so a comparator
        // carried over as is has to be rewritten to return that int.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToCompareParameterOfStandardSort,
            new Conversion_Result_Code_Properties_Struct("The 'Compare' parameter of std::sort produces a boolean value, while the Java Comparator parameter produces a tri-state result:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        // Like TemplatedLambda, this message names the product through AppCore.CurrentProductName
        // instead of naming the target language.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ContractAttributesNotConverted,
            new Conversion_Result_Code_Properties_Struct("The contract attributes 'expects' and 'ensures' are not converted by " +
            AppCore.CurrentProductName + ":", Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.OverloadedMethodsCreated,
            new Conversion_Result_Code_Properties_Struct("Java does not allow default values for parameters. Overloaded methods are inserted above:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, true));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.DecompositionDeclaration,
            new Conversion_Result_Code_Properties_Struct("Decomposition declarations are not available in Java:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToDesignatedInitializers,
            new Conversion_Result_Code_Properties_Struct("Java has no equivalent to C++20 designated initializers:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CallsToPostIncrementAndPostIncrementInControlStatements,
            new Conversion_Result_Code_Properties_Struct("Calls to post-increment and post-decrement operators in control statements must be converted manually.",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ComparisonInvolvingNullableTypeInstances,
            new Conversion_Result_Code_Properties_Struct("Comparisons involving nullable type instances are not converted to null-value logic:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToVolatileVariables,
            new Conversion_Result_Code_Properties_Struct("'volatile' has a different meaning in Java:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));
        
        // StaticLocalVariableMoved and StaticLocalVariable form a pair. The first text describes
        // the declaration at its new place just before the method, and the second marks the
        // variable that used to be a static local.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.StaticLocalVariableMoved,
            new Conversion_Result_Code_Properties_Struct("This static local variable declaration (not allowed in Java) has been moved just prior to the method:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));
        
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.StaticLocalVariable,
            new Conversion_Result_Code_Properties_Struct("This was formerly a static local variable declaration (not allowed in Java):",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.EnterDllNameInLoadLibraryCall,
            new Conversion_Result_Code_Properties_Struct("Enter the dll name in the loadLibrary call for the dll containing this method:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, true));

        // Namespace aliases, gotos and labels, sizeof and unconvertible operators close the list,
        // all as Task entries with false as the flag.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToNamespaceAliases,
            new Conversion_Result_Code_Properties_Struct("There is no Java equivalent to C++ namespace aliases:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoGotosOrLabels,
            new Conversion_Result_Code_Properties_Struct("There are no gotos or labels in Java:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToSizeOf,
            new Conversion_Result_Code_Properties_Struct("There is no Java equivalent to 'sizeof':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // To add a Java code, add a line here with a code that none of the three helper calls at
        // the top registers.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.OperatorCannotBeConverted,
            new Conversion_Result_Code_Properties_Struct("The following operator cannot be converted to Java:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));
    }
}
