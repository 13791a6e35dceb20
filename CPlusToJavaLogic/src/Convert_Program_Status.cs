// Every message id in the passes is one value of Conversion_Result_Codes_Enum; the passes name the
// enum in their own words.
global using ConversionIssue = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using ConversionNote = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using NoteKind = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using ErrorKind = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using ErrorMessage = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using ConversionErrorMessages = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using ConversionFeature = Convert_Program_Status.Conversion_Result_Codes_Enum;

using System.Collections.Generic;

/// <summary>
/// The one table of conversion messages (text, category and flag per result code), and the
/// results reported for the whole conversion.
/// </summary>
internal static class Convert_Program_Status
{
    internal enum Conversion_Result_Categories_Enum
    {
        Task,
        Warning,
        Note
    }

    /// <summary>
    /// Keys of both the message table and the whole-conversion result list; the global using
    /// aliases at the top of the file are all names for this enum. Values are implicit from AlignAs
    /// = 0 in declaration order, so inserting a member renumbers every member after it.
    /// </summary>
    internal enum Conversion_Result_Codes_Enum
    {
        AlignAs,
        AlignOf,
        BitwiseNotOrShiftRightOperationsYieldDifferentResults,
        CPlus20Coroutines,
        CPlusAttribute,
        CPlusAttributesIgnored,
        CPlusNestedTemplates,
        CPlusTemplateSpecializationIsRemoved,
        CPlusTemplateSpecifierCannotBeConverted,
        CPlusTemplateSpecifierWasReplaced,
        CPlusTemplateSpecifiersContainingDefaultsCannotBeConverted,
        CallsToPostIncrementAndPostIncrementInControlStatements,
        ClassCannotInheritFromTypeParameter,
        ComparisonInvolvingNullableTypeInstances,
        ConceptsNotConverted,
        ConditionalTypeDef,
        ConstexprLambda,
        ConstexprVirtual,
        ConstraintsNotConverted,
        ContractAttributesNotConverted,
        CopyAssignment,
        CopyConstructor,
        DecompositionDeclaration,
        DefineConstantDefinedInDifferentWays,
        DefineMacroDefinedInPreprocessorConditionalAndCannotBeReplaced,
        DefineMacroIgnored,
        EnterDllNameInLoadLibraryCall,
        EnumsMustBeNamed,
        FieldNameConflictsWithMethodName,
        IfConsteval,
        IfConstexpr,
        ImplementationOfTypeNotFound,
        InlineNamespaces,
        InvalidSyntax,
        LambdaDefaultParameterValue,
        LambdasCapturingParameterPacksCannotBeConverted,
        LineCouldNotBeConverted,
        MemberNamedSameAsNestedType,
        MemoryMgtFunction,
        MethodDeclarationNotFound,
        MethodImplementationNotFound,
        MethodNameConflictsWithOtherMethodName,
        MostDeclSpecModifiersCannotBeConverted,
        MultipleInheritance,
        NoConceptOfPrivateInheritance,
        NoConceptOfProtectedInheritance,
        NoEquivalentToCompareParameterOfStandardSort,
        NoEquivalentToConstCast,
        NoEquivalentToDecltype,
        NoEquivalentToDefiningStructInParameterList,
        NoEquivalentToDesignatedInitializers,
        NoEquivalentToEqualsDefault,
        NoEquivalentToEqualsDelete,
        NoEquivalentToNamespaceAliases,
        NoEquivalentToReinterpretCast,
        NoEquivalentToSizeOf,
        NoEquivalentToStdFormatAlternateForm,
        NoEquivalentToStdFormatCenterAlignment,
        NoEquivalentToStdFormatFillChar,
        NoEquivalentToStdFormatSignOption,
        NoEquivalentToStdFormatType,
        NoEquivalentToTheFollowingMacro,
        NoEquivalentToVariadicTemplates,
        NoEquivalentToVolatileVariables,
        NoEscapingQuestionMark,
        NoGotosOrLabels,
        NoNeedOfForwardClassDeclarations,
        NoNeedToExportTemplateClasses,
        NoNeedToImportTemplateClasses,
        OnlyLambdasHavingAllLocalsPassedByReferenceCanBeConverted,
        OperatorCannotBeConverted,
        OverloadedMethodsCreated,
        PointerArithmeticOnArray,
        SpaceshipOperator,
        StatementInterruptedByPreprocessor,
        StaticAssert,
        StaticLocalVariable,
        StaticLocalVariableMoved,
        TargetLanguageDoesNotAllowEmbeddedAssemblyInstructions,
        TemplatedLambda,
        UsingEnum,
        /// <summary>
        /// A code added here also needs an entry in the message table: GetNoteLine indexes the
        /// table directly and throws KeyNotFoundException for a code without one.
        /// </summary>
        EnumLineCommentRepeated
    }

    internal enum Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum
    {
        ElseIfBlock,
        ElseBlock
    }

    /// <summary>
    /// Built once by CreateTable during static initialization, before conversionResults, since
    /// static initializers run in textual order. An exception from filling the table, such as a
    /// duplicate Add, surfaces as TypeInitializationException on the first use of the class.
    /// </summary>
    private static readonly Dictionary<Conversion_Result_Codes_Enum, Conversion_Result_Code_Properties_Struct> resultCodesToProperties = CreateTable();

