/// <summary>
/// The conversion options that the option dialogs show and save. Each value is kept in
/// UserSettings under its own key, with the default that the dialog's help text describes.
/// </summary>
internal static partial class Options
{
    /// <summary>
    /// Each getter reads UserSettings with its key and default on every call, and each setter
    /// writes straight back; nothing is cached here, so a value a dialog saves is seen by the next
    /// read.
    /// </summary>
    internal static class General
    {
        /// <summary>
        /// Default "_Renamed". The setter stores any string, so a dialog should check a new value
        /// with IsValidRenamingTag before setting it.
        /// </summary>
        public static string Conflict_Renaming_Tag
        {
            get => UserSettings.GetString("conflict_renaming_tag", "_Renamed");
            set => UserSettings.SetString("conflict_renaming_tag", value);
        }

        public static bool Conflict_Renaming_Is_Suffix
        {
            get => UserSettings.GetBool("conflict_renaming_is_suffix", true);
            set => UserSettings.SetBool("conflict_renaming_is_suffix", value);
        }

        /// <summary>
        /// Default false: non-code files are left out of folder conversions unless the user turns
        /// this on.
        /// </summary>
        public static bool Copy_Non_Code_Files_In_Folder_Conversions
        {
            get => UserSettings.GetBool("copy_non_code_files", false);
            set => UserSettings.SetBool("copy_non_code_files", value);
        }

        public static bool Keep_Console_Open_For_Command_Line_Conversions
        {
            get => UserSettings.GetBool("keep_console_open", false);
            set => UserSettings.SetBool("keep_console_open", value);
        }

        /// <summary>
        /// A renaming tag is added to identifiers, so it must be non-empty and made of identifier
        /// characters.
        /// </summary>
        public static bool IsValidRenamingTag(string tag)
        {
            // An empty tag is refused before the character loop.
            if (tag.Length == 0)
            {
                return false;
            }
            foreach (char c in tag)
            {
                // Letters come from char.IsLetterOrDigit, which also accepts non-ASCII letters and
                // digits; besides those only '_' is allowed. "_Renamed" passes, "my-tag" fails at
                // '-'.
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }
    }

    internal static class KeywordRenaming
    {
        /// <summary>
        /// Default "_Keyword", which differs from the conflict default "_Renamed", so the defaults
        /// pass ValidateKeywordRenamingTag.
        /// </summary>
        public static string Keyword_Conflict_Renaming_Tag
        {
            get => UserSettings.GetString("keyword_renaming_tag", "_Keyword");
            set => UserSettings.SetString("keyword_renaming_tag", value);
        }

        public static bool Keyword_Conflict_Renaming_Is_Suffix
        {
            get => UserSettings.GetBool("keyword_renaming_is_suffix", true);
            set => UserSettings.SetBool("keyword_renaming_is_suffix", value);
        }

        /// <summary>
        /// Sets sameAsConflictTag when the tag is refused only for being the conflict tag.
        /// </summary>
        public static bool ValidateKeywordRenamingTag(string tag, string conflictTag, ref bool sameAsConflictTag)
        {
            // The general check runs first, so a tag that is empty or has other characters returns
            // false with sameAsConflictTag left untouched.
            if (!General.IsValidRenamingTag(tag))
            {
                return false;
            }
            // The == comparison is ordinal and case-sensitive: "_renamed" against "_Renamed" is
            // accepted.
            if (tag == conflictTag)
            {
                // The flag is only ever set to true, never cleared, so the caller must pass it in
                // as false to tell the two refusals apart.
                sameAsConflictTag = true;
                return false;
            }
            return true;
        }
    }

    internal static class JavaOutput
    {
        /// <summary>
        /// This and Convert_Unsigned_Integer_To_Next_Larger_Signed_Type both default false and are
        /// stored under separate keys; nothing here keeps them from both being true.
        /// </summary>
        public static bool Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking
        {
            get => UserSettings.GetBool("unsigned_with_bitmasking", false);
            set => UserSettings.SetBool("unsigned_with_bitmasking", value);
        }

        public static bool Convert_Unsigned_Integer_To_Next_Larger_Signed_Type
        {
            get => UserSettings.GetBool("unsigned_to_larger_type", false);
            set => UserSettings.SetBool("unsigned_to_larger_type", value);
        }

        public static bool Use_Diamond_Syntax
        {
            get => UserSettings.GetBool("use_diamond_syntax", false);
            set => UserSettings.SetBool("use_diamond_syntax", value);
        }

