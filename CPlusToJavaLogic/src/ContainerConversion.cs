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
		List<string> typeArgumentList = StringHelper.SplitTopLevel(containerName, ',');
		for (int i = 0; i < typeArgumentList.Count; i++)
		{
			if (i > 0)
			{
				convertedClassName += ", ";
			}
			// some type args may have reference-types enclosed in braces
			string typeArgument = typeArgumentList[i].Trim();
			string modifiedTemplateParam = typeArgument;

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
			if (typeParams[i].IsValueTypeContainer && typeArgument.StartsWith("{"))
			{
				// initializer strings for containers of value types in C++ have to be converted to object types, so they can be assigned to a readonly collection type
				modifiedTemplateParam = ConversionKeywords.NewObjectPrefix + " java.util.ArrayList<" + typeParams[i].BoxedTypeName + ">(java.util.Arrays.asList(new " + typeParams[i].BoxedTypeName + "[] " + typeArgument + "))";
			}
			else if (typeParams[i].IsReference)
			{
				// Arguments already naming a temporary holder were converted earlier and are
				// passed through unchanged, avoiding a second wrapping.
				if (!TextTests.ContainsToken(typeArgument, TempRefPrefix))
				{
					typeArgument = typeArgument.TrimStart(' ', '&');
					if (TextTests.EndsWithToken(typeArgument, "." + HelperClasses.RefArgValueFieldName))
					{
						// turn a subst ref obj into its underlying val for more appropriate interaction with a ref arg
						modifiedTemplateParam = typeArgument.Substring(0, typeArgument.Length - ("." + HelperClasses.RefArgValueFieldName).Length);
					}
					else if (ExpressionTests.IsLValue(typeArgument))
					{
						// create a temp Object to which we can get a reference under Java
						StatementContext statementContext = StatementInsertion.GetContext(code);
						// A temporary holder is only added where a statement can be placed before
						// the current one; in any other context the template argument is left as
						// produced by ApplyTo.
						if (statementContext == StatementContext.None || statementContext == StatementContext.IfBlock || statementContext == StatementContext.ElseIfBlock || statementContext == StatementContext.ForBlock || statementContext == StatementContext.WhileBlock)
						{
							string outerTempVarName = ContainerConversion.GetTempVarName(typeArgument, true, arguments.TempVarNameCounts);
							string holderDeclaration = typeParams[i].HolderTypeName + " " + outerTempVarName + " = new " + typeParams[i].HolderTypeName + "(" + typeArgument + ");";
							// convert substitutable refs, because may have been initially obtained from an owner class
							holderDeclaration = RefSubstitution.ConvertSubstitutableRefs(holderDeclaration, true, arguments);
							bool holderDeclarationInserted;
							StatementInsertion.InsertBefore(ref code, statementContext, sb, holderDeclaration, tempVarConversions, conversionNumber, out holderDeclarationInserted, arguments);
							modifiedTemplateParam = outerTempVarName;
							// move back original ref arg former val
							string refArgValueMoveBack;
							// Literals and constants cannot be assigned, so no write-back
							// statement is generated for them.
							if (StatementInsertion.IsLiteral(typeArgument) || StatementInsertion.IsConstant(typeArgument))
							{
								refArgValueMoveBack = "";
							}
							else
							{
								// After the call, the value held by the temporary is written back
								// to the original lvalue, so changes made through the reference
								// are seen by the caller.
								refArgValueMoveBack = typeArgument + " = " + outerTempVarName + "." + HelperClasses.RefArgValueFieldName + ";";
							}
							bool refArgValueMoveBackInserted = false;
							if (refArgValueMoveBack.Length > 0)
							{
								StatementInsertion.InsertAfter(ref code, statementContext, tempVarConversions, conversionNumber, refArgValueMoveBack, ref refArgValueMoveBackInserted, true);
							}
							if (holderDeclarationInserted || refArgValueMoveBackInserted)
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
					QualifyGlobalScope(i, typeArgument, ref modifiedTemplateParam, typeParams[i], cppType, arguments.GlobalScopeOverrides);
				}
			}

			convertedClassName += modifiedTemplateParam;
		} // for each typename
		return convertedClassName;
	}

	private static void QualifyGlobalScope(int argumentIndex, string typeArgument, ref string modifiedTemplateParam, TemplateParameter typeParam, string cppType, IReadOnlyDictionary<string, List<int>> globalScopeOverrides)
	{
		if (Options.Scoping.QualifyGlobalTypes && typeParam.IsBuiltIn == false)
		{
			// this is presumably a class which we can track as to its scoping
			if (TypeRegistry.Scopes.TryFindType(typeArgument, out TypeEntry typeEntry))
			{
				// No qualification is added when the usage is already inside the type's own scope,
				// in the global namespace, or in a name-mangled scope.
				if ((typeEntry.Scope.Name != cppType) && (cppType != ScopeNames.GlobalNamespace) && (!TextTests.EndsWithToken(cppType, "DorbevoNameManglePostfix")))
				{
					// if we're not already in its namespace/class
					bool addScopeCast = true;
					if (globalScopeOverrides != null)
					{
						// a user-defined scope reference overrides the global scope at this usage position
						if (globalScopeOverrides.ContainsKey(cppType) && globalScopeOverrides[cppType].Contains(argumentIndex))
						{
							addScopeCast = false;
						}
					}

					if (addScopeCast)
					{
						modifiedTemplateParam = ScopeKeywords.ScopeCastPrefix + " " + typeEntry.Scope.Name + typeEntry.Scope.TemplateArguments + "(" + typeArgument + ")";
						// mark any referenced enclosing namespace as in use
						NamespaceEntry namespaceEntry = TypeRegistry.Scopes.FindNamespace(typeEntry.Scope.Name);
						if (namespaceEntry != null)
						{
							if (!namespaceEntry.IsInUse)
							{
								namespaceEntry.MarkInUse();
							}
						}
					}
				}
			}
		}
	}

	private static string GetTempVarName(string outgoingValInitializer, bool localTempVar, Dictionary<string, int> nameCounts)
	{
		string baseName;
		if (localTempVar)
		{
			// Only the part after the last dot names the temporary; a trailing dot falls back to
			// the whole initializer.
			int lastDotPos = outgoingValInitializer.LastIndexOf('.');
			if (lastDotPos > -1 && lastDotPos < outgoingValInitializer.Length - 1)
			{
				baseName = outgoingValInitializer.Substring(lastDotPos + 1);
			}
			else
			{
				baseName = outgoingValInitializer;
			}
			// Only identifier characters make a name ("arr[2]" gives tempRef_arr2).
			baseName = Identifiers.GetIdentifierChars(baseName);
		}
		else
		{
			// Non-local temporaries share the "Object" key, so their numbering is counted
			// separately from local ones.
			baseName = "Object";
		}

		if (nameCounts.ContainsKey(baseName))
		{
			nameCounts[baseName]++;
		}
		else
		{
			nameCounts.Add(baseName, 1);
		}
		// The first name for a given source has no suffix and later ones are numbered from 2, so
		// "a.b" twice gives tempRef_b then tempRef_b2; counts persist in the caller's dictionary
		// across calls.
		return ContainerConversion.TempRefPrefix + baseName + (nameCounts[baseName] == 1 ? "" : nameCounts[baseName].ToString());
	}

	public static void ConvertToReadOnlyContainer(ref string code, out string readOnlyTypeName)
	{
		// convert Java collection types to their read-only counterparts
		string trimmedCode = code.TrimStart();
		// ArrayList is checked first, so code containing both types has only the list converted
		// and reports the list type.
		if (TextTests.ContainsToken(trimmedCode, "java.util.ArrayList"))
		{
			code = StringHelper.ReplaceWord(code, "java.util.ArrayList", ContainerConversion.ReadOnlyListTypeName);
			readOnlyTypeName = ContainerConversion.ReadOnlyListTypeName;
		}
		else if (TextTests.ContainsToken(trimmedCode, "java.util.HashMap"))
		{
			code = StringHelper.ReplaceWord(code, "java.util.HashMap", ContainerConversion.ReadOnlyMapTypeName);
			readOnlyTypeName = ContainerConversion.ReadOnlyMapTypeName;
		}
		else
		{
			// An empty result tells the caller that no collection type was replaced.
			readOnlyTypeName = "";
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
		if (!DeclarationTests.StartsWithAccessModifier(code))
		{
			if (aggregateTypeSpecString.Length > 0)
			{
				code = StringHelper.LeadingWhitespace(code) + aggregateTypeSpecString + " " + code.Trim();
			}
			else if (nonStaticMemberVarDefResult || staticMemberVarDefResult)
			{
				code = StringHelper.LeadingWhitespace(code) + ConversionKeywords.FieldFallbackTypeName + " " + code.Trim();
			}
			else
			{
				code = StringHelper.LeadingWhitespace(code) + ConversionKeywords.LocalFallbackTypeName + " " + code.Trim();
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
			if (AppCore.IsCancelled)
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
					int endParenPos = BracketMatcher.FindClosing(code, beginParenPos);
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
		foreach (string parenGroup in parenGroups)
		{
			// Each group includes its enclosing parentheses, so the first and last characters are
			// dropped.
			string contents = parenGroup.Substring(1, parenGroup.Length - 2).Trim();
			// Empty groups such as "()" produce no bracket list.
			if (contents.Length == 0)
			{
				continue;
			}
			string squares = "";
			List<string> parameters = StringHelper.SplitTopLevel(contents, ',');
			foreach (string p in parameters)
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
