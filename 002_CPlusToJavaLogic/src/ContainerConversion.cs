using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Static helpers used while converting C++ container types, template arguments
/// and preprocessor directives to their Java equivalents.
/// </summary>
internal static partial class ContainerConversion
{
	public const string ReadOnlyListTypeName = "java.util.List_readonly";
	public const string ReadOnlyMapTypeName = "java.util.Map_readonly";
	private const string TempRefPrefix = "tempRef_";

	/// <summary>
	/// Converts the template arguments of a C++ container type usage to their Java equivalents.
	/// </summary>
	public static string ConvertTemplateArguments(ref string code, string containerName, IReadOnlyList<TemplateParameter> typeParams, string currMethodClassNameQualified, string convMethodRefDefaultArgClassName, ConversionArguments arguments, List<string> tempVarConversions, ref int conversionNumber, StringBuilder sb, out bool structVarInitWasInserted, string cppType = "")
	{
		structVarInitWasInserted = false;
		string convertedClassName = "";
		// Splitting only at top level keeps commas inside nested template arguments, such as
		// "map<int, int>", within a single argument.
		List<string> tpList = StringHelper.SplitTopLevel(containerName, ',');
		for (int i = 0; i < tpList.Count; i++)
		{
			if (i > 0)
			{
				convertedClassName += ", ";
			}
			// some type args may have reference-types enclosed in braces
			string tpNoBraces = tpList[i].Trim();
			string modifiedTemplateParam = tpNoBraces;

			// ensure that any inherent/user-defined identifiers are converted appropriately
			TypeDescriptor modified = null;
			// typeParams is indexed in step with the split arguments, so it must have at least as
			// many entries as there are top-level comma-separated arguments.
			string name = typeParams[i].Name;
			string templateArguments = typeParams[i].TemplateArguments;
			string modifiers = typeParams[i].Modifiers;
			if (IdentifierConversion.TryConvertIdentifier(convMethodRefDefaultArgClassName, typeParams[i].Category, currMethodClassNameQualified, ref name, ref templateArguments, ref modifiers, false))
			{
				modified = new TypeDescriptor(name, templateArguments, modifiers, false);
			}
			else
			{
				modified = typeParams[i].TypeInfo;
			}

			if (modified != null)
			{
				modified.ApplyTo(ref modifiedTemplateParam, false);
			}

			// convert the template parameter value(s) and add to converted class name
			if (typeParams[i].IsValueTypeContainer && tpNoBraces.StartsWith("{"))
			{
				// initializer strings for containers of value types in C++ have to be converted to object types, so they can be assigned to a readonly collection type
				modifiedTemplateParam = ConversionKeywords.NewObjectPrefix + " java.util.ArrayList<" + typeParams[i].BoxedTypeName + ">(java.util.Arrays.asList(new " + typeParams[i].BoxedTypeName + "[] " + tpNoBraces + "))";
			}
			else if (typeParams[i].IsReference)
			{
				// Arguments already naming a temporary holder were converted earlier and are
				// passed through unchanged, avoiding a second wrapping.
				if (!TextTests.ContainsToken(tpNoBraces, TempRefPrefix))
				{
					tpNoBraces = tpNoBraces.TrimStart(' ', '&');
					if (TextTests.EndsWithToken(tpNoBraces, "." + HelperClasses.RefArgValueFieldName))
					{
						// turn a subst ref obj into its underlying val for more appropriate interaction with a ref arg
						modifiedTemplateParam = tpNoBraces.Substring(0, tpNoBraces.Length - ("." + HelperClasses.RefArgValueFieldName).Length);
					}
					else if (ExpressionTests.IsLValue(tpNoBraces))
					{
						// create a temp Object to which we can get a reference under Java
						StatementContext c = StatementInsertion.GetContext(code);
						// A temporary holder is only added where a statement can be placed before
						// the current one; in any other context the template argument is left as
						// produced by ApplyTo.
						if (c == StatementContext.None || c == StatementContext.IfBlock || c == StatementContext.ElseIfBlock || c == StatementContext.ForBlock || c == StatementContext.WhileBlock)
						{
							string outerTempVarName = ContainerConversion.GetTempVarName(tpNoBraces, true, arguments.TempVarNameCounts);
							string tempVarDefnRef = typeParams[i].HolderTypeName + " " + outerTempVarName + " = new " + typeParams[i].HolderTypeName + "(" + tpNoBraces + ");";
							// convert substitutable refs, because may have been initially obtained from an owner class
							tempVarDefnRef = RefSubstitution.ConvertSubstitutableRefs(tempVarDefnRef, true, arguments);
							bool tempVarDefnInserted;
							StatementInsertion.InsertBefore(ref code, c, sb, tempVarDefnRef, tempVarConversions, conversionNumber, out tempVarDefnInserted, arguments);
							modifiedTemplateParam = outerTempVarName;
							// move back original ref arg former val
							string refArgValueMoveBack;
							// Literals and constants cannot be assigned, so no write-back
							// statement is generated for them.
							if (StatementInsertion.IsLiteral(tpNoBraces) || StatementInsertion.IsConstant(tpNoBraces))
							{
								refArgValueMoveBack = "";
							}
							else
							{
								// After the call, the value held by the temporary is written back
								// to the original lvalue, so changes made through the reference
								// are seen by the caller.
								refArgValueMoveBack = tpNoBraces + " = " + outerTempVarName + "." + HelperClasses.RefArgValueFieldName + ";";
							}
							bool refArgValueMoveBackInserted = false;
							if (refArgValueMoveBack.Length > 0)
							{
								StatementInsertion.InsertAfter(ref code, c, tempVarConversions, conversionNumber, refArgValueMoveBack, ref refArgValueMoveBackInserted, true);
							}
							if (tempVarDefnInserted || refArgValueMoveBackInserted)
							{
								structVarInitWasInserted = true;
							}
						}
					}
				}
			}
			else
			{
				if (arguments.GlobalScopeOverrides != null)
				{
					QualifyGlobalScope(i, tpNoBraces, ref modifiedTemplateParam, typeParams[i], cppType, arguments.GlobalScopeOverrides);
				}
			}

			convertedClassName += modifiedTemplateParam;
		} // for each typename
		return convertedClassName;
	}

