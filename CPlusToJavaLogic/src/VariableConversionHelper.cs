/*
 * Rewrites pieces of one line of C/C++ source into target-language form. Each method takes the
 * line by reference and splices its replacement into place. Callers pass where a variable name
 * sits in the line (nameStart/nameEnd or startIndex), and several methods move those positions
 * after a splice so later steps still find the name. Type questions go to ClassMembers.Instance,
 * TypeArgumentUtilities and RecordTypeConverter. Constructs that would change pointer semantics
 * are reported through MessageLogger rather than rewritten.
 */
using System.Collections.Generic;

internal static class VariableConversionHelper
{
	/// <summary>
	/// Set once in the static constructor from the target language: snake_case for Python,
	/// camelCase otherwise. InsertFunctorMethodCall puts it after a dot.
	/// </summary>
	public static string FunctorMethodName {get;}

	static VariableConversionHelper()
	{
		FunctorMethodName = TargetLanguage.IsPython ? "functor_method" : "functorMethod";
	}

	/// <summary>
	/// Turns a malloc or calloc assignment to variableName into array creation of the form "name =
	/// new Type[count]" and returns true only when the line was rewritten. Everything from
	/// startIndex through the call's closing parenthesis is replaced, so startIndex should be where
	/// the variable name begins. Example: "p = (int*)malloc(n * sizeof(int));" becomes "p = new
	/// int[n];", and the semicolon after the call is kept.
	/// </summary>
	public static bool ConvertAllocationToArray(ref string line, string variableName, string typeName, int startIndex)
	{
		// Whitespace is removed so that "p = malloc" and "p=malloc" match the same pattern. The
		// three patterns cover an uncast call and the two cast spellings. The compact index only
		// answers "found or not", because its positions don't match the original line.
		string compactLine = StringSplicer.RemoveAllWhitespace(line);
		int mallocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=malloc");
		if (mallocIndex == -1)
			mallocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=(" + typeName + ")malloc");
		if (mallocIndex == -1)
			mallocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=(" + typeName + "*)malloc");
		if (mallocIndex > -1)
		{
			// Positions are found again in the real line, searching from startIndex.
			int afterMallocIndex = StringSplicer.OrdinalIndexOf(line, "malloc", startIndex) + ("malloc").Length;
			if (afterMallocIndex < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterMallocIndex) == '(')
			{
				int mallocParenIndex = line.IndexOf('(', afterMallocIndex);
				string mallocArg = Brackets.RawContents(line, mallocParenIndex);
				// Only a single top-level argument is accepted; commas nested inside parentheses
				// do not split it.
				if (mallocArg.Length > 0 && ConversionHelperMethods.SplitAtTopLevel(mallocArg, ',', false).Count == 1)
				{
					int sizeofIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(mallocArg, "sizeof", 0, true);
					if (sizeofIndex > -1)
					{
						int afterSizeofIndex = sizeofIndex + ("sizeof").Length;
						if (afterSizeofIndex < mallocArg.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(mallocArg, afterSizeofIndex) == '(')
						{
							int sizeofOpenParen = mallocArg.IndexOf('(', afterSizeofIndex);
							int closeParen = Brackets.FindClosing(mallocArg, sizeofOpenParen);
							if (closeParen > -1)
							{
								string size;
								// Only two shapes are accepted: sizeof at the very start with the
								// count after it, or the count first with sizeof(...) ending the
								// argument. Something like "n * sizeof(int) + 1" returns false.
								if (sizeofIndex == 0) // sizeof(type) * count
								{
									size = mallocArg.Substring(closeParen + 1).TrimStart();
									// Drops the multiplication sign, e.g. "* n" after
									// "sizeof(int)" leaves "n".
									size = size.TrimStart('*', ' ');
								}
								else if (closeParen == mallocArg.Length - 1) // count * sizeof(type)
								{
									size = mallocArg.Substring(0, sizeofIndex).TrimEnd();
									size = size.TrimEnd('*', ' ');
								}
								else
									return false;

								string newSize = size;
								// A bare malloc(sizeof(T)) leaves no count, so a one-element array
								// is created.
								if (newSize.Length == 0)
									newSize = "1";
								// The closing parenthesis of the malloc call itself, so the splice
								// covers any cast and the whole call.
								int mallocCloseParen = Brackets.FindClosing(line, mallocParenIndex);
								if (mallocCloseParen > -1)
								{
									line = StringSplicer.SpliceRange(line, startIndex, 1 + mallocCloseParen - startIndex, variableName + " = " + TargetKeywords.New + " " + typeName + "[" + newSize + "]");
									return true;
								}
							}
						}
					}
				}
			}
		}

