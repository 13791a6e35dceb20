/*
 * Rewrites C and C++ type spellings inside a source string into target type names, and tracks
 * brace nesting while splitting typedef declarators onto their own lines. The conversion methods
 * take the text by ref and run long ordered chains of ReplaceInCode calls. An early step often
 * yields a C++ spelling such as "unsigned char" that a later step in the same chain turns into a
 * JavaTypeNames result. TargetLanguage, Options settings and IsStdNamespaceAssumed choose between
 * mappings and decide whether bare std names are rewritten too. ProcessBraceLine updates a depth
 * counter and two enclosure stacks, can insert lines into the caller's list, and reports each
 * closed block to the SymbolTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Net.Http;

public static partial class CppToJavaConverter
{

	/// <summary>
	/// Maps built-in and fixed-width C++ types to target names in ordered passes. Void pointers
	/// come first, then fixed-width and std typedefs, then character types. Multi-word specifier
	/// sequences are then reordered into one canonical order and mapped longest first, and the two
	/// placeholders are resolved last. Because a lone "long" maps to Int near the end, 64-bit
	/// spellings are parked as "templong" or "tempunsignedlong" until the final two lines turn them
	/// into Long and UnsignedLong.
	/// </summary>
	private static void ConvertPrimitiveTypes(ref string text)
	{

		// Decides for the whole call whether bare names such as "int8_t" or "size_t" count as std
		// names; when false, only the "std::"-qualified spellings are rewritten.
		bool unqualified = CPlusCodeAnalysis.IsStdNamespaceAssumed("");

		// Only text holding a '*' can contain a void pointer, so the four spacing variants are
		// skipped otherwise.
		if (text.IndexOf('*') > -1)
		{
			// Java gets "Object"; C#, Python and any other target get "object".
			string objectType;
			if (TargetLanguage.IsCSharp || TargetLanguage.IsPython)
				objectType = "object";
			else if (TargetLanguage.IsJava)
				objectType = "Object";
			else
				objectType = "object";
			// The variants with a trailing space run before those without. Each variant becomes
			// the same "object* " form, so "void * p" turns into "object* p" instead of keeping
			// its own space after the star and gaining a second one.
			text = ConversionHelperMethods.ReplaceInCode(text, KeywordReplacements.VoidKeyword + "* ", objectType + "* ", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, KeywordReplacements.VoidKeyword + " * ", objectType + "* ", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, KeywordReplacements.VoidKeyword + " *", objectType + "* ", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, KeywordReplacements.VoidKeyword + "*", objectType + "* ", true, true);
		}

		// Must run before the lone "long" rule near the end, which would otherwise turn "long
		// double" into the Int name followed by "double".
		text = ConversionHelperMethods.ReplaceInCode(text, "long double", JavaTypeNames.JavaTypeName(BasicType.Double), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "double long", JavaTypeNames.JavaTypeName(BasicType.Double), true, true);
		// "_Bool" is brought to "bool", which the non-C# step near the end maps to Boolean; for C#
		// it stays "bool".
		text = ConversionHelperMethods.ReplaceInCode(text, "_Bool", "bool", true, true);

		// "std::@byte" is rewritten to "unsigned char" so the character pass below maps it to Byte
		// along with the other unsigned chars.
		text = ConversionHelperMethods.ReplaceInCode(text, "std::@byte", "unsigned char", true, true);
		if (unqualified)
		{
			// pos starts at -1 so the first search begins at 0, and each later search starts one
			// past the last hit. A hit is skipped when a type keyword precedes it or it is part of
			// a qualified name. After a splice the search resumes inside the inserted "unsigned
			// char", which contains no "@byte".
			int pos = -1;
			while ((pos = ConversionHelperMethods.IndexOfWordOutsideLiterals(text, "@byte", pos + 1, true)) > -1)
				if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(text, pos) && !JavaTypeNames.IsPartOfQualifiedName(text, pos, "@byte", false))
					text = StringSplicer.SpliceRange(text, pos, "@byte".Length, "unsigned char");
		}

		// Every name replaced in this block contains an underscore, so text without one skips the
		// whole block.
		if (text.IndexOf('_') > -1)
		{
			text = ConversionHelperMethods.ReplaceInCode(text, "__int8", "signed char", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "__int16", "short", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "__int32", "int", true, true);
			// 64-bit names go to the "templong" placeholder, so "unsigned __int64" becomes
			// "unsigned templong", which a later rule turns into the unsigned placeholder.
			text = ConversionHelperMethods.ReplaceInCode(text, "__int64", "templong", true, true);

			// The qualified forms need a ':' and are handled before the bare names, so the whole
			// qualified name is replaced while it is still intact.
			if (text.IndexOf(':') > -1)
			{
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int8_t", "signed char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int16_t", "short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int32_t", "int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int64_t", "templong", true, true);
				// Unsigned fixed-width names become C++ unsigned spellings that the later unsigned
				// rules resolve. For example, "std::uint32_t" becomes "unsigned int", then Long
				// through "templong" when UnsignedAsLargerSignedType is set, and UnsignedInt
				// otherwise.
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint8_t", "unsigned char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint16_t", "unsigned short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint32_t", "unsigned int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint64_t", "unsigned long long", true, true);
			}
			// Bare names are rewritten only when std is assumed for this text.
			if (unqualified)
			{
				text = ConversionHelperMethods.ReplaceInCode(text, "int8_t", "signed char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int16_t", "short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int32_t", "int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int64_t", "templong", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint8_t", "unsigned char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint16_t", "unsigned short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint32_t", "unsigned int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint64_t", "unsigned long long", true, true);
			}

			// For pointer-sized integers, C# gets System.IntPtr and System.UIntPtr; other targets
			// get the 64-bit signed placeholder and "unsigned long long".
			if (TargetLanguage.IsCSharp)
			{
				if (text.IndexOf(':') > -1)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "std::intptr_t", "System.IntPtr", true, true);
					text = ConversionHelperMethods.ReplaceInCode(text, "std::uintptr_t", "System.UIntPtr", true, true);
				}
				if (unqualified)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "intptr_t", "System.IntPtr", true, true);
					text = ConversionHelperMethods.ReplaceInCode(text, "uintptr_t", "System.UIntPtr", true, true);
				}
			}
			else
			{
				if (text.IndexOf(':') > -1)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "std::intptr_t", "templong", true, true);
					text = ConversionHelperMethods.ReplaceInCode(text, "std::uintptr_t", "unsigned long long", true, true);
				}
				if (unqualified)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "intptr_t", "templong", true, true);
					text = ConversionHelperMethods.ReplaceInCode(text, "uintptr_t", "unsigned long long", true, true);
				}
			}

			if (text.IndexOf(':') > -1)
			{
				// intmax_t and uintmax_t take the 64-bit forms for every target.
				text = ConversionHelperMethods.ReplaceInCode(text, "std::intmax_t", "templong", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uintmax_t", "unsigned long long", true, true);
			}
			if (unqualified)
			{
				text = ConversionHelperMethods.ReplaceInCode(text, "intmax_t", "templong", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uintmax_t", "unsigned long long", true, true);
			}

			if (text.IndexOf(':') > -1)
			{
				// The "fast" variants map to the same spellings as the exact-width types of the
				// same size.
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int_fast8_t", "signed char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int_fast16_t", "short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int_fast32_t", "int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::int_fast64_t", "templong", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint_fast8_t", "unsigned char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint_fast16_t", "unsigned short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint_fast32_t", "unsigned int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "std::uint_fast64_t", "unsigned long long", true, true);
			}
			if (unqualified)
			{
				text = ConversionHelperMethods.ReplaceInCode(text, "int_fast8_t", "signed char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int_fast16_t", "short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int_fast32_t", "int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "int_fast64_t", "templong", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint_fast8_t", "unsigned char", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint_fast16_t", "unsigned short", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint_fast32_t", "unsigned int", true, true);
				text = ConversionHelperMethods.ReplaceInCode(text, "uint_fast64_t", "unsigned long long", true, true);
			}


			// size_t becomes a signed Int for Java and Python, and UnsignedInt for C# and any
			// other target; ssize_t is Int in both branches. The bare "size_t" is found with the
			// same guarded scan as "@byte", so hits after a type keyword or inside a qualified
			// name are left alone.
			if ((TargetLanguage.IsJava) || (TargetLanguage.IsPython))
			{
				if (text.IndexOf('_') > -1)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "std::size_t", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
					if (unqualified)
					{
						int pos = -1;
						while ((pos = ConversionHelperMethods.IndexOfWordOutsideLiterals(text, "size_t", pos + 1, true)) > -1)
							if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(text, pos) && !JavaTypeNames.IsPartOfQualifiedName(text, pos, "size_t", false))
								text = StringSplicer.SpliceRange(text, pos, "size_t".Length, JavaTypeNames.JavaTypeName(BasicType.Int));
					}
					text = ConversionHelperMethods.ReplaceInCode(text, "ssize_t", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
				}
			}
			else
			{
				if (text.IndexOf('_') > -1)
				{
					text = ConversionHelperMethods.ReplaceInCode(text, "std::size_t", JavaTypeNames.JavaTypeName(BasicType.UnsignedInt), true, true);
					if (unqualified)
					{
						int pos = -1;
						while ((pos = ConversionHelperMethods.IndexOfWordOutsideLiterals(text, "size_t", pos + 1, true)) > -1)
							if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(text, pos) && !JavaTypeNames.IsPartOfQualifiedName(text, pos, "size_t", false))
								text = StringSplicer.SpliceRange(text, pos, "size_t".Length, JavaTypeNames.JavaTypeName(BasicType.UnsignedInt));
					}
					text = ConversionHelperMethods.ReplaceInCode(text, "ssize_t", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
				}
			}
		}

		// The two-word unsigned and signed spellings run before plain "char", so "unsigned char"
		// becomes Byte rather than "unsigned" followed by the Char name. "char8_t" maps to Byte,
		// while "wchar_t" and "char16_t" map to Char.
		text = ConversionHelperMethods.ReplaceInCode(text, "u_char", JavaTypeNames.JavaTypeName(BasicType.Byte), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "unsigned char", JavaTypeNames.JavaTypeName(BasicType.Byte), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "char unsigned", JavaTypeNames.JavaTypeName(BasicType.Byte), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed char", JavaTypeNames.JavaTypeName(BasicType.SByte), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "char signed", JavaTypeNames.JavaTypeName(BasicType.SByte), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "char", JavaTypeNames.JavaTypeName(BasicType.Char), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "__wchar_t", JavaTypeNames.JavaTypeName(BasicType.Char), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "wchar_t", JavaTypeNames.JavaTypeName(BasicType.Char), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "char16_t", JavaTypeNames.JavaTypeName(BasicType.Char), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "char8_t", JavaTypeNames.JavaTypeName(BasicType.Byte), true, true);
		// Rewrites the specifier orders C++ allows into one canonical order, with signedness first
		// and "int" last, so the fixed list below only has to match that order. For example, "int
		// long unsigned" becomes "unsigned long int", which then maps to UnsignedInt, or to Long
		// through "templong" when UnsignedAsLargerSignedType is set.
		text = ConversionHelperMethods.ReplaceInCode(text, "int long long", "long long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long long int signed", "signed long long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long long int unsigned", "unsigned long long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long long unsigned", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int long unsigned", "unsigned long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long int unsigned", "unsigned long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long long signed", "signed long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int long signed", "signed long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long int signed", "signed long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int signed", "signed int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long signed", "signed long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "short signed", "signed short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int unsigned", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long unsigned", "unsigned long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "short unsigned", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int long", "long int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "int short", "short int", true, true);
		// From here spellings are matched longest first, so three- and four-word types are
		// consumed before any of their shorter tails. "signed long long int" goes before "long
		// long int", which goes before "long int" and "long".
		text = ConversionHelperMethods.ReplaceInCode(text, "signed long long int", "templong", true, true);

		// For Java the unsigned 64-bit type is parked as "tempunsignedlong" and resolved only in
		// the last step; other targets get UnsignedLong right away.
		if (TargetLanguage.IsJava)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long long int", "tempunsignedlong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long long int", JavaTypeNames.JavaTypeName(BasicType.UnsignedLong), true, true);

		text = ConversionHelperMethods.ReplaceInCode(text, "long long int", "templong", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed long long", "templong", true, true);
		// A C "long" is treated as 32 bits here: "signed long int", "signed long", "long int" and
		// a lone "long" all map to Int. Of the signed types, only the "long long" and 64-bit forms
		// become Long.
		text = ConversionHelperMethods.ReplaceInCode(text, "signed long int", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed short int", JavaTypeNames.JavaTypeName(BasicType.Short), true, true);

		if (TargetLanguage.IsJava)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long long", "tempunsignedlong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long long", JavaTypeNames.JavaTypeName(BasicType.UnsignedLong), true, true);

		// With UnsignedAsLargerSignedType, 32-bit unsigned types widen to the 64-bit signed
		// placeholder, so "unsigned long int" ends up as Long; without it they map to UnsignedInt.
		if (Options.JavaOutputSettings.UnsignedAsLargerSignedType)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long int", "templong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long int", JavaTypeNames.JavaTypeName(BasicType.UnsignedInt), true, true);

		// Unsigned short types map to UnsignedShort whatever the setting; the widening option
		// applies only to the int and long spellings.
		text = ConversionHelperMethods.ReplaceInCode(text, "unsigned short int", JavaTypeNames.JavaTypeName(BasicType.UnsignedShort), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed long", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed int", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed short", JavaTypeNames.JavaTypeName(BasicType.Short), true, true);

		if (Options.JavaOutputSettings.UnsignedAsLargerSignedType)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long", "templong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned long", JavaTypeNames.JavaTypeName(BasicType.UnsignedInt), true, true);

		if (Options.JavaOutputSettings.UnsignedAsLargerSignedType)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned int", "templong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned int", JavaTypeNames.JavaTypeName(BasicType.UnsignedInt), true, true);

		text = ConversionHelperMethods.ReplaceInCode(text, "unsigned short", JavaTypeNames.JavaTypeName(BasicType.UnsignedShort), true, true);
		// "long long" must be replaced before the lone "long" rule below, or it would become two
		// Int names.
		text = ConversionHelperMethods.ReplaceInCode(text, "long long", "templong", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long int", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "short int", JavaTypeNames.JavaTypeName(BasicType.Short), true, true);
		// Catches text such as "unsigned __int64", which the fixed-width pass turned into
		// "unsigned templong". It must run before the lone "unsigned" rule below, which would
		// otherwise rewrite the "unsigned" and leave two type names side by side.
		text = ConversionHelperMethods.ReplaceInCode(text, "unsigned templong", "tempunsignedlong", true, true);
		// Single keywords still left over, such as in "long x" or "signed x", are mapped last.
		text = ConversionHelperMethods.ReplaceInCode(text, "long", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "signed", JavaTypeNames.JavaTypeName(BasicType.Int), true, true);

		// A lone "unsigned" means unsigned int, so it follows the same setting as "unsigned int"
		// above.
		if (Options.JavaOutputSettings.UnsignedAsLargerSignedType)
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned", "templong", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "unsigned", JavaTypeNames.JavaTypeName(BasicType.UnsignedInt), true, true);

		// For C#, float, double and bool stay as they are; other targets map them through
		// JavaTypeNames.
		if (!TargetLanguage.IsCSharp)
		{
			text = ConversionHelperMethods.ReplaceInCode(text, "float", JavaTypeNames.JavaTypeName(BasicType.Float), true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "double", JavaTypeNames.JavaTypeName(BasicType.Double), true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "bool", JavaTypeNames.JavaTypeName(BasicType.Boolean), true, true);
		}

		// Placeholders are resolved only after every rule that matches "long" or "unsigned" has
		// run, so no earlier rule sees the final Long or UnsignedLong names.
		text = ConversionHelperMethods.ReplaceInCode(text, "templong", JavaTypeNames.JavaTypeName(BasicType.Long), true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "tempunsignedlong", JavaTypeNames.JavaTypeName(BasicType.UnsignedLong), true, true);
	}

	/// <summary>
	/// Maps Windows SDK typedef names to C++ built-in spellings such as "unsigned int" and "long
	/// long", the forms that ConvertPrimitiveTypes maps to target names.
	/// </summary>
	private static void ConvertWindowsTypedefs(ref string text)
	{

		text = ConversionHelperMethods.ReplaceInCode(text, "VOID", "void", true, true);

		// Handle and pointer-sized typedefs are mapped to System.IntPtr or System.UIntPtr only
		// when IsCSharp is set. Otherwise they are left unchanged by this method.
		if (TargetLanguage.IsCSharp)
		{
			text = ConversionHelperMethods.ReplaceInCode(text, "DWORD_PTR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "PLCID", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "SIZE_T", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "SSIZE_T", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "ULONG_PTR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "UINT_PTR", "System.UIntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HACCEL", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HANDLE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HBITMAP", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HBRUSH", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HCOLORSPACE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HCONV", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HCONVLIST", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HCURSOR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HDC", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HDDEDATA", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HDESK", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HDROP", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HDWP", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HENHMETAFILE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HFONT", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HGDIOBJ", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HGLOBAL", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HHOOK", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HICON", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HINSTANCE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HKEY", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HKL", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HLOCAL", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HMENU", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HMETAFILE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HMODULE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HMONITOR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HPALETTE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HPEN", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HRGN", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HRSRC", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HSZ", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HWINSTA", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "HWND", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "INT_PTR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "LONG_PTR", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "LPARAM", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "SC_HANDLE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "SC_LOCK", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "SERVICE_STATUS_HANDLE", "System.IntPtr", true, true);
			text = ConversionHelperMethods.ReplaceInCode(text, "WPARAM", "System.IntPtr", true, true);
		}

		// Names are lowered to C++ spellings, not to target names. For example, "DWORD" becomes
		// "unsigned int", "LONGLONG" becomes "long long" and "WCHAR" becomes "wchar_t".
		text = ConversionHelperMethods.ReplaceInCode(text, "INT8", "signed char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "CHAR", "char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Char", "char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "TCHAR", "char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "WCHAR", "wchar_t", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "BYTE", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "TBYTE", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UCHAR", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uchar", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "FLOAT", "float", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "DOUBLE", "double", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Doub", "double", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "SHORT", "short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "INT16", "short", true, true);

		// ConvertBoolTypedef decides whether "BOOL" is treated as "bool" or as "int"; "BOOLEAN"
		// and "Bool" further down become "bool" either way.
		if (Options.CppInputSettings.ConvertBoolTypedef)
			text = ConversionHelperMethods.ReplaceInCode(text, "BOOL", "bool", true, true);
		else
			text = ConversionHelperMethods.ReplaceInCode(text, "BOOL", "int", true, true);

		text = ConversionHelperMethods.ReplaceInCode(text, "HFILE", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "HRESULT", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "INT", "int", true, true);
		// "LONG" maps to "int", matching the 32-bit treatment of "long" in ConvertPrimitiveTypes;
		// names with 64 in them, such as "INT64" and "LONG64", map to "long long".
		text = ConversionHelperMethods.ReplaceInCode(text, "LONG", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "INT32", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LONG32", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long32", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Int", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "USN", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "INT64", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LONG64", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LONGLONG", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "long64", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Llong", "long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ATOM", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "COLORREF", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "DWORD", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "DWORD32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "DWORD64", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "DWORDLONG", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LCID", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LCTYPE", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LGRPID", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "QWORD", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "WORD", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UINT", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UINT8", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UINT16", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UINT32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "UINT64", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ULONG", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ULONG32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ULONG64", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ULONGLONG", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "USHORT", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Ullong", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "uint", "unsigned int", true, true);
		// The '@'-prefixed forms are rewritten only for a C# target.
		if (TargetLanguage.IsCSharp)
			text = ConversionHelperMethods.ReplaceInCode(text, "@uint", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uint8", "unsigned char", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uint16", "unsigned short", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uint32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uint64", "unsigned long long", true, true);
		// "ulong", "Ulong" and their 32-bit variants map to "unsigned int"; only the names ending
		// in 64 map to "unsigned long long".
		text = ConversionHelperMethods.ReplaceInCode(text, "ulong", "unsigned int", true, true);
		if (TargetLanguage.IsCSharp)
			text = ConversionHelperMethods.ReplaceInCode(text, "@ulong", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Uint", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Ulong", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ulong32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Ulong32", "unsigned int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "ulong64", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Ulong64", "unsigned long long", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "BOOLEAN", "bool", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "Bool", "bool", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LANGID", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LRESULT", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "POINTER_32", "int", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "POINTER_64", "long long", true, true);

	}

	/// <summary>
	/// Replaces Windows string-pointer typedefs with explicit pointer types. Names with a "C"
	/// become const pointers, "W" names point to wchar_t, and the other names, BSTR and _bstr_t
	/// point to char. The results still contain "char" or "wchar_t", which the character rules of
	/// ConvertPrimitiveTypes map.
	/// </summary>
	private static void ConvertStringPointerTypedefs(ref string text)
	{
		text = ConversionHelperMethods.ReplaceInCode(text, "LPCWSTR", "const wchar_t*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LPWSTR", "wchar_t*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PCWSTR", "const wchar_t*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PWSTR", "wchar_t*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "BSTR", "char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "_bstr_t", "char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LPCSTR", "const char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LPSTR", "char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PCSTR", "const char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PSTR", "char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LPCTSTR", "const char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "LPTSTR", "char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PCTSTR", "const char*", true, true);
		text = ConversionHelperMethods.ReplaceInCode(text, "PTSTR", "char*", true, true);
	}

	/// <summary>
	/// Replaces each name in StdStringTypes with the String name and, when std is assumed, also the
	/// bare name left after dropping "std::".
	/// </summary>
	private static void ConvertStdStringTypes(ref string text)
	{
		// Spaces inside basic_string's angle brackets are removed first, so the names in StdStringTypes can
		// match the text exactly. This is only tried when a '<' is present.
		if (text.IndexOf('<') > -1)
		{
			text = text.Replace("basic_string <", "basic_string<");
			text = text.Replace("basic_string< ", "basic_string<");
			text = text.Replace("<char >", "<char>");
			text = text.Replace("<wchar_t >", "<wchar_t>");
			text = text.Replace("<unsigned char >", "<unsigned char>");
		}

		// Each listed name is first replaced as written. Then, only for names starting with
		// "std::" and only when std is assumed, the remainder ("std::x" gives "x") is replaced
		// with the same guarded scan as in ConvertPrimitiveTypes, skipping hits after a type
		// keyword or inside a qualified name.
		foreach (var name in StdStringTypes)
		{
			text = ConversionHelperMethods.ReplaceInCode(text, name, JavaTypeNames.JavaTypeName(BasicType.String), true, true);

			if (CPlusCodeAnalysis.IsStdNamespaceAssumed("") && StringSplicer.OrdinalStartsWith(name, "std::"))
			{
				var shortName = name.Substring("std::".Length);

				int pos = -1;
				while ((pos = ConversionHelperMethods.IndexOfWordOutsideLiterals(text, shortName, pos + 1, true)) > -1)
					if (!CPlusCodeAnalysis.IsPrecededByTypeKeyword(text, pos) && !JavaTypeNames.IsPartOfQualifiedName(text, pos, shortName, false))
						text = StringSplicer.SpliceRange(text, pos, shortName.Length, JavaTypeNames.JavaTypeName(BasicType.String));
			}
		}
	}

	/// <summary>
	/// Returns true when the name is listed in StdStringTypes as written or, if it has no ':', when
	/// "std::" plus the name is listed. For example, "x" is looked up as "x" and "std::x", while
	/// "a::x" is only looked up as "a::x".
	/// </summary>
	private static bool IsStdStringType(string name)
	{
		return StdStringTypes.Contains(name) || (name.IndexOf(':') == -1 && StdStringTypes.Contains("std::" + name));
	}

	/// <summary>
	/// Acts only on a line that is exactly "{" or starts with '}'; any other line leaves every
	/// argument unchanged. On '}' both stacks close, and a typedef whose declarators follow on
	/// later lines is expanded into new lines. The resulting depths go to tracker.CloseBlockScope,
	/// with -1 for a stack that had nothing to close.
	/// </summary>
	private static void ProcessBraceLine(ref string line, SymbolTable tracker, ref int depth, EnclosureStack<NamespaceEnclosure> outerStack, EnclosureStack<TypeEnclosure> typedefStack, List<string> lines, int lineIndex)
	{
		var trimmed = line.Trim();

		// Only a line whose trimmed text is exactly "{" opens a level; a brace at the end of a
		// declaration line, such as "struct A {", is not counted here.
		if (string.Equals(trimmed, "{"))
		{
			depth += 1;
			typedefStack.OpenBrace();
			outerStack.OpenBrace();
		}
		else if (trimmed.StartsWith('}'))
		{
			// Keeps depth at zero for an unmatched closing brace.
			if (depth > 0)
				depth -= 1;

			int typedefValue;
			int outerValue;
			// typedefValue is the brace depth stored in the closed entry, or -1 when the typedef
			// stack is empty.
			if (typedefStack.HasEnclosures)
			{
				typedefStack.CloseBrace(out var entry);
				typedefValue = entry.BraceDepth;
				// Expands only when the entry closed at depth 0, is a typedef, and the brace line
				// itself does not end in ';'. A line such as "} A, *PA;" already carries its
				// declarators and skips this block.
				if ((typedefValue == 0) && entry.IsTypedef && !line.EndsWith(';'))
				{
					// With a known name in Name, the brace line is closed here, and every
					// declarator becomes "typedef <Name> <declarator>;".
					if (entry.Name.Length > 0)
						line = line + ";";
					// Following lines are appended, trimmed and with no separator, until the
					// collected text ends in ';', and each consumed line is overwritten with
					// "ignore". For example, lines "A," and "*PA;" collect into "A,*PA;". If no
					// line ever ends the text with ';', every remaining line becomes "ignore" and
					// nothing is inserted.
					string declarators = "";
					for (var index = lineIndex + 1; index < lines.Count; index++)
					{
						declarators += lines[index].Trim();
						lines[index] = "ignore";
						if (declarators.EndsWith(';'))
						{
							// Trailing semicolons and spaces are stripped; a lone ";" leaves
							// nothing, so no lines are inserted.
							declarators = declarators.TrimEnd(';', ' ');
							if (declarators.Length > 0)
							{
								// Declarators are split at top-level commas. Each is inserted
								// right after the brace line, in order, using the growing inserted
								// offset, ahead of the lines just marked "ignore". The caller's
								// list therefore grows, and later indices shift by the number of
								// inserts.
								var parts = ConversionHelperMethods.SplitAtTopLevel(declarators, ',', false);
								var inserted = 0;
								var firstName = "";
								for (var partIndex = 0; partIndex < parts.Count; partIndex++)
								{
									var part = parts[partIndex];
									// With no name in Name, the first declarator becomes the
									// type's own statement and later ones are typedef'd to it. For
									// example, following lines "A, *PA;" produce "A;" and then a
									// typedef of A to *PA.
									if ((entry.Name.Length == 0) && (partIndex == 0))
									{
										inserted++;
										lines.Insert(lineIndex + inserted, part + ";");
										firstName = part;
									}
									else
									{
										inserted++;

										if (entry.Name.Length == 0)
											lines.Insert(lineIndex + inserted, "typedef " + firstName + " " + part + ";");
										else
											lines.Insert(lineIndex + inserted, "typedef " + entry.Name + " " + part + ";");
									}
								}
							}
							// Stops after the first ';'-terminated group, so lines after the
							// declarators are not touched.
							break;
						}
					}
				}
			}
			else
				typedefValue = -1;

			// outerValue is the outer stack's depth after closing, or -1 when CloseBrace returns
			// false.
			if (outerStack.CloseBrace())
				outerValue = outerStack.CurrentBraceDepth;
			else
				outerValue = -1;

			// The tracker receives the depth already decremented for this brace, together with the
			// two stack values.
			tracker.CloseBlockScope(depth, outerValue, typedefValue);
		}
	}
}