    /// <summary>
    /// Shared static state holding each whole-conversion code once, in the order first reported; it
    /// keeps its contents until ClearConversionResults runs.
    /// </summary>
    private static readonly List<Conversion_Result_Codes_Enum> conversionResults = new List<Conversion_Result_Codes_Enum>();

    /// <summary>
    /// Starts from an empty map and lets ConversionResult_Java's setup fill it; the map is returned
    /// with whatever entries that setup added.
    /// </summary>
    private static Dictionary<Conversion_Result_Codes_Enum, Conversion_Result_Code_Properties_Struct> CreateTable()
    {
        var table = new Dictionary<Conversion_Result_Codes_Enum, Conversion_Result_Code_Properties_Struct>();
        ConversionResult_Java.ConversionResult_Java_SetUpConversionOptions(table);
        return table;
    }

    /// <summary>
    /// The results reported for the whole conversion, each once, in the order first reported.
    /// </summary>
    public static IReadOnlyList<Conversion_Result_Codes_Enum> ConversionResults => conversionResults;

    /// <summary>
    /// Records a result that applies to the whole conversion rather than to one line; repeats are
    /// ignored. Its note is written once, before the line being converted.
    /// </summary>
    public static void AddConversionResult(Conversion_Result_Codes_Enum resultCode)
    {
        // Contains scans the list linearly; a code already recorded returns here without being
        // added or logged again.
        if (!conversionResults.Contains(resultCode))
        {
            conversionResults.Add(resultCode);
            // Logging runs only after the first add of a code, so each code is logged once between
            // clears.
            MessageLogger.Log(resultCode);
        }
    }

    /// <summary>
    /// Empties only the result list, not the message table; a code reported after a clear is added
    /// and logged again.
    /// </summary>
    public static void ClearConversionResults()
    {
        conversionResults.Clear();
    }

    /// <summary>
    /// Returns the comment line reporting a message, e.g. "// TODO TASK: There are no gotos or
    /// labels in Java: goto end".
    /// </summary>
    public static string GetNoteLine(Conversion_Result_Codes_Enum resultCode, string detail)
    {
        // The indexer does not fall back to a default: a code with no table entry throws
        // KeyNotFoundException.
        Conversion_Result_Code_Properties_Struct properties = resultCodesToProperties[resultCode];
        // The category alone decides the prefix; the message text carries no prefix of its own.
        string prefix = GetCommentPrefix(properties.Category);
        return string.IsNullOrEmpty(detail) ? prefix + properties.Message : prefix + properties.Message + " " + detail;
    }

    /// <summary>The start of the comment line of a message of the category, e.g. "// WARNING: ".</summary>
    public static string GetCommentPrefix(Conversion_Result_Categories_Enum category) => category switch
    {
        Conversion_Result_Categories_Enum.Task => "// TODO TASK: ",
        Conversion_Result_Categories_Enum.Warning => "// WARNING: ",
        _ => "// NOTE: "
    };

    /// <summary>
    /// Messages about the conversion itself rather than about a C++ feature.
    /// </summary>
    public static void AddConversionResultsCommonToAllLanguages(Dictionary<Conversion_Result_Codes_Enum,
        Conversion_Result_Code_Properties_Struct> resultCodesToPropertiesMap)
    {
        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.LineCouldNotBeConverted,
            new Conversion_Result_Code_Properties_Struct("The following line could not be converted:",
            Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.InvalidSyntax,
            new Conversion_Result_Code_Properties_Struct("The following line has invalid syntax:",
            Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.StatementInterruptedByPreprocessor,
            new Conversion_Result_Code_Properties_Struct("The following statement was interrupted by a preprocessor directive:",
            Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.MethodDeclarationNotFound,
            new Conversion_Result_Code_Properties_Struct("The declaration of the following method implementation was not found:",
            Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.MethodImplementationNotFound,
            new Conversion_Result_Code_Properties_Struct("The implementation of the following method was not found:",
            Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.ImplementationOfTypeNotFound,
            new Conversion_Result_Code_Properties_Struct("The implementation of the following type was not found:",
            Conversion_Result_Categories_Enum.Task, false));

        // The only Note in this method, rendered as "// NOTE: The following #define macro was
        // ignored: " followed by the detail.
        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.DefineMacroIgnored,
            new Conversion_Result_Code_Properties_Struct("The following #define macro was ignored:",
            Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.DefineMacroDefinedInPreprocessorConditionalAndCannotBeReplaced,
            new Conversion_Result_Code_Properties_Struct("The following #define macro was defined in a preprocessor conditional and cannot be replaced in-line:",
            Conversion_Result_Categories_Enum.Task, false));

        // The only entry in this method that uses TargetLanguageName; the text is joined when this
        // method runs, so it holds the value the name had then.
        resultCodesToPropertiesMap.Add(Conversion_Result_Codes_Enum.NoEquivalentToTheFollowingMacro,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName +
            " to the following macro:", Conversion_Result_Categories_Enum.Task, false));
    }
}