        /// <summary>
        /// Default true, unlike the other JavaOutput options, which default false.
        /// </summary>
        public static bool Use_Method_Overloads_For_Optional_Parameters
        {
            get => UserSettings.GetBool("overloads_for_optional_parameters", true);
            set => UserSettings.SetBool("overloads_for_optional_parameters", value);
        }

        public static bool Convert_Raw_String_Literals_To_Java_15_Text_Blocks
        {
            get => UserSettings.GetBool("raw_strings_to_text_blocks", false);
            set => UserSettings.SetBool("raw_strings_to_text_blocks", value);
        }
    }

    internal static class StdOptional
    {
        public static bool Convert_Primitive_Args_To_Wrapper_Types
        {
            get => UserSettings.GetBool("optional_primitive_to_wrapper", true);
            set => UserSettings.SetBool("optional_primitive_to_wrapper", value);
        }
    }

    internal static class CppInput
    {
        public static bool Expand_Function_Macros_Inline
        {
            get => UserSettings.GetBool("expand_function_macros", true);
            set => UserSettings.SetBool("expand_function_macros", value);
        }

        public static bool Include_Commented_Define_Macro
        {
            get => UserSettings.GetBool("include_commented_define", true);
            set => UserSettings.SetBool("include_commented_define", value);
        }

        public static bool Detect_Copy_Assignment_Or_Construction
        {
            get => UserSettings.GetBool("detect_copy_construction", true);
            set => UserSettings.SetBool("detect_copy_construction", value);
        }

        public static bool Convert_True_False_Macros_To_Bool_Literals_Always
        {
            get => UserSettings.GetBool("true_false_macros_to_literals", true);
            set => UserSettings.SetBool("true_false_macros_to_literals", value);
        }

        public static bool Convert_BOOL_Typedef_To_Bool
        {
            get => UserSettings.GetBool("bool_typedef_to_boolean", true);
            set => UserSettings.SetBool("bool_typedef_to_boolean", value);
        }

        public static bool Convert_Character_Pointers_To_Strings
        {
            get => UserSettings.GetBool("char_pointers_to_strings", true);
            set => UserSettings.SetBool("char_pointers_to_strings", value);
        }

        public static bool Convert_Character_Arrays_To_Strings
        {
            get => UserSettings.GetBool("char_arrays_to_strings", true);
            set => UserSettings.SetBool("char_arrays_to_strings", value);
        }

        public static bool Assume_Using_Namespace_Std_For_Snippet_Conversions
        {
            get => UserSettings.GetBool("assume_using_namespace_std", true);
            set => UserSettings.SetBool("assume_using_namespace_std", value);
        }

        /// <summary>
        /// A semicolon-separated list with eight extensions by default.
        /// Options.Source.FileExtensions and the source file dialog split it on ';', trim entries
        /// and drop empty ones; the dialog also adds a missing leading dot.
        /// </summary>
        public static string File_Extensions
        {
            get => UserSettings.GetString("cpp_file_extensions", ".h;.hh;.hpp;.hxx;.c;.cc;.cpp;.cxx");
            set => UserSettings.SetString("cpp_file_extensions", value);
        }
    }

    internal static class PackageAndFileOptions
    {
        /// <summary>
        /// Default empty string.
        /// </summary>
        public static string PackageNameIfNoNamespaces
        {
            get => UserSettings.GetString("package_name_if_no_namespaces", "");
            set => UserSettings.SetString("package_name_if_no_namespaces", value);
        }

        /// <summary>
        /// When false, JavaPackages.WriteToPackageFolder returns false at once and writes nothing.
        /// </summary>
        public static bool FilePerType
        {
            get => UserSettings.GetBool("file_per_type", true);
            set => UserSettings.SetBool("file_per_type", value);
        }

        /// <summary>
        /// Read through Options.Packages.UsePackageFolders; it only moves output for code that has
        /// a package line.
        /// </summary>
        public static bool BaseOutputFolderStructureOnPackageStructure
        {
            get => UserSettings.GetBool("folders_from_packages", true);
            set => UserSettings.SetBool("folders_from_packages", value);
        }

        /// <summary>
        /// When true, JavaPackages lowercases the package name both in the written package line and
        /// in the folder path it builds from it.
        /// </summary>
        public static bool LowerCasePackageNames
        {
            get => UserSettings.GetBool("lowercase_package_names", true);
            set => UserSettings.SetBool("lowercase_package_names", value);
        }
    }

    internal static class ProgramOptions
    {
        /// <summary>
        /// Default false.
        /// </summary>
        public static bool ShowOriginalFileNameForTypesAndMethods
        {
            get => UserSettings.GetBool("show_original_file_name", false);
            set => UserSettings.SetBool("show_original_file_name", value);
        }
    }
}
