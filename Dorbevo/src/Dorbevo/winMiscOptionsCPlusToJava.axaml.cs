/*
 * A modal dialog for editing the shared static Options settings. The constructor copies each
 * setting into a text box, radio button or check box. The OK handler first checks both renaming
 * tags. Only if both pass does it write every control back into Options, set DialogResult to OK
 * and close. Cancel and the window's own close leave Options untouched and DialogResult at Cancel,
 * and the Help button opens a modal help window describing each option.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
	internal partial class winMiscOptions : Window, IDialogResultWindow
	{
		/// <summary>
		/// Starts as Cancel so that any close path other than a successful OK reports Cancel. Only
		/// cmdOK_Click sets it to OK, and only after every option has been written back.
		/// </summary>
		public DialogResult DialogResult { get; private set; } = DialogResult.Cancel;

		public winMiscOptions()
		{
			InitializeComponent();

			// In the designer previewer the constructor stops here, before setting the title or
			// reading Options, so the preview shows the controls with their XAML defaults.
			if (Design.IsDesignMode)
				return;

			this.Title = "Miscellaneous Options";

			txtConflictRenamingTag.Text = Options.General.Conflict_Renaming_Tag;
			// Puts the caret at the start of the tag text rather than leaving it wherever the text
			// assignment placed it.
			txtConflictRenamingTag.SelectionStart = 0;
			// Each prefix/suffix pair is driven by a single bool: true checks the suffix button
			// and false checks the prefix button, so exactly one of the pair is checked on load.
			if (Options.General.Conflict_Renaming_Is_Suffix)
				optConflictRenamingSuffix.IsChecked = true;
			else
				optConflictRenamingPrefix.IsChecked = true;

			txtKeywordRenamingTag.Text = Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag;
			if (Options.KeywordRenaming.Keyword_Conflict_Renaming_Is_Suffix)
				optKeywordRenamingSuffix.IsChecked = true;
			else
				optKeywordRenamingPrefix.IsChecked = true;

			// Three radio buttons map onto two bools, and the bitmasking flag is tested first, so
			// it wins if both are true. For example, bitmasking false and next-larger true selects
			// the larger-type button, while both false selects the corresponding-signed-type
			// button.
			if (Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking)
				optUnsignedTypeToSignedWithBitmasking.IsChecked = true;
			else if (Options.JavaOutput.Convert_Unsigned_Integer_To_Next_Larger_Signed_Type)
				optUnsignedTypeToLargerSignedType.IsChecked = true;
			else
				optUnsignedTypeToCorrespondingSignedType.IsChecked = true;

			// The check boxes below map one-to-one onto bools; OK writes each one back to the same
			// field it was loaded from.
			chkConvertStdOptionalWithPrimitiveTypeArgsToWrapperTypes.IsChecked = Options.StdOptional.Convert_Primitive_Args_To_Wrapper_Types;

			chkCopyNonCodeFiles.IsChecked = Options.General.Copy_Non_Code_Files_In_Folder_Conversions;

			chkExpandMacrosInline.IsChecked = Options.CppInput.Expand_Function_Macros_Inline;
			chkIncludeCommentedDefineMacro.IsChecked = Options.CppInput.Include_Commented_Define_Macro;
			chkDetectCopyAssignmentOrConstruction.IsChecked = Options.CppInput.Detect_Copy_Assignment_Or_Construction;
			chkTrueFalseMacrosToBoolLiterals.IsChecked = Options.CppInput.Convert_True_False_Macros_To_Bool_Literals_Always;
			chkConvertBOOLTypedefToBool.IsChecked = Options.CppInput.Convert_BOOL_Typedef_To_Bool;
			chkConvertCharacterPointersToStrings.IsChecked = Options.CppInput.Convert_Character_Pointers_To_Strings;
			chkConvertCharacterArraysToStrings.IsChecked = Options.CppInput.Convert_Character_Arrays_To_Strings;
			chkGenericTypeInference.IsChecked = Options.JavaOutput.Use_Diamond_Syntax;
			chkAssumeUsingNamespaceStdForSnippets.IsChecked = Options.CppInput.Assume_Using_Namespace_Std_For_Snippet_Conversions;
			chkMethodOverloadsForOptionalParameters.IsChecked = Options.JavaOutput.Use_Method_Overloads_For_Optional_Parameters;
			chkConvertToTextBlocks.IsChecked = Options.JavaOutput.Convert_Raw_String_Literals_To_Java_15_Text_Blocks;
			chkKeepConsoleOpenForCommandLineConversions.IsChecked = Options.General.Keep_Console_Open_For_Command_Line_Conversions;
			// The extensions text is loaded exactly as stored; OK trims it before saving it again.
			txtFileExtensions.Text = Options.CppInput.File_Extensions;
		}

		/// <summary>
		/// Closes without writing to Options, so any edits are discarded and DialogResult stays
		/// Cancel.
		/// </summary>
		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Declared async void because it is an event handler. Awaiting each message box means
		/// focus moves to the offending text box only after the user dismisses the message.
		/// </summary>
		private async void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			// Filled in through ref by ValidateKeywordRenamingTag; it lets the failure branch tell
			// an identical-tag failure apart from an invalid tag.
			bool sameAsConflictTag = false;
			// The conflict tag is checked first because the keyword check compares against it.
			// Both checks use the trimmed text, and the same trimmed values are what get stored
			// below, so the saved value is exactly the one that was validated.
			if (!Options.General.IsValidRenamingTag(txtConflictRenamingTag.Text.Trim()))
			{
				await MessageBoxHelper.ShowMessage(this, "Enter a conflict renaming tag.");
				txtConflictRenamingTag.Focus();
				return;
			}
			else if (!Options.KeywordRenaming.ValidateKeywordRenamingTag(txtKeywordRenamingTag.Text.Trim(), txtConflictRenamingTag.Text.Trim(), ref sameAsConflictTag))
			{
				// The flag picks the message. For example, a keyword tag equal to the trimmed
				// conflict tag gets the "cannot be identical" text, while any other rejection gets
				// the generic prompt.
				if (sameAsConflictTag)
					await MessageBoxHelper.ShowMessage(this, "The keyword renaming tag cannot be identical to the conflict renaming tag.");
				else
					await MessageBoxHelper.ShowMessage(this, "Enter a keyword renaming tag.");
				// Focus goes back to the keyword box in both failure cases, since that is the
				// field the user must change.
				txtKeywordRenamingTag.Focus();
				return;
			}

			// All writes happen only after both validations pass, so a rejected OK leaves every
			// option as it was.
			Options.General.Conflict_Renaming_Tag = txtConflictRenamingTag.Text.Trim();
			// Only the suffix button is read; false means the prefix button was the one selected.
			Options.General.Conflict_Renaming_Is_Suffix = optConflictRenamingSuffix.IsChecked.Value;
			Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag = txtKeywordRenamingTag.Text.Trim();
			Options.KeywordRenaming.Keyword_Conflict_Renaming_Is_Suffix = optKeywordRenamingSuffix.IsChecked.Value;
			// Each unsigned-conversion flag is taken from its own radio button. When the
			// corresponding-signed-type button is selected both are written false, which the
			// constructor maps back to that same button next time.
			Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking = optUnsignedTypeToSignedWithBitmasking.IsChecked.Value;
			Options.JavaOutput.Convert_Unsigned_Integer_To_Next_Larger_Signed_Type = optUnsignedTypeToLargerSignedType.IsChecked.Value;
			Options.StdOptional.Convert_Primitive_Args_To_Wrapper_Types = chkConvertStdOptionalWithPrimitiveTypeArgsToWrapperTypes.IsChecked.Value;
			Options.General.Copy_Non_Code_Files_In_Folder_Conversions = chkCopyNonCodeFiles.IsChecked.Value;
			Options.CppInput.Expand_Function_Macros_Inline = chkExpandMacrosInline.IsChecked.Value;
			Options.CppInput.Include_Commented_Define_Macro = chkIncludeCommentedDefineMacro.IsChecked.Value;
			Options.CppInput.Detect_Copy_Assignment_Or_Construction = chkDetectCopyAssignmentOrConstruction.IsChecked.Value;
			Options.CppInput.Convert_True_False_Macros_To_Bool_Literals_Always = chkTrueFalseMacrosToBoolLiterals.IsChecked.Value;
			Options.CppInput.Convert_BOOL_Typedef_To_Bool = chkConvertBOOLTypedefToBool.IsChecked.Value;
			Options.CppInput.Convert_Character_Pointers_To_Strings = chkConvertCharacterPointersToStrings.IsChecked.Value;
			Options.CppInput.Convert_Character_Arrays_To_Strings = chkConvertCharacterArraysToStrings.IsChecked.Value;
			Options.JavaOutput.Use_Diamond_Syntax = chkGenericTypeInference.IsChecked.Value;
			Options.CppInput.Assume_Using_Namespace_Std_For_Snippet_Conversions = chkAssumeUsingNamespaceStdForSnippets.IsChecked.Value;
			Options.JavaOutput.Use_Method_Overloads_For_Optional_Parameters = chkMethodOverloadsForOptionalParameters.IsChecked.Value;
			Options.JavaOutput.Convert_Raw_String_Literals_To_Java_15_Text_Blocks = chkConvertToTextBlocks.IsChecked.Value;
			Options.General.Keep_Console_Open_For_Command_Line_Conversions = chkKeepConsoleOpenForCommandLineConversions.IsChecked.Value;
			Options.CppInput.File_Extensions = txtFileExtensions.Text.Trim();
			// Set before Close so that code waiting on this dialog sees OK once ShowDialog
			// completes.
			DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Passes the window title and a fixed text with one bullet per option, and awaits
		/// ShowDialog with this window as owner so the help window stays modal to it.
		/// </summary>
		public async void cmdHelp_Click(object sender, RoutedEventArgs e)
		{
			await new winHelp(this.Title, "• Renaming tag for code element conflicts: C++ to Java Converter must occasionally rename class fields to avoid conflicts since C++ allows fields and inner types with identical names, but Java does not. You can choose your own renaming tag and whether to place it at the beginning or end of the original name when this is necessary.\n\n• Renaming tag for Java keyword conflicts: C++ to Java Converter must occasionally rename identifiers that are keywords in Java. You can choose your own renaming tag and whether to place it at the beginning or end of the original name when this is necessary.\n\n• Conversion of unsigned integer types: By default, C++ to Java Converter only provides a warning for unsigned integer types (which are not available in Java). You can instead choose one of the other two options: 1. use bitmasks to reproduce the unsigned integer behavior or 2. promote to the next larger integer type. These last two options do not apply to 'unsigned long long'.\n\n• Convert std::optional to wrapper types if the type argument is primitive: C++ to Java Converter converts std::optional to java.util.Optional, except where the generic type argument is a primitive type - in these cases the Java wrapper types (e.g., Integer, Short, Boolean, etc.) are used. But you can choose not to use the Java wrapper types for the primitive type argument case.\n\n• Copy non-code files in folder conversions: By default, the converter does not copy non-code files in folder conversions. If you select this option, all non-code files are copied to the target folder.\n\n• Expand #define function macros inline: Function-style macros are expanded inline by default, but you can choose to bypass this behavior. You would normally bypass this behavior if you plan to rewrite the macros as Java methods.\n\n• Include commented original #define macros in output: By default the converter leaves the commented original #define macros in the output, unless you turn off this option.\n\n• Detect copy assignment or construction: By default, C++ to Java Converter attempts detection of copy assignment and construction. Turn this option off if you would prefer not to have the converter do this.\n\n• Always convert TRUE/FALSE macros to true/false literals: By default, C++ to Java Converter converts the TRUE/FALSE macros to the true/false boolean literals. If you always want TRUE/FALSE to convert to their actual C values 1 and 0, then uncheck this option.\n\n• Convert BOOL typedef to boolean: By default, C++ to Java Converter converts the BOOL typedef to boolean, but you can choose to convert this typedef to int, which is the original C typedef.\n\n• Convert char, wchar_t, & char16_t pointers to strings: By default, the converter converts character pointers to strings. We don't convert char32_t since there is no equivalent in Java to 32-bit characters.\n\n• Convert char, wchar_t, & char16_t arrays to strings: By default, the converter converts character arrays to strings. We don't convert char32_t since there is no equivalent in Java to 32-bit characters.\n\n• Use generic type inference (diamond syntax): Select this option to convert C++ template variable initializations to the streamlined 'diamond syntax' available since Java 7 (e.g., Foo<Integer> instance = new Foo<>();).\n\n• Assume 'using namespace std' for snippet conversions: By default, the converter assumes that the original C++ code has a 'using namespace std' statement for code snippet conversions, unless you uncheck this option.\n\n• Generate method overloads for optional parameters: By default, C++ to Java Converter generates method overloads for methods with optional parameters. If you turn off this option, then no method overloads will be generated and any missing optional arguments will be added to the method calls.\n\n• Convert raw string literals to Java 15 text blocks: Java 15 text blocks are used for conversion of C++ raw string literals if you select this option.\n\n• C/C++ file extensions: If you have C/C++ file extensions other than the default extensions, then add them here.").ShowDialog(this);
		}
	}
}