	private static void QualifyGlobalScope(int pos, string templateParamNoBraces, ref string modifiedTemplateParam, TemplateParameter typeParam, string cppType, IReadOnlyDictionary<string, List<int>> globScopeRefPosOverrideList)
	{
		if (Options.Scoping.QualifyGlobalTypes && typeParam.IsBuiltIn == false)
		{
			// this is presumably a class which we can track as to its scoping
			if (TypeRegistry.Scopes.TryFindType(templateParamNoBraces, out TypeEntry tn))
			{
				// No qualification is added when the usage is already inside the type's own scope,
				// in the global namespace, or in a name-mangled scope.
				if ((tn.Scope.Name != cppType) && (cppType != ScopeNames.GlobalNamespace) && (!TextTests.EndsWithToken(cppType, "DorbevoNameManglePostfix")))
				{
					// if we're not already in its namespace/class
					bool useScopeRefPosOverride = true;
					if (globScopeRefPosOverrideList != null)
					{
						// a user-defined scope reference overrides the global scope at this usage position
						if (globScopeRefPosOverrideList.ContainsKey(cppType) && globScopeRefPosOverrideList[cppType].Contains(pos))
						{
							useScopeRefPosOverride = false;
						}
					}

					if (useScopeRefPosOverride)
					{
						modifiedTemplateParam = ScopeKeywords.ScopeCastPrefix + " " + tn.Scope.Name + tn.Scope.TemplateArguments + "(" + templateParamNoBraces + ")";
						// mark any referenced enclosing namespace as in use
						NamespaceEntry no = TypeRegistry.Scopes.FindNamespace(tn.Scope.Name);
						if (no != null)
						{
							if (!no.IsInUse)
							{
								no.MarkInUse();
							}
						}
					}
				}
			}
		}
	}

