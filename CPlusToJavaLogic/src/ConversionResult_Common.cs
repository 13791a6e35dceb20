/*
 * Fills a caller-owned map from result codes to message properties with entries about C++ language
 * features that the target language lacks or treats differently. Each entry pairs a code with its
 * text, a category (Task, Warning or Note) and a flag that is false in every entry here.
 * GetNoteLine later turns an entry into a comment line: the category picks the prefix, and any
 * detail follows the text after a space. That is why every text except the bitwise one ends with a
 * colon. Texts that name the target language splice in Conversion_Language.TargetLanguageName at
 * the moment this method runs.
 */
using System.Collections.Generic;

/// <summary>
/// Messages about C++ language features that the target language lacks or handles differently.
/// </summary>
internal static class ConversionResult_Common
{
    /// <summary>
    /// Changes the map in place and returns nothing. Dictionary.Add throws ArgumentException for a
    /// key already present, so a second call on the same map fails at AlignAs. Filling a code that
    /// another method also fills fails at that code, and entries added before it stay in the map. A
    /// null map throws NullReferenceException at the first Add.
    /// </summary>
    public static void AddConversionResults(Dictionary<Convert_Program_Status.Conversion_Result_Codes_Enum,
        Conversion_Result_Code_Properties_Struct> resultCodesToPropertiesMap)
    {
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.AlignAs,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'alignas':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Same Task shape as alignas; with a null or empty detail, GetNoteLine drops the space and
        // the rendered line ends at the colon.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.AlignOf,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'alignof':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // A Warning, so the prefix is "// WARNING: ". The text names Java directly rather than
        // through TargetLanguageName. It ends with a period, so a non-empty detail follows the
        // whole sentence after a space.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.BitwiseNotOrShiftRightOperationsYieldDifferentResults,
            new Conversion_Result_Code_Properties_Struct("Java has no unsigned integer types, so bitwise complement and right shift operations on values of unsigned C++ types may yield different results.",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Warning, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlus20Coroutines,
            new Conversion_Result_Code_Properties_Struct("C++20 coroutines are not converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusAttributesIgnored,
            new Conversion_Result_Code_Properties_Struct("C++ attributes are ignored:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusNestedTemplates,
            new Conversion_Result_Code_Properties_Struct("C++ nested templates are not converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // The reason (target generics cannot be specialized) is part of the text itself, so it
        // appears in every rendered line whatever detail follows.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusTemplateSpecializationIsRemoved,
            new Conversion_Result_Code_Properties_Struct("C++ template specialization is removed, since " + Conversion_Language.TargetLanguageName + " generics cannot be specialized:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusTemplateSpecifierCannotBeConverted,
            new Conversion_Result_Code_Properties_Struct("The following C++ template specifier cannot be converted to a " + Conversion_Language.TargetLanguageName + " generic specifier:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusTemplateSpecifiersContainingDefaultsCannotBeConverted,
            new Conversion_Result_Code_Properties_Struct("C++ template specifiers containing default arguments cannot be converted to " + Conversion_Language.TargetLanguageName + ":",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // The text speaks of any class, so only the appended detail ties a rendered line to a
        // particular declaration.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ClassCannotInheritFromTypeParameter,
            new Conversion_Result_Code_Properties_Struct("A " + Conversion_Language.TargetLanguageName + " class cannot inherit from its type parameter:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Kept as its own code, separate from ConstraintsNotConverted below, so concepts and
        // constraints can be reported independently, each with its own text.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ConceptsNotConverted,
            new Conversion_Result_Code_Properties_Struct("C++20 concepts are not converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ConditionalTypeDef,
            new Conversion_Result_Code_Properties_Struct("The following typedef is defined within a preprocessor conditional and is not converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Uses the same "There is no equivalent in ... to" pattern as alignas; the constexpr
        // virtual entry below differs only in the construct named.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ConstexprLambda,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to constexpr lambdas:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ConstexprVirtual,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to constexpr virtual functions:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.ConstraintsNotConverted,
            new Conversion_Result_Code_Properties_Struct("C++20 constraints are not converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Paired with CopyConstructor below: copying assignments get this text asking for a copy
        // method, and copying declarations get the copy-constructor text.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CopyAssignment,
            new Conversion_Result_Code_Properties_Struct("The following assignment copies an object, so the type needs a copy method:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.CopyConstructor,
            new Conversion_Result_Code_Properties_Struct("The following declaration copies an object, so the type needs a copy constructor:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Note category; the text starts with TargetLanguageName itself, so with "Java" it renders
        // as "// NOTE: Java enums must be named:" before the detail.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.EnumsMustBeNamed,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " enums must be named:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        // 'if consteval' and 'if constexpr' have separate codes, so each keyword is quoted in its
        // own text.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.IfConsteval,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'if consteval':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.IfConstexpr,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'if constexpr':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.InlineNamespaces,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to inline namespaces:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.LambdasCapturingParameterPacksCannotBeConverted,
            new Conversion_Result_Code_Properties_Struct("Lambdas capturing parameter packs cannot be converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Reports a naming clash as a Note, not a Task, so its prefix is "// NOTE: ".
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.MemberNamedSameAsNestedType,
            new Conversion_Result_Code_Properties_Struct("Member has the same name as a nested type of the current type:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.MostDeclSpecModifiersCannotBeConverted,
            new Conversion_Result_Code_Properties_Struct("Most __declspec modifiers cannot be converted to " + Conversion_Language.TargetLanguageName + ":",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Warning rather than Task, rendered with "// WARNING: ". The private and protected
        // inheritance entries share their wording and differ only in the inheritance kind named.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoConceptOfPrivateInheritance,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no concept of private inheritance:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Warning, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoConceptOfProtectedInheritance,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no concept of protected inheritance:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Warning, false));

        // Begins a run of "There is no equivalent in ... to" Task entries that differ only in the
        // construct named: const_cast, decltype, a struct defined in a parameter list, '=
        // default', '= delete', reinterpret_cast and variadic templates.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToConstCast,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'const_cast':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToDecltype,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'decltype':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToDefiningStructInParameterList,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to defining a struct in a parameter list:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // The C++ syntax "= default" sits inside single quotes in the text, as the keywords in the
        // neighbouring entries do.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToEqualsDefault,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to '= default':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToEqualsDelete,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to '= delete':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToReinterpretCast,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'reinterpret_cast':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToVariadicTemplates,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to variadic templates:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // In C# source, "\\?" is a backslash followed by a question mark, so the rendered note
        // shows the C++ escape as \? exactly.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoEscapingQuestionMark,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no escape sequence for the question mark (\\?):",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        // First of three consecutive Note entries saying that a C++ construct needs no target
        // counterpart: forward class declarations, then exporting and importing template classes.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedOfForwardClassDeclarations,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no need of forward class declarations:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedToExportTemplateClasses,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no need to export template classes:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedToImportTemplateClasses,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " has no need to import template classes:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.OnlyLambdasHavingAllLocalsPassedByReferenceCanBeConverted,
            new Conversion_Result_Code_Properties_Struct("Only lambdas having all locals passed by reference can be converted:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " does not allow pointer arithmetic on an array:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // The operator is spelled out as '<=>' in the text, so the rendered line names it even
        // when the detail is empty.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.SpaceshipOperator,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to the three-way comparison operator '<=>':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.StaticAssert,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'static_assert':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.TargetLanguageDoesNotAllowEmbeddedAssemblyInstructions,
            new Conversion_Result_Code_Properties_Struct(Conversion_Language.TargetLanguageName + " does not allow embedded assembly instructions:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // 'using enum' is a C++20 declaration; this Task entry keeps the "no equivalent" wording
        // used for the other quoted keywords.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.UsingEnum,
            new Conversion_Result_Code_Properties_Struct("There is no equivalent in " + Conversion_Language.TargetLanguageName + " to 'using enum':",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Task, false));

        // Logged when an enum line with several enumerators carries a comment: the comment is
        // then written before each enumerator taken from that line.
        resultCodesToPropertiesMap.Add(Convert_Program_Status.Conversion_Result_Codes_Enum.EnumLineCommentRepeated,
            new Conversion_Result_Code_Properties_Struct("The comment of the original enum line is repeated before each of its enumerators:",
            Convert_Program_Status.Conversion_Result_Categories_Enum.Note, false));
    }
}
