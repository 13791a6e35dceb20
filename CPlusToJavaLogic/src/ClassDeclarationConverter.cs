/*
 * Rewrites one C++ type-header line at a time into Java form, working on the line passed by
 * reference. Header conversion adds abstract and access modifiers, drops template specializations
 * and a self-referencing enable_shared_from_this base, and splits the base list into
 * BaseTypeReference entries for the caller. Forward declarations are either commented out or made
 * to pull their matching implementation block up under the declaration in the shared lines list.
 * Scope and type knowledge come from the ScopeTracker.Instance and ClassMembers.Instance
 * singletons, so results depend on the scope the caller has already entered.
 */
using System;
using System.Collections.Generic;

internal static class ClassDeclarationConverter
{
	public static void ConvertClassHeader(ref string line, string className, int lineIndex, string typeKeyword, bool isNested, string accessModifier, bool explicitAccess)
	{
		string thisClassName;
		// The type is looked up under its scope-qualified name; for example, qualifier "ns" and
		// class "Foo" give "ns.Foo", while an empty qualifier leaves just "Foo".
		string currentNamespace = ScopeTracker.Instance.ScopeQualifier;
		if (currentNamespace.Length > 0)
			thisClassName = currentNamespace + "." + className;
		else
			thisClassName = className;

		UserTypeInfo thisClass = ClassMembers.Instance.FindQualifiedType(thisClassName, lineIndex);
		// The prefix is added only when the lookup finds the type and it is marked abstract, and
		// the line's leading whitespace is kept in front of it.
		if (thisClass != null && thisClass.IsAbstract)
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "abstract " + line.TrimStart();

		// With no enclosing type open, the header is top level and gets public unless flagged as
		// nested; inside a type, the access modifier is inserted by ContainerConversion instead.
		if (ScopeTracker.Instance.OpenTypeCount == 0)
		{
			if (!isNested)
				line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.PublicKeyword + " " + line.Trim();  //default access is public
		}
		else
			ContainerConversion.InsertAggregateTypeSpec(ref line, accessModifier, explicitAccess, false);

		// This assumes exactly one character between the keyword and the name; for "class
		// Foo<int>" it gives 0 + 5 + 1 + 3 = 9, the index of '<'.
		int afterNameIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, typeKeyword, 0, true) + typeKeyword.Length + 1 + className.Length;
		if (afterNameIndex < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterNameIndex) == '<')  //template specialization - lines that don't end in semicolon
		{
			int openBracketInd = line.IndexOf('<', afterNameIndex);
			int closeBracketInd = Brackets.FindClosingAngleBracket(line, openBracketInd);
			if (closeBracketInd > - 1)
			{
				// The whole argument list, both angle brackets included, is removed; with no
				// matching close bracket the line is left as it was.
				line = line.Remove(openBracketInd, 1 + closeBracketInd - openBracketInd);

				MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.CPlusTemplateSpecializationIsRemoved);
			}
		}

		//remove enable_shared_from_this for newly implemented class and enable_shared_from_this base line - Java doesn't have this
		line = ConversionHelperMethods.ReplaceInCode(line, "std::enable_shared_from_this", "enable_shared_from_this");
		// Both replacements reduce the base to the bare word, so the single search below finds it
		// with or without a std:: or public prefix.
		line = ConversionHelperMethods.ReplaceInCode(line, "public enable_shared_from_this", "enable_shared_from_this");

		int esftInd = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "enable_shared_from_this", 0, true);
		if (esftInd > -1)
		{
			int esftEnd = esftInd + "enable_shared_from_this".Length;
			if (esftEnd < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, esftEnd) == '<')  //template
			{
				int openAngleInd = line.IndexOf('<', esftEnd);
				int closeAngleInd = Brackets.FindClosingAngleBracket(line, openAngleInd);
				// The base is removed only when its template argument is this class itself.
				if (closeAngleInd > -1 && Brackets.RawContents(line, openAngleInd, closeAngleInd) == className)
				{
					// For "class A : enable_shared_from_this<A>", this leaves "class A : ", and
					// the colon is then trimmed by the first branch below.
					line = line.Remove(esftInd, 1 + closeAngleInd - esftInd);
					if (ConversionHelperMethods.EndsWithAtIndex(line, line.Length - 1, ':', true))  //esft was only inheritance, so we remove the colon
					{
						line = line.TrimEnd(new [] {':', ' '});
						return;
					}
					else if (ConversionHelperMethods.EndsWithAtIndex(line, line.Length - 1, ',', true))  //esft was the last inheritance, so we remove the last comma
					{
						line = line.TrimEnd(new [] {',', ' '});
						return;
					}
					else if (esftInd < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, esftInd) == ',')  //esft was not the last inheritance, so we remove a comma
					{
						int commaInd = line.IndexOf(',', esftInd);
						line = line.Remove(commaInd, 1);
						ConversionHelperMethods.TrimLeadingWhitespace(ref line);
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes const and static, each only when followed by a space, wherever they appear in code.
	/// </summary>
	public static void RemoveTypeModifiers(ref string line)
	{
		line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.ConstKeyword + " ", "");
		line = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.StaticKeyword + " ", "");
	}

	public static void RemoveTrailingDeclaration(ref string line, string className, string terminator, out bool terminatorRemoved)
	{
		terminatorRemoved = false;

		// If the text right after className is not the terminator, everything from one character
		// past the name up to the terminator is deleted and terminatorRemoved is set.
		int classNameInd = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, className, 0, true);
		if (Identifiers.GetQualifiedIdentifierAtStart(line, classNameInd + className.Length) != terminator)
		{
			terminatorRemoved = true; //the bottom semicolon was removed

			int curlyInd = classNameInd + className.Length + 1;
			int semicolonInd = ConversionHelperMethods.IndexOfOutsideLiterals(line, terminator, curlyInd, true);
			line = line.Remove(curlyInd, semicolonInd - curlyInd);  //remove anything between the class name closing curly brace and semicolon - like a comment
		}

		// A leading "export " is stripped whether or not anything was removed above.
		if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "export ", true, true))
			line = ConversionHelperMethods.ReplaceInCode(line, "export ", "");
	}

	/// <summary>
	/// Only the first colon outside literals is examined; the line is cut back to the text before
	/// it, and one BaseTypeReference per base is added to parents. The inheritance value reports
	/// the kind of the last base processed, and stays NotApplicable when there is no inheritance
	/// colon.
	/// </summary>
	public static void ConvertBaseTypes(ref string line, bool defaultIsPublic, List<BaseTypeReference> parents, out InheritanceKind inheritance)
	{
		inheritance = InheritanceKind.NotApplicable;

		//bases
		int inheritanceSepInd = ConversionHelperMethods.IndexOfOutsideLiterals(line, ':', 0);
		if (inheritanceSepInd > - 1 && line[inheritanceSepInd + 1] != ':')  //inheritance colon, not namespace colon
		{
			// "::template " is reduced to "::" before splitting so qualified dependent bases read
			// as plain names.
			string baseNames = ConversionHelperMethods.ReplaceInCode(line.Substring(inheritanceSepInd + 1), "::template ", "::", true, true);
			line = line.Substring(0, inheritanceSepInd).TrimEnd();

			bool firstIsInterface = false;

			// Splitting only at top-level commas keeps commas inside template arguments, as in
			// Base<A, B>, with their own base.
			List<string> bases = ConversionHelperMethods.SplitAtTopLevel(baseNames, ',');

			for (int baseIndex = 0; baseIndex < bases.Count; baseIndex++)
			{
				string baseClass = bases[baseIndex].Trim();
				baseClass = ConversionHelperMethods.ReplaceOutsideLiterals(baseClass, KeywordReplacements.VirtualKeyword + " ", "");  //virtual inheritance - same as just public inheritance in Java

				string access = "";

				if (StringSplicer.OrdinalStartsWith(baseClass, KeywordReplacements.PrivateKeyword + " "))  //private/protected inheritance - becomes just public inheritance
				{
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoConceptOfPrivateInheritance);
					inheritance = InheritanceKind.PrivateInheritance;
					access = KeywordReplacements.PrivateKeyword;
				}
				else if (StringSplicer.OrdinalStartsWith(baseClass, KeywordReplacements.ProtectedKeyword + " "))
				{
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoConceptOfProtectedInheritance);
					inheritance = InheritanceKind.ProtectedInheritance;
					access = KeywordReplacements.ProtectedKeyword;
				}
				else if (StringSplicer.OrdinalStartsWith(baseClass, KeywordReplacements.PublicKeyword + " "))
				{
					inheritance = InheritanceKind.PublicInheritance;
					access = KeywordReplacements.PublicKeyword;
				}
				else if (defaultIsPublic)  //no explicit access
					inheritance = InheritanceKind.PublicInheritance;
				else
					inheritance = InheritanceKind.PrivateInheritance;

				// The explicit access word is cut off so that only the type remains for the name
				// and argument parsing below.
				if (access.Length > 0)
					baseClass = baseClass.Substring(access.Length).TrimStart();

					string @base, typeArgs;
				CodeParsing.SplitTemplateArguments(baseClass, out @base, out typeArgs);
				string baseInterfaceName = CodeParsing.GetSimpleName(@base);

				// The template argument count feeds both the Java base name and the user-type
				// lookup, so a base is matched by name and arity.
				int numOfTemplParams = TypeArgumentUtilities.CountTypeArguments(typeArgs);
				string baseInterfaceFullName = JavaTypeNames.JavaBaseClassName(@base, numOfTemplParams);

					UserTypeInfo baseClassInfo = ClassMembers.Instance.ResolveUserType(baseClass, numOfTemplParams);

				// This is true only when ClassMembers resolves the base to a known user type that
				// is marked as an interface.
				bool extended = (baseClassInfo != null && baseClassInfo.IsInterface);

				var thisParent = new BaseTypeReference(baseInterfaceName, @base, baseInterfaceFullName, typeArgs, extended);
				// When the first base has IsInterface set and a later base does not, that later base is
				// moved to the front of the parents list; this happens only once, because firstIsInterface is
				// reset.
				if (baseIndex > 0 & firstIsInterface && !thisParent.IsInterface)
				{
					firstIsInterface = false;
					parents.Insert(0, thisParent);
				}
				else
				{
					// firstIsInterface is set only from the first base, and only when there is
					// more than one base.
					if (baseIndex == 0 && bases.Count > 1)
						firstIsInterface = thisParent.IsInterface;

					parents.Add(thisParent);
				}
			}
		}
	}

	public static void ConvertForwardDeclaration(ref string line, List<string> lines, int lineIndex, string outerClasses, out bool implementationMoved)
	{
		implementationMoved = false;

		// A forward declaration at top level, with no open type, is just logged and commented out.
		if (ScopeTracker.Instance.OpenTypeCount == 0)
		{
			MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.NoNeedOfForwardClassDeclarations);
			line = CommentWriter.CommentOut(line);
			return;
		}

		// Inside a type, implementationMoved becomes true only when the implementation block was
		// found and moved; otherwise the line is logged and commented out.
		if (MoveImplementationToDeclaration(ref line, lines, lineIndex, outerClasses))
		{
			implementationMoved = true;
			return;
		}
		else
		{
			MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.ImplementationOfTypeNotFound);
			line = CommentWriter.CommentOut(line);
		}
	}

	/// <summary>
	/// Returns false at once for lines that are not class, struct or enum headers.
	/// </summary>
	private static bool MoveImplementationToDeclaration(ref string line, List<string> lines, int lineIndex, string outerClasses)
	{
		string name;
		if (CPlusCodeAnalysis.IsClassHeader(line))
			name = CPlusCodeAnalysis.GetTypeName(line.TrimEnd(';'), KeywordReplacements.
				ClassKeyword);
		else if (CPlusCodeAnalysis.IsStructHeader(line))
			name = CPlusCodeAnalysis.GetTypeName(line.TrimEnd(';'), KeywordReplacements.StructKeyword);
		else if (CPlusCodeAnalysis.IsEnumHeader(line))
			name = CPlusCodeAnalysis.GetTypeName(line.TrimEnd(';'), KeywordReplacements.EnumKeyword);
		else
			return false;

		// For outer classes "Outer", namespace path "a.b" and name "X", the two search keys are
		// "Outer::a::b::X" and "a::b::X".
		string cppNameSpace = ScopeTracker.Instance.NamespacePath.Replace(".", "::");
		string cppNameSpaceWithClasses = (outerClasses.Length > 0 ? outerClasses + "::" : "") + cppNameSpace;

		string nameWithFullNameSpaceAndClasses;
		if (cppNameSpaceWithClasses.Length > 0)
			nameWithFullNameSpaceAndClasses = cppNameSpaceWithClasses + "::" + name;
		else
			nameWithFullNameSpaceAndClasses = name;

		string nameWithFullNameSpace;
		if (cppNameSpace.Length > 0)
			nameWithFullNameSpace = cppNameSpace + "::" + name;
		else
			nameWithFullNameSpace = name;

		int implLineNum;
		string newIndent = ConversionHelperMethods.LastLineIndentation;
		// currentNameSpace changes when a later line opens a namespace block, and the shorter key
		// is accepted only while it still equals outerClasses.
		string currentNameSpace = outerClasses;

		for (int d = lineIndex + 1; d < lines.Count; d++)
		{
			string currentLine = lines[d].TrimEnd();
			// Lines that start with the line-comment prefix are skipped entirely.
			if (!ConversionHelperMethods.StartsWithAtIndex(currentLine, 0, CommentWriter.LineCommentPrefix, true, true))
			{
				string currentComment;
				CommentWriter.StripComment(ref currentLine, out currentComment);

				if (ConversionHelperMethods.StartsWithAtIndex(currentLine, 0, "namespace ", true, true) && BlockOperations.OpensBlock(currentLine, lines, d))
					currentNameSpace = CPlusCodeAnalysis.GetNamespaceName(currentLine);

				string replaceWith = "";
				bool found = false;
				if (ConversionHelperMethods.IndexOfOutsideLiterals(currentLine, nameWithFullNameSpaceAndClasses, 0, true) > -1)
				{
					replaceWith = cppNameSpaceWithClasses;
					found = true;
				}
				else if (currentNameSpace == outerClasses && ConversionHelperMethods.IndexOfOutsideLiterals(currentLine, nameWithFullNameSpace, 0, true) > -1)
				{
					replaceWith = cppNameSpace;
					found = true;
				}

				// A match counts only when the line also opens a block and is itself a class,
				// struct or enum header.
				if (found && BlockOperations.OpensBlock(currentLine, lines, d))
				{
					if (CPlusCodeAnalysis.IsClassHeader(currentLine) || CPlusCodeAnalysis.IsStructHeader(currentLine) || CPlusCodeAnalysis.IsEnumHeader(currentLine))
					{
						//found the implementation - remove the redundancy

						string oldIndent = ConversionHelperMethods.LeadingWhitespaceOf(currentLine);
						// implLineNum starts at the declaration, so the first moved line lands
						// directly below it.
						implLineNum = lineIndex;
						var braceTracker = new BraceBlockTracker();
						int i = d - 1;
						string thisLine, sideComment;
						bool repeatUntilComplete;
						do
						{
							// When AppCore.IsCancelled is set, the move stops early and reports that
							// nothing was moved, even if some lines have already been relocated.
							if (AppCore.IsCancelled)
								return false;

							// Lines are moved one at a time to just below the declaration, until
							// BraceBlockTracker reports a complete block. Removing at i and then incrementing
							// i means each new line is read before it shifts.
							i++;
							if (i > lines.Count - 1)
								break;

							thisLine = lines[i];
							CommentWriter.StripComment(ref thisLine, out sideComment);

							// Only the header line has its qualifier removed, turning "a::b::X"
							// into "X".
							if (i == d)
								thisLine = ConversionHelperMethods.ReplaceOutsideLiterals(thisLine, replaceWith + "::", "");

							// Each moved line is re-indented from the implementation's indentation
							// to LastLineIndentation.
							thisLine = ConversionHelperMethods.ReplaceIndentation(thisLine, oldIndent, newIndent);

							lines.RemoveAt(i);
							implLineNum++;
							if (sideComment.Length > 0)
								lines.Insert(implLineNum, thisLine + " " + CommentWriter.LineCommentPrefix + sideComment);
							else
								lines.Insert(implLineNum, thisLine);

						} while (!(braceTracker.ReadLine(thisLine.Trim(), out repeatUntilComplete) && repeatUntilComplete));

						return true;
					}
				}
			}
		}

		// False when no matching implementation header is found after the declaration.
		return false;
	}
}