	private static string GetTempVarName(string outgoingValInitializer, bool localTempVar, Dictionary<string, int> varNameToTypeNames)
	{
		string tempVarNameTypeReference;
		if (localTempVar)
		{
			// Only the part after the last dot names the temporary; a trailing dot falls back to
			// the whole initializer.
			int lastDotPos = outgoingValInitializer.LastIndexOf('.');
			if (lastDotPos > -1 && lastDotPos < outgoingValInitializer.Length - 1)
			{
				tempVarNameTypeReference = outgoingValInitializer.Substring(lastDotPos + 1);
			}
			else
			{
				tempVarNameTypeReference = outgoingValInitializer;
			}
			// Only identifier characters make a name ("arr[2]" gives tempRef_arr2).
			tempVarNameTypeReference = Identifiers.GetIdentifierChars(tempVarNameTypeReference);
		}
		else
		{
			// Non-local temporaries share the "Object" key, so their numbering is counted
			// separately from local ones.
			tempVarNameTypeReference = "Object";
		}

		if (varNameToTypeNames.ContainsKey(tempVarNameTypeReference))
		{
			varNameToTypeNames[tempVarNameTypeReference]++;
		}
		else
		{
			varNameToTypeNames.Add(tempVarNameTypeReference, 1);
		}
		// The first name for a given source has no suffix and later ones are numbered from 2, so
		// "a.b" twice gives tempRef_b then tempRef_b2; counts persist in the caller's dictionary
		// across calls.
		string tempVarName = ContainerConversion.TempRefPrefix + tempVarNameTypeReference + (varNameToTypeNames[tempVarNameTypeReference] == 1 ? "" : varNameToTypeNames[tempVarNameTypeReference].ToString());
		return tempVarName;
	}

	public static void ConvertToReadOnlyContainer(ref string code, out string arrayConversionVal)
	{
		// convert Java collection types to their read-only counterparts
		string copyOfCode = code.TrimStart();
		// ArrayList is checked first, so code containing both types has only the list converted
		// and reports the list type.
		if (TextTests.ContainsToken(copyOfCode, "java.util.ArrayList"))
		{
			code = StringHelper.ReplaceWord(code, "java.util.ArrayList", ContainerConversion.ReadOnlyListTypeName);
			arrayConversionVal = ContainerConversion.ReadOnlyListTypeName;
		}
		else if (TextTests.ContainsToken(copyOfCode, "java.util.HashMap"))
		{
			code = StringHelper.ReplaceWord(code, "java.util.HashMap", ContainerConversion.ReadOnlyMapTypeName);
			arrayConversionVal = ContainerConversion.ReadOnlyMapTypeName;
		}
		else
		{
			// An empty result tells the caller that no collection type was replaced.
			arrayConversionVal = "";
		}
	}

	/// <summary>
	/// Inserts the access modifier before a nested type's header, keeping its leading whitespace.
	/// If <paramref name="aggregateTypeSpecString"/> (the access) is not empty, it is inserted;
	/// otherwise a default word is inserted, depending on the two flags.
	/// Nothing is done if the header already starts with an access modifier.
	/// </summary>
	public static void InsertAggregateTypeSpec(ref string code, string aggregateTypeSpecString, bool nonStaticMemberVarDefResult, bool staticMemberVarDefResult)
	{
		if (!DeclarationTests.IsDeclaration(code))
		{
			if (aggregateTypeSpecString.Length > 0)
			{
				code = StringHelper.LeadingWhitespace(code) + aggregateTypeSpecString + " " + code.Trim();
			}
			else if (nonStaticMemberVarDefResult || staticMemberVarDefResult)
			{
				code = StringHelper.LeadingWhitespace(code) + ConversionKeywords.StructTypeName + " " + code.Trim();
			}
			else
			{
				code = StringHelper.LeadingWhitespace(code) + ConversionKeywords.TempStructTypeName + " " + code.Trim();
			}
		}
	}