		// Reached only when the malloc path did not return. For calloc(count, size) only the first
		// argument is used as the array length. Example: "q = calloc(10, sizeof(char))" becomes "q
		// = new char[10]" when typeName is char.
		int callocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=calloc");
		if (callocIndex == -1)
			callocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=(" + typeName + ")calloc");
		if (callocIndex == -1)
			callocIndex = StringSplicer.OrdinalIndexOf(compactLine, variableName + "=(" + typeName + "*)calloc");
		if (callocIndex > -1)
		{
			int afterCallocIndex = StringSplicer.OrdinalIndexOf(line, "calloc", startIndex) + ("calloc").Length;
			if (afterCallocIndex < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, afterCallocIndex) == '(')
			{
				int callocParenIndex = line.IndexOf('(', afterCallocIndex);
				string callocArg = Brackets.RawContents(line, callocParenIndex);
				if (callocArg.Length > 0)
				{
					List<string> args = ConversionHelperMethods.SplitAtTopLevel(callocArg, ',', false);
					// Exactly two top-level arguments are required; any other count leaves the
					// line unchanged.
					if (args.Count == 2)
					{
						int callocCloseParen = Brackets.FindClosing(line, callocParenIndex);
						if (callocCloseParen > -1)
						{
							string newSize = args[0].Trim();
							line = StringSplicer.SpliceRange(line, startIndex, 1 + callocCloseParen - startIndex, variableName + " = " + TargetKeywords.New + " " + typeName + "[" + newSize + "]");
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Only scope-qualified or dot-qualified references are looked up. On success the three outputs
	/// take what FindDeclaringType left in its ref arguments. Otherwise all three are empty strings
	/// and the result is false.
	/// </summary>
	public static bool TryGetDeclaringType(VariableTypeInfo variable, string name, out string className, out string typeSuffix, out string baseTypeName)
	{
		if (variable.Reference.IsScopeQualified || variable.Reference.IsDotQualified)
		{
			string definingClassName = "";
			string definingInterfaceName = "";
			// A dot-qualified name gives its qualifier as the interface name; otherwise a
			// scope-qualified name gives its class part as the class name.
			if (variable.Reference.IsDotQualified && name.IndexOf('.') > -1)
				definingInterfaceName = CodeParsing.GetQualifier(name);
			else if (variable.Reference.IsScopeQualified)
				definingClassName = TypeArgumentUtilities.GetClassPart(name);

			// The candidates start from the variable's own type name, type arguments and array
			// suffix, and FindDeclaringType reads and overwrites them through ref.
			string candidateClassName = variable.TypeName; // initial value is important here
			string candidateTypeSuffix = variable.TypeArguments;
			string candidateBase = variable.ArraySuffix;
			if (TypeArgumentUtilities.FindDeclaringType(definingClassName, variable.Reference, definingInterfaceName, ref candidateClassName, ref candidateTypeSuffix, ref candidateBase, false))
			{
				className = candidateClassName;
				typeSuffix = candidateTypeSuffix;
				baseTypeName = candidateBase;
				return true;
			}
		}

		className = "";
		typeSuffix = "";
		baseTypeName = "";
		return false;
	}

	/// <summary>
	/// When the name is followed by '.' and a member, and that member is a static method or static
	/// field of the variable's declared type, the variable name is replaced by the type name. For
	/// example, "w.Count()" becomes "Widget.Count()" if Count is static in Widget. Returns true
	/// only on that replacement.
	/// </summary>
	public static bool QualifyStaticMemberAccess(VariableTypeInfo variable, ref string line, string name, int nameStart, int nameEnd)
	{
		if (nameEnd < line.Length && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, '.', true))
		{
			string itemName = Identifiers.GetQualifiedIdentifierAtStart(line, nameEnd + 1);
			if (itemName.Length > 0)
			{
				// Searched from just after the dot, so whitespace between the dot and the member
				// is skipped.
				int itemIndex = StringSplicer.OrdinalIndexOf(line, itemName, nameEnd + 1);
				if (ConversionHelperMethods.NextNonWhitespaceCharacter(line, itemIndex + itemName.Length) == '(')
				{
					int parenIndex = line.IndexOf('(', itemIndex + itemName.Length);
					int closeParen = Brackets.FindClosing(line, parenIndex);
					if (closeParen > -1)
					{
						// The member name is passed with its full argument list, qualified by the
						// variable's type name, for FindCalledMethod to resolve.
						string args = line.Substring(itemIndex, 1 + closeParen - itemIndex);
						MethodDeclaration method = ClassMembers.Instance.FindCalledMethod(variable.TypeName + "." + args, true);
						if (method != null && method.Specifiers.HasStaticSpecifier)
						{
							// Only the name.Length characters at nameStart change; the member
							// access after them stays.
							line = StringSplicer.SpliceRange(line, nameStart, name.Length, variable.TypeName);
							return true;
						}
					}
				}
				else
				{
					// No '(' follows the member, so it is looked up as a field.
					FieldDeclaration member = ClassMembers.Instance.FindReferencedField(variable.TypeName + "." + itemName);
					if (member != null && member.HasStaticSpecifier)
					{
						line = StringSplicer.SpliceRange(line, nameStart, name.Length, variable.TypeName);
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Works out the element type reached by indexing the variable, as base name, remaining type
	/// text and token. Returns true with declared-array or collection information, and false with
	/// empty outputs when the variable is neither.
	/// </summary>
	public static bool TryGetArrayElementType(VariableTypeInfo variable, string typeName, bool isArrayTypedef, out string baseTypeName, out string unmodifiedTypeName, out string typeToken)
	{
		// The dimension count defaults to 1. A trailing bracket suffix on typeName raises it to
		// one more than its number of "][" joins, so "[a][b]" gives 2.
		int arraySuffixCount = 1;
		if (typeName.EndsWith(']'))
		{
			int openIndex = Brackets.FindOpeningSquareBracket(typeName, typeName.Length - 1);
			if (openIndex > -1)
			{
				string arraySuffix = typeName.Substring(openIndex);
				arraySuffixCount = 1 + ConversionHelperMethods.CountOccurrences(arraySuffix, "][");
			}
		}

		// A declared array. If typeName carries more dimensions than the declaration, one bracket
		// group per declared dimension is stripped from the end and the variable's
		// ArrayElementType is asked about the rest. Example: declared with one dimension and
		// typeName "T[a][b]" recurses with "T[a]".
		if (variable.ArraySuffix.Length > 0)
		{
			int declaredDimensions = 1 + ConversionHelperMethods.CountOccurrences(variable.ArraySuffix, "][");
			if (arraySuffixCount > declaredDimensions)
			{
				string typeWithSuffix = typeName;
				bool outOfBrackets = false;
				for (int i = 1; i <= declaredDimensions; i++)
				{
					int lastIndex = typeWithSuffix.Length - 1;
					int openIndex = Brackets.FindOpening(typeWithSuffix, lastIndex);
					if (openIndex == -1)
					{
						outOfBrackets = true;
						break;
					}
					typeWithSuffix = typeWithSuffix.Substring(0, openIndex).TrimEnd();
				}

				if (!outOfBrackets && TryGetArrayElementType(variable.ArrayElementType, typeWithSuffix, true, out baseTypeName, out unmodifiedTypeName, out typeToken))
					return true;
			}

			// Fallback for declared arrays, reached when no deeper element answered: the
			// variable's own type name and type arguments, with an empty token. This branch never
			// returns false.
			baseTypeName = variable.TypeName;
			unmodifiedTypeName = variable.TypeArguments;
			typeToken = "";
			return true;
		}
		// An indexable collection. The element type is read from its type arguments and then
		// unwrapped once per extra dimension.
		if (variable.IsIndexableCollection && variable.TypeArguments.Length > 0)
		{
			string elementTypeName = TypeArgumentUtilities.GetArrayElementType(variable.TypeArguments);
			if (elementTypeName.Length > 0)
			{
				// If SplitType throws, the whole element type name is used as the base and the
				// result is still true.
				try
				{
					if (arraySuffixCount == 1)
					{
						CodeParsing.SplitType(elementTypeName, out baseTypeName, out unmodifiedTypeName, out typeToken);
					}
					else
					{
						baseTypeName = "";
						unmodifiedTypeName = "";
						typeToken = "";
						string currentType = elementTypeName;
						for (int i = 1; i <= arraySuffixCount; i++)
						{
							CodeParsing.SplitType(currentType, out baseTypeName, out unmodifiedTypeName, out typeToken);
							if (i < arraySuffixCount)
							{
								// A split-off token means the next level is base plus the
								// remaining text. Otherwise the remaining text's own element type
								// is taken. With neither, the walk stops at the current split.
								if (typeToken.Length > 0)
									currentType = baseTypeName + unmodifiedTypeName;
								else if (unmodifiedTypeName.Length > 0)
									currentType = TypeArgumentUtilities.GetArrayElementType(unmodifiedTypeName);
								else
									break;
							}
						}
					}
					return true;
				}
				catch
				{
					baseTypeName = elementTypeName;
					unmodifiedTypeName = "";
					typeToken = "";
					return true;
				}
			}
		}

		baseTypeName = "";
		unmodifiedTypeName = "";
		typeToken = "";
		return false;
	}

	/// <summary>
	/// Finds the parameter list of the method called in expression by way of RecordTypeConverter.
	/// When the call has pointer parameters the arguments are not passed to the lookup (an empty
	/// string is given instead).
	/// </summary>
	public static IReadOnlyList<MethodParameter> FindMethodParameters(string expression, string arguments, IReadOnlyList<BaseTypeReference> participants)
	{
		bool hasPointerParams;
		string name = CPlusCodeAnalysis.GetCPlusTypeName(expression, arguments, out hasPointerParams);

		if (name.EndsWith('>'))
		{
			// Template method call, e.g. SwapValues<int>(x, y).
			int angleIndex = name.IndexOf('<');
			// A name ending in '>' without any '<' yields null.
			if (angleIndex > -1)
			{
				string methodName = name.Substring(0, angleIndex).TrimEnd();
				string typeArgs = name.Substring(angleIndex);
				return RecordTypeConverter.FindCalledMethodParameters(methodName, typeArgs, participants);
			}
			return null;
		}
		if (hasPointerParams)
			return RecordTypeConverter.FindCalledMethodParameters(name, "", participants);
		return RecordTypeConverter.FindCalledMethodParameters(name, arguments, participants);
	}

	/// <summary>
	/// nameEnd is just past a name or a call. A call such as "f(x)" becomes "f.functorMethod(x)"
	/// (snake_case for Python). A plain variable gets the suffix after its name.
	/// </summary>
	public static void InsertFunctorMethodCall(ref string line, int nameEnd)
	{
		if (line[nameEnd - 1] == ')')
		{
			// if method call, insert the functor method name before the argument list
			int openParenIndex = Brackets.FindOpening(line, nameEnd - 1);
			if (openParenIndex > -1)
				line = line.Insert(openParenIndex, "." + FunctorMethodName);
		}
		else if (nameEnd < line.Length && line[nameEnd] != '.' && ConversionHelperMethods.NextNonWhitespaceCharacter(line, nameEnd) != '=')
		{
			// if variable, insert the functor method name after the variable name
			line = line.Insert(nameEnd, "." + FunctorMethodName);
		}
	}

	/// <summary>
	/// Rewrites an assignment to a classic user-defined type with copy semantics. Java collection
	/// types become "a = new Type&lt;args&gt;(b)". Other types become a call to the method named by
	/// CPlusCodeAnalysis.CopyFromMethodName, as in "a.method(b)". This happens only when the
	/// assigned type equals or derives from the declared type. Python output gets no trailing
	/// semicolon.
	/// </summary>
	public static void ConvertCopyAssignment(ref string line, string variableName, UserDefinedTypeKind typeOfVar, bool isDeclaredPointer, string declaredTypeName, string declaredTypeSuffix, bool allowPointer)
	{
		if (typeOfVar == UserDefinedTypeKind.ClassicUserDefinedType)
		{
			// The first '=' on the line is taken as the assignment operator.
			int equalsIndex = line.IndexOf('=');
			if (isDeclaredPointer && !allowPointer)
				return;

			// Trailing semicolons and spaces are dropped, then leading dereference stars: "a =
			// *b;" gives "b".
			string rightSide = line.Substring(equalsIndex + 1).TrimStart().TrimEnd(';', ' ').TrimStart('*', ' ');
			// A right side that already creates an object needs no copy.
			if (StringSplicer.OrdinalStartsWith(rightSide, TargetKeywords.New + " "))
				return;

			// The varName may not directly follow the '='.  This would be the case in an assignment such as "*p = *++q;".
			bool varNameAfterSpecialCharacter = false;
			bool namePlusSpecialCharacter = false;
			if (rightSide.StartsWith('*') || StringSplicer.OrdinalStartsWith(rightSide, "(*")) // Don't call the function if we have something like "*(++q)".
				varNameAfterSpecialCharacter = true;
			else if (rightSide.Length > variableName.Length && ConversionHelperMethods.StartsWithAtIndex(rightSide, 0, variableName, false, true))
			{
				// The right side starts with variableName followed by an arithmetic or bitwise
				// operator, so it is an expression whose type is taken to be the declared one.
				string textAfterName = rightSide.Substring(variableName.Length).TrimStart();
				if (textAfterName.StartsWith('*') || textAfterName.StartsWith('+') || textAfterName.StartsWith('-') || textAfterName.StartsWith('/') || textAfterName.StartsWith('&') || textAfterName.StartsWith('|'))
					namePlusSpecialCharacter = true;
			}
			string assignedTypeName;
			string assignedTypeArguments;
			string remainder;
			if (varNameAfterSpecialCharacter || namePlusSpecialCharacter) // don't call the function on the whole string, which may include things like "+ 1"
			{
				assignedTypeName = declaredTypeName;
				assignedTypeArguments = "";
				remainder = "";
			}
			else
				JavaTypeNames.ReadInvocation(rightSide, out assignedTypeName, out assignedTypeArguments, out remainder, false, false);

			// A type-argument count is only computed when type arguments were read; otherwise 0 is
			// used for the lookup.
			int typeArgumentCount = assignedTypeArguments.Length > 0 ? TypeArgumentUtilities.CountTypeArguments(assignedTypeArguments) : 0;
			UserTypeInfo assignedType = ClassMembers.Instance.ResolveUserType(assignedTypeName, typeArgumentCount);
			// Derivation is checked against the declared type with the number of type arguments in
			// declaredTypeSuffix.
			if (assignedTypeName == declaredTypeName || ClassMembers.Instance.DerivesFrom(assignedType, declaredTypeName, TypeArgumentUtilities.CountTypeArguments(declaredTypeSuffix)))
			{
				// if the assigned value's type equals or inherits this variable's declared type
				if (StandardContainers.IsJavaCollectionType(declaredTypeName))
				{
					line = line.Substring(0, equalsIndex).TrimEnd() + " = " + TargetKeywords.New + " " + declaredTypeName + declaredTypeSuffix + "("  + rightSide + ")";
					if (!TargetLanguage.IsPython)
						line = line + ";";
				}
				else
				{
					line = line.Substring(0, equalsIndex).TrimEnd() + "." + CPlusCodeAnalysis.CopyFromMethodName + "("  + rightSide + ")";
					if (!TargetLanguage.IsPython)
						line = line + ";";

					// The copy call is written either way. The CopyAssignment code is logged when
					// the declared type can't be resolved or has no copy method.
					UserTypeInfo declaredType = ClassMembers.Instance.ResolveUserType(declaredTypeName);
					if (declaredType == null || !declaredType.HasCopyMethod)
						MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.CopyAssignment);
				}
			}
		}
	}

	/// <summary>
	/// If "-&gt;" follows the name directly (whitespace aside), it becomes ".method()." with the
	/// operator method name made unique for className. So "x-&gt;Add(3)" becomes
	/// "x.method().Add(3)".
	/// </summary>
	public static void ConvertArrowAfterGetter(ref string line, string className, string methodName, int nameEnd)
	{
		methodName = CPlusCodeAnalysis.GetUniqueOperatorMethodName(methodName, className);
		// handle something like passenger->privGetPassengers()->Add(3);
		if (nameEnd < line.Length && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "->", false, true))
		{
			int arrowIndex = StringSplicer.OrdinalIndexOf(line, "->", nameEnd);
			line = StringSplicer.SpliceRange(line, arrowIndex, "->".Length, "." + methodName + "().");
		}
	}

	/// <summary>
	/// Replaces a dereference "*name" or "*(name...)" with a call to the class's operator method.
	/// Static methods give "Class.method(name)"; instance methods give "name.method()". Example: "y
	/// = *p;" becomes "y = p.method();". Afterwards nameStart/nameEnd point at the name again.
	/// </summary>
	public static void ConvertPointerCast(ref string line, string variableName, string className, string methodName, bool isStatic, ref int nameStart, ref int nameEnd)
	{
		methodName = CPlusCodeAnalysis.GetUniqueOperatorMethodName(methodName, className);

		// A name at the start of the line has no star before it.
		if (nameStart == 0)
			return;

		string precedingString = line.Substring(0, nameStart);
		bool isVoidCastingParentheses = StringSplicer.OrdinalEndsWith(precedingString.TrimEnd(), "*(") || StringSplicer.OrdinalEndsWith(precedingString.TrimEnd(), "* (");
		if (isVoidCastingParentheses || precedingString.TrimEnd().EndsWith('*'))
		{
			if (precedingString.TrimEnd().EndsWith('*'))
			{
				// member access or indexing after the name is not converted here
				char nameAfter = ConversionHelperMethods.NextNonWhitespaceCharacter(line, nameEnd);
				// "*p.x", "*p[i]" and "*p->x" are left for other conversions.
				if (nameAfter == '.' || nameAfter == '[' || (nameAfter == '-' && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "->", true, true)))
					return;
			}
			int starIndex = line.LastIndexOf('*', nameStart);

			if (starIndex > 0)
			{
				// A star after an identifier, digit, ')' or ']' is a binary operator, such as the
				// multiplication in "b * (T*)arg", not a dereference. A star at index 0 skips this
				// test.
				char charBeforeStar = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, starIndex - 1);
				if (Identifiers.IsLetterChar(charBeforeStar) || char.IsDigit(charBeforeStar) || charBeforeStar == '_') // then we have a multiplication sign
					return; // b * (T*)arg;
				else if (charBeforeStar == ')') // then we have a method call
					return;
				else if (charBeforeStar == ']') // then we have an array
					return;
			}

			if (isVoidCastingParentheses)
			{
				// The parenthesized operand is kept whole. An instance call gives "(p).method()",
				// and a static call gives "Class.method((p))".
				int openParenIndex = line.LastIndexOf('(', nameStart);
				int closeParenIndex = Brackets.FindClosing(line, openParenIndex);
				if (closeParenIndex == -1) // error check
					return;
				string parenString = line.Substring(openParenIndex, 1 + closeParenIndex - openParenIndex);

				if (isStatic)
					line = StringSplicer.SpliceRange(line, starIndex, closeParenIndex + 1 - starIndex, className + "." + methodName + parenString);
				else
					line = StringSplicer.SpliceRange(line, starIndex, closeParenIndex + 1 - starIndex, parenString + "." + methodName + "()");
			}
			else if (isStatic)
				line = StringSplicer.SpliceRange(line, starIndex, nameEnd - starIndex, className + "." + methodName + "(" + variableName + ")");
			else
				line = StringSplicer.SpliceRange(line, starIndex, nameEnd - starIndex, variableName + "." + methodName + "()");

			// The splice shifts the name, so it is found again as a word from the star's old
			// position.
			nameStart = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, variableName, starIndex, true);
			nameEnd = nameStart + variableName.Length;
		}
	}

	/// <summary>
	/// Applies only when copy-assignment detection is on and the variable is a user-defined value
	/// type. The whole line is replaced by "return new Type&lt;args&gt;(name)", keeping only its
	/// leading indentation, so anything else on the line is dropped.
	/// </summary>
	public static void ConvertCopyConstructor(ref string line, string variableName, VariableTypeInfo variable, ref int nameStart, ref int nameEnd)
	{
		if (Options.CppInputSettings.DetectCopyAssignment && variable.IsUserDefinedValueType)
		{
			// copy constructor conversion
			string newExpression = TargetKeywords.New + " " + variable.TypeName + variable.TypeArguments;
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.ReturnKeyword + " " + newExpression + "(" + variableName + ")";
			if (!TargetLanguage.IsPython)
				line = line + ";";

			// The name now sits inside the constructor's parentheses; positions point there.
			nameStart = StringSplicer.OrdinalIndexOf(line, "(" + variableName + ")") + 1;
			nameEnd = nameStart + variableName.Length;
			UserTypeInfo typeInfo = ClassMembers.Instance.ResolveUserType(variable.TypeName);
			// The CopyConstructor code is logged only for a resolved type without a copy
			// constructor; an unresolved type logs nothing.
			if (typeInfo != null && !typeInfo.HasCopyConstructor)
				MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.CopyConstructor);
		}
	}


	/// <summary>
	/// Converts the right side of "name = new char[...]" into a string. A brace initializer becomes
	/// a string literal, and a sized array becomes an empty-content string of length size minus
	/// one. Nothing happens unless '=' follows the name and the ConvertCharArraysToStrings option
	/// is on.
	/// </summary>
	public static void ConvertCharArrayToString(ref string line, ref int nameStart, ref int nameEnd)
	{
		if (nameEnd < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, nameEnd) == '=' && Options.CppInputSettings.ConvertCharArraysToStrings)
		{
			// Normalizes "char [" to "char[" outside literals so the test below has one spelling
			// to match.
			line = ConversionHelperMethods.ReplaceOutsideLiterals(line, CPlusCodeAnalysis.CharTypeName + " [", CPlusCodeAnalysis.CharTypeName + "[", true, true);
			int equalsIndex = line.IndexOf('=', nameEnd);
			if (ConversionHelperMethods.StartsWithAtIndex(line, equalsIndex + 1, TargetKeywords.New + " " + CPlusCodeAnalysis.CharTypeName + "[", true, true))
			{
				int openBracketIndex = line.IndexOf('[', equalsIndex);
				int closeBracketIndex = Brackets.FindClosing(line, openBracketIndex);
				if (closeBracketIndex > -1)
				{
					// A '{' after the closing bracket means the array has an initializer list.
					if (closeBracketIndex < line.Length && ConversionHelperMethods.NextNonWhitespaceCharacter(line, closeBracketIndex + 1) == '{')
					{
						int openBraceIndex = line.IndexOf('{', closeBracketIndex + 1);
						int closeBraceIndex = Brackets.FindClosing(line, openBraceIndex);
						if (closeBraceIndex > -1)
						{
							List<string> charsList = ConversionHelperMethods.SplitAtTopLevel(Brackets.RawContents(line, openBraceIndex, closeBraceIndex), ',', false);
							// The literal is built between double quotes; the spliced result
							// replaces everything from '=' through the closing brace.
							string newArrayValue = "\"";
							for (int i = 0; i < charsList.Count; i++)
							{
								// A '\0' or 0 element ends the string; later elements are dropped.
								// A character literal is stripped of its quotes, example {'h','i','\0'}
								// gives "hi"; any other element is a character code, cast and
								// concatenated: {72, 105, 0} gives "" + (char)(72) + "" + (char)(105) + "".
								// The empty element after a trailing comma is skipped.
								if (charsList[i].Trim() == "'\\0'" || charsList[i].Trim() == "0")
									break;
								if (charsList[i].Trim().StartsWith('\''))
									newArrayValue += charsList[i].Trim().Substring(1, charsList[i].Trim().Length - 2);
								else if (charsList[i].Trim().Length > 0)
									newArrayValue += "\" + (char)(" + charsList[i].Trim() + ") + \"";
							}
							newArrayValue += "\"";
							line = StringSplicer.SpliceRange(line, equalsIndex, 1 + closeBraceIndex - equalsIndex, "= " + newArrayValue);
						}
					}
					else
					{
						// The C size counts the terminating '\0', which a string does not hold, so
						// one is taken away. Any other expression n becomes "n - 1".
						string size = Brackets.RawContents(line, openBracketIndex, closeBracketIndex);
						string arraySizeMinus1;
						if (NumericLiteralHelper.IsIntegerLiteral(size)) // [5]
							arraySizeMinus1 = "" + (NumericLiteralHelper.ParseIntegerLiteral(size) - 1);
						else if (StringSplicer.OrdinalEndsWith(size, "+ 1") || StringSplicer.OrdinalEndsWith(size, "+1")) // [x + 1]
						{
							int plusSign = size.LastIndexOf('+');
							arraySizeMinus1 = size.Substring(0, plusSign).TrimEnd(); // x
						}
						else
							arraySizeMinus1 = size + " - 1";

						// Java and Python targets get the same "new String(...)" text, and C# gets
						// "new string(...)".
						if (TargetLanguage.IsCSharp)
							line = StringSplicer.SpliceRange(line, equalsIndex, 1 + closeBracketIndex - equalsIndex, "= new string(new char[" + arraySizeMinus1 + "])");
						else if (TargetLanguage.IsJava)
							line = StringSplicer.SpliceRange(line, equalsIndex, 1 + closeBracketIndex - equalsIndex, "= new String(new char[" + arraySizeMinus1 + "])");
						else if (TargetLanguage.IsPython)
							line = StringSplicer.SpliceRange(line, equalsIndex, 1 + closeBracketIndex - equalsIndex, "= new String(new char[" + arraySizeMinus1 + "])");
					}
				}
			}
		}
	}

	/// <summary>
	/// Treats a pointer used as an array. "*str" becomes "str[0]", and "*(str + 2)" becomes
	/// "str[2]". Increments, decrements, "+=", "-=", and "p = p + ..." or "p = p - ..." at the
	/// start of the line are logged as PointerArithmeticOnArray and left unchanged. A name at the
	/// very start of the line is never touched.
	/// </summary>
	public static void ConvertPointerDereference(ref string line, string variableName, ref int nameStart, ref int nameEnd)
	{
		if (nameStart > 0) // something before variable name.
		{
			char charBeforeName = ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, nameStart - 1);
			char charAfterName = ConversionHelperMethods.NextNonWhitespaceCharacter(line, nameEnd);
			// do not convert the char* to char[0] if it is a "char* Array[] = {"Click", "OK"};
			if (charAfterName != '[')
			{
				if (charBeforeName == '*')
				{
					// In this part of the if, str is str* and we want to convert str* to str[0].
					// But we want to watch for cases like this: ((unsigned int*)thisPtr)[(8 * 3)]( ... ), where str = thisPtr.
					int indexOfAsterisk = line.LastIndexOf('*', nameStart - 1);
					// The pattern "(...*name)" where a '(' comes before the star and ')' follows
					// the name, as in a cast such as "(char*)value".
					if (indexOfAsterisk > 0 && ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, indexOfAsterisk - 1) == '(' && charAfterName == ')')
					{
						int openParenIndex = line.LastIndexOf('(', indexOfAsterisk - 1);
						int closeParenIndex = line.IndexOf(')', nameEnd);
						// When the text before the '(' is a target-language keyword, the star
						// through the name is replaced by "name[0]" and the positions move to the
						// star.
						if (TargetKeywords.IsJavaKeyword(line.Substring(0, openParenIndex).Trim()))
						{
							// (char*)value = 0;   //  (char*)value = "";
							string replacement = CodeParsing.RemoveOuterParentheses(variableName) + "[0]";
							line = StringSplicer.SpliceRange(line, indexOfAsterisk, nameEnd - indexOfAsterisk, replacement);
							nameStart = indexOfAsterisk;
							nameEnd = nameStart + variableName.Length;
						}
						else
						{
							// Otherwise the ')', the '*' and the '(' are deleted, highest index
							// first, so each earlier index is still valid when its removal runs.
							line = line.Remove(closeParenIndex, 1);
							line = line.Remove(indexOfAsterisk, 1);
							line = line.Remove(openParenIndex, 1);
							nameStart = StringSplicer.OrdinalIndexOf(line, variableName, openParenIndex);
							nameEnd = nameStart + variableName.Length;
						}
					}
					else if (ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "++", false, true) || ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "--", false, true))
						MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
					else
					{
						string replacement = CodeParsing.RemoveOuterParentheses(variableName) + "[0]";
						line = StringSplicer.SpliceRange(line, indexOfAsterisk, nameEnd - indexOfAsterisk, replacement); // str* => str[0]
						nameStart = indexOfAsterisk; // adjust because we took away one character
						nameEnd = nameStart + variableName.Length; // adjust because we took away one character
					}
				}
				// do not convert if it is something like str++ or str--
				else if (charBeforeName == '+' && ConversionHelperMethods.EndsWithAtIndex(line, nameStart - 1, "++", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charBeforeName == '-' && ConversionHelperMethods.EndsWithAtIndex(line, nameStart - 1, "--", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charAfterName == '+' && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "++", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charAfterName == '-' && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "--", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charAfterName == '+' && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "+=", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charAfterName == '-' && ConversionHelperMethods.StartsWithAtIndex(line, nameEnd, "-=", true, true))
					MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				else if (charAfterName == '=')
				{
					// Compared without whitespace and only at the start of the line, so "p = p +
					// 1" and "p=p+1" both match.
					string compactLine = StringSplicer.RemoveAllWhitespace(line);
					if (StringSplicer.OrdinalStartsWith(compactLine, variableName + "=" + variableName + "+"))
						MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
					else if (StringSplicer.OrdinalStartsWith(compactLine, variableName + "=" + variableName + "-"))
						MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.PointerArithmeticOnArray); // not supported at runtime since it changes the pointer
				}
				else if (charBeforeName == '(')
				{
					int parenBeforeIndex = line.LastIndexOf('(', nameStart - 1);
					// A star before the '(' marks the "*(name + k)" form.
					if (parenBeforeIndex > 0 && ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, parenBeforeIndex - 1) == '*') // *(variable + 1)
					{
						int asteriskBeforeParenIndex = line.LastIndexOf('*', parenBeforeIndex - 1);
						int parenAfterIndex = Brackets.FindClosing(line, parenBeforeIndex);
						if (parenAfterIndex > -1 && charAfterName == '+') // (*(variable + 1))
						{
							// The offset is the text between the '+' and the closing parenthesis.
							// Only '+' directly after the name is handled, so "*(str - 1)" is left
							// unchanged.
							int plusSign = line.IndexOf('+', nameEnd);
							string increment = line.Substring(plusSign + 1, parenAfterIndex - plusSign - 1).Trim();
							// The splice replaces from the star through the closing parenthesis,
							// e.g. "*(str + 2)" becomes "str[2]".
							line = StringSplicer.SpliceRange(line, asteriskBeforeParenIndex, 1 + parenAfterIndex - asteriskBeforeParenIndex, variableName + "[" + increment + "]"); // str[1]
							nameStart = asteriskBeforeParenIndex; // adjust because we took away characters
							nameEnd = nameStart + variableName.Length; // adjust because we took away characters
						}
					}
				}
			}
		}
	}
}
