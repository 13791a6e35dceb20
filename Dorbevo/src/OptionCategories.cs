/*
 * Holds the display names of option categories as string constants and decides which of them the
 * current product shows. All gives a fixed list of eleven categories. IsAvailable checks any
 * category name against flags on Product and returns false only for five category and product
 * combinations.
 */
using System.Collections.Generic;

internal static class OptionCategories
{
    public const string CustomStringReplacements = "Custom String Replacements";
    public const string WhiteSpaceFormattingOptions = "White Space Formatting Options";
    public const string ConversionMessageOptions = "Conversion Message Options";
    public const string AdditionsAndOmissions = "Additions and Omissions";
    public const string TypeAndMemberReplacements = "Type and Member Replacements";
    public const string NamingConventions = "Naming Conventions";
    public const string PackageAndFileOptions = "Package and File Options";
    public const string LibraryFreeFunctionReplacements = "Library Free Function Replacements";
    public const string HeaderFileOptions = "Header File Options";
    public const string SystemHeaders = "System Headers";
    public const string AdditionalStackAllocationTypes = "Additional Stack Allocation Types";
    /// <summary>
    /// Has the same text as HeaderFileOptions, so the two constants compare equal, and IsAvailable
    /// or any lookup by name cannot tell them apart.
    /// </summary>
    public const string TargetHeaderFileOptions = "Header File Options";
    public const string MemoryManagement = "Memory Management";
    public const string StandardLibraryOptions = "Standard Library Options";
    public const string ProjectConversionGroups = "Project Conversion Groups";
    public const string SnippetAndFolderConversionAssemblies = "Snippet and Folder Conversion Assemblies";
    public const string AssumedImportedNamespacesForSnippets = "Assumed Imported Namespaces for Snippets";
    public const string IgnoredAssembliesForProjectConversion = "Ignored Assemblies for Project Conversion";
    public const string ProjectConversionOptions = "Project Conversion Options";
    public const string OmitTypesFromConversion = "Omit Types from Conversion";
    public const string MiscellaneousOptions = "Miscellaneous Options";
    public const string CPlusPlusTypesToStructs = "C++ Types to Convert to C# Structs";
    public const string DotNetToJavaClassLibraryOptions = ".NET to Java Class Library Options";
    public const string JavaClassLibraryToDotNetOptions = "Java Class Library to .NET Options";
    public const string VbSyntaxOptions = "VB Syntax Options";
    public const string PreprocessorRegionOptions = "Preprocessor #region Options";
    public const string EnhancementOptions = "Enhancement Options";
    public const string VisualBasicNamespaceOptions = "Microsoft.VisualBasic Namespace Options";

    public static IReadOnlyList<string> All
    {
        get
        {
            // The eleven names appear in alphabetical order of their text, and the other constants
            // are absent from the list. The collection expression builds a new list on each read.
            return [AdditionsAndOmissions, ConversionMessageOptions, CustomStringReplacements, HeaderFileOptions, LibraryFreeFunctionReplacements, MiscellaneousOptions, NamingConventions, PackageAndFileOptions, SystemHeaders, TypeAndMemberReplacements, WhiteSpaceFormattingOptions];
        }
    }

    /// <summary>
    /// Any name that none of the five checks below matches counts as available, including an
    /// unknown or empty string.
    /// </summary>
    public static bool IsAvailable(string category)
    {
        if (Product.OmitsPackageOptions && category == PackageAndFileOptions)
        {
            return false;
        }
        if (Product.OmitsSystemHeaders && category == SystemHeaders)
        {
            return false;
        }
        // Project conversion groups and ignored assemblies are hidden when the source is Java or
        // C++, and project conversion options are hidden for VB to C# and C# to VB. For example,
        // ProjectConversionGroups returns false here on a C++ source product.
        if ((Product.IsJavaSource || Product.IsCPlusPlusSource) && category == ProjectConversionGroups)
        {
            return false;
        }
        if ((Product.IsVbToCSharp || Product.IsCSharpToVb) && category == ProjectConversionOptions)
        {
            return false;
        }
        if ((Product.IsJavaSource || Product.IsCPlusPlusSource) && category == IgnoredAssembliesForProjectConversion)
        {
            return false;
        }
        return true;
    }
}