	public static void ConvertPreprocessorDirective(ref string code)
	{
		// These renames run before the loop so later token checks see the normalized directive
		// names.
		code = StringHelper.ReplaceToken(code, "#else if", "#elif");
		if (TargetLanguage.IsJava || TargetLanguage.IsPython)
		{
			// "#undefine" is what the first cleanup pass expects for these targets; C# keeps "#undef".
			code = StringHelper.ReplaceToken(code, "#undef", "#undefine");
		}

		// defined does not always use parentheses
		int definedPos;
		// Each pass removes the found "defined" token, so the loop ends once none remain; without
		// the removal it would never terminate.
		while ((definedPos = StringHelper.IndexOfToken(code, "defined")) > -1)
		{
			if (AppCore.CancelRequested)
			{
				// this prevents the logic from keeping the host app from terminating
				return;
			}
			char nextChar = StringHelper.NextNonSpaceChar(code, definedPos + "defined".Length);
			if (nextChar == '(')
			{
				int beginParenPos = code.IndexOf('(', definedPos);
				if (beginParenPos > -1)
				{
					int endParenPos = BracketMatcher.FindClosingParen(code, beginParenPos);
					if (endParenPos > -1)
					{
						// remove paren around token operand
						code = code.Remove(endParenPos, 1);
						code = code.Remove(beginParenPos, 1);
					}
				}
			}
			// Only the keyword is removed; its operand stays, so "defined(X)" and "defined X" both
			// reduce to "X".
			code = code.Remove(definedPos, "defined".Length);
		}
		StringHelper.NormalizeSpacing(ref code);
		// The trailing space in "#ifdef " keeps "#ifdef" from matching inside a longer token;
		// "#ifndef" gets "!" added with no space.
		code = StringHelper.ReplaceToken(code, "#ifdef ", "#if ");
		code = StringHelper.ReplaceToken(code, "#ifndef", "#if !");
		code = StringHelper.ReplaceToken(code, "#elifdef ", "#elif ");
		code = StringHelper.ReplaceToken(code, "#elifndef", "#elif !");
		if (StringHelper.StartsWithToken(code, 0, "#if") || StringHelper.StartsWithToken(code, 0, "#elif"))
		{
			// "#if 0" returns at once because nothing that follows can apply to it.
			if (code.Trim() == "#if 0")
			{
				code = StringHelper.ReplaceToken(code, "#if 0", "#if false", false);
				return;
			}
			if (code.Trim() == "#elif 0")
			{
				code = StringHelper.ReplaceToken(code, "#elif 0", "#elif false", false);
			}
		}
	}

	/// <summary>
	/// Extracts the parenthesized groups of the code and converts each non-empty group
	/// into a square-bracketed, comma-separated list; the lists are joined with spaces.
	/// </summary>
	public static void ConvertParenGroupsToSquareBrackets(ref string currCode, out string squareBracketsConversion)
	{
		squareBracketsConversion = "";
		List<string> parenGroups;
		ParenGroups.Extract(ref currCode, out parenGroups);
		foreach (string s in parenGroups)
		{
			// Each group includes its enclosing parentheses, so the first and last characters are
			// dropped.
			string contents = s.Substring(1, s.Length - 2).Trim();
			// Empty groups such as "()" produce no bracket list.
			if (contents.Length == 0)
			{
				continue;
			}
			string squares = "";
			List<string> l = StringHelper.SplitTopLevel(contents, ',');
			foreach (string p in l)
			{
				string param = p.Trim();
				TypeNameConversion.ConvertToBracketForm(ref param);
				if (squares.Length > 0)
				{
					squares += ", ";
				}
				squares += param;
			}
			if (squares.Length > 0)
			{
				if (squareBracketsConversion.Length > 0)
				{
					squareBracketsConversion += " ";
				}
				squareBracketsConversion += "[" + squares + "]";
			}
		}
	}
}
