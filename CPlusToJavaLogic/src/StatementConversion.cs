using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Converts one statement line of a function body. The variables the body declares (and the
/// function's parameters) are kept with their types, so the expression converters know what
/// each name is; the line then goes through the converters in the order their markers need:
/// allocations and declarations, casts, C library calls, array initializers, the uses of each
/// known variable, overloaded operators and lambdas.
/// </summary>
internal static class StatementConversion
{
	private static readonly Dictionary<string, VariableTypeInfo> variables = new Dictionary<string, VariableTypeInfo>();
	private static List<string> currentLines;
	private static ConversionArguments arguments = new ConversionArguments();
	private static readonly Dictionary<string, List<string>> functionDeclarations = new Dictionary<string, List<string>>();
	private static readonly Dictionary<string, string> stringFunctions = new Dictionary<string, string>
	{
		{ "isxdigit", "isXDigit" }, { "iswxdigit", "isXDigit" }, { "strchr", "strChr" }, { "wcschr", "strChr" }, { "strrchr", "strRChr" },
		{ "wcsrchr", "strRChr" }, { "strstr", "strStr" }, { "wcsstr", "strStr" }, { "strtok", "strTok" }, { "wcstok", "strTok" }
	};

	public static void ConvertLine(ref string line, List<string> lines, int lineIndex)
	{
		string code = line.Trim();
		if (code.Length == 0 || code.StartsWith("//") || code.StartsWith("#"))
		{
			return;
		}
		EnterList(lines);
		// Java refuses a statement after a jump as unreachable: "return 10; break;" in a case loses its break.
		CPlusCodeAnalysis.ClassifyKeywordLine(code, false, out _, out _, out _, out _, out bool isBreak, out _, out _, out _);
		if (isBreak && lineIndex > 1 && CPlusCodeAnalysis.IsJumpStatement(lines[lineIndex - 1].Trim()) && !CPlusCodeAnalysis.IsControlStatement(lines[lineIndex - 2]))
		{
			line = "";
			return;
		}
		// A catch's exception is a variable of its block, declared without its '&'.
		if (Identifiers.GetIdentifierAtStart(code, 0) == Keywords.Catch)
		{
			string parameter = Brackets.GetContents(line, line.IndexOf('('));
			CodeParsing.Parse(parameter + ";", true, true, out string name, out string type, out _, out _, out _);
			if (name.Length > 0)
			{
				AddVariable(name, type, lineIndex);
				line = line.Replace(parameter, type.TrimEnd('&', ' ') + " " + name);
			}
		}

		// Java names an enum constant in a case label without its enum ("case Red:").
		string label = code.StartsWith(Keywords.Case + " ") ? code.Substring(Keywords.Case.Length).Trim().TrimEnd(':', ' ') : "";
		if (label.Contains("::") && ConversionContext.Instance.IsEnumConstant(label))
		{
			line = line.Replace(label, label.Substring(label.LastIndexOf(':') + 1));
		}
		if (StatementInsertion.GetContext(code) == BlockType.ForBlock)
		{
			ConvertForHeader(ref line, lines, lineIndex);
		}
		string declaredName = ConvertDeclaration(ref line, lines, lineIndex);
		// A lock guard (its type is converted by now: "std.lock_guard<Object>") holds its mutex to the end of
		// its block: the rest of the block becomes a synchronized block.
		if (CPlusCodeAnalysis.IsLockGuard(line.Trim().Replace(".", "::")))
		{
			string indent = ConversionHelperMethods.LeadingWhitespaceOf(line);
			lines.Insert(lineIndex + 1, indent + "{");
			int close = StatementSearch.FindClosingBrace(lines, lineIndex + 1);
			lines.Insert(close > -1 ? close : lines.Count, indent + "}");
			line = indent + "synchronized (" + Brackets.GetContents(line, line.LastIndexOf('(')) + ")";
			return;
		}

		CPlusCodeAnalysis.WarnAboutUnsupportedCasts(line);
		CastConversion.ConvertDynamicCasts(ref line);
		CastConversion.ConvertCasts(ref line);
		CastConversion.ConvertFunctionStyleCasts(ref line);
		CastConversion.RemoveRedundantEnumCasts(ref line);

		ConvertRealloc(ref line);
		CPlusHelperMethods.ProcessMemoryFunctions(ref line);
		CPlusHelperMethods.ProcessStringCopyFunctions(ref line);
		CPlusHelperMethods.ProcessStdFormat(ref line);
		ConvertStringFunctions(ref line);
		ConvertConsoleInput(ref line);
		string callee = Identifiers.GetIdentifierAtStart(line.TrimStart(), 0);
		int index = lineIndex;
		if ((callee == "scanf" || callee == "sscanf") && CPlusHelperMethods.ProcessScanfOrSscanf(ref line, callee, lines, ref index))
		{
			line = "";
			HelperClasses.Require(HelperClass.ConsoleInput);
			return;
		}
		else if (!CPlusHelperMethods.ProcessGetsOrFgets(ref line, "gets"))
		{
			CPlusHelperMethods.ProcessGetline(ref line, "getline");
		}
		CPlusHelperMethods.ProcessMangleCandidateInvocations(ref line);
		// A new expression's type arguments are Java types ("new java.util.ArrayList<Integer>()").
		for (int at = StringHelper.IndexOfWholeWord(line, Keywords.New, 0, true); at > -1; at = StringHelper.IndexOfWholeWord(line, Keywords.New, at + 1, true))
		{
			int angle = line.IndexOf('<', at), close = angle > -1 ? Brackets.FindClosingAngleBracket(line, angle) : -1;
			if (close > -1 && line.IndexOfAny(new[] { '(', '[', ';' }, at) > close)
			{
				string typeArguments = line.Substring(angle, close + 1 - angle);
				TypeConversion.ConvertType(ref typeArguments);
				line = line.Remove(angle, close + 1 - angle).Insert(angle, typeArguments);
			}
		}
		CPlusHelperMethods.ProcessUndefinedEnumeratedReplacementFunctionNames(ref line, false);
		SizedArrays.ConvertInitializationListIfNeeded(ref line);

		ConvertVariableUses(ref line, declaredName);
		ConvertLambdas(ref line, lines, lineIndex);
		line = RefSubstitution.ConvertSubstitutableRefs(line, false, arguments);
		ConvertReferenceArguments(ref line, lines);
	}

	/// <summary>
	/// "p = (T*)realloc(p, n * sizeof(T));" (its cast already converted) grows the array through
	/// the Arrays helper class: the new elements of a class or string type get default instances,
	/// the others Java's default.
	/// </summary>
	private static void ConvertRealloc(ref string line)
	{
		Match match = Regex.Match(line, @"(?:\(\s*[\w:<>.]+\s*\**\s*\)\s*)?(?:std::)?realloc\s*\(\s*([\w.]+)\s*,\s*(?:sizeof\s*\(\s*([\w:<> ]+?)\s*\)\s*\*\s*([^;]+?)|([^;]+?)\s*\*\s*sizeof\s*\(\s*([\w:<> ]+?)\s*\))\s*\)");
		if (!match.Success)
		{
			return;
		}
		string type = match.Groups[2].Value + match.Groups[5].Value;
		bool instances = !TypeNames.IsSpecialType(type);
		TypeConversion.ConvertType(ref type);
		if (instances)
		{
			ArrayHelper.AddPadWithDefaultArrayType(type);
		}
		else
		{
			ArrayHelper.AddPadArrayType(type);
		}
		HelperClasses.Require(HelperClass.ArrayHelper);
		string method = instances ? ArrayHelper.BuildPadWithDefaultMethodName(type) : ArrayHelper.BuildArrayPadWithNullMethodName(type);
		line = line.Remove(match.Index, match.Length).Insert(match.Index, ArrayHelper.ClassName + "." + method + "(" + match.Groups[3].Value + match.Groups[4].Value + ", " + match.Groups[1].Value + ")");
	}

	/// <summary>
	/// "cin &gt;&gt; a &gt;&gt; b;" reads each target through the ConsoleInput helper class, parsed
	/// by its type as scanf's reads are; the stream's checks "cin.good()" and "cin.fail()" ask
	/// whether that read was good.
	/// </summary>
	private static void ConvertConsoleInput(ref string line)
	{
		string indent = ConversionHelperMethods.LeadingWhitespaceOf(line);
		string read = HelperClasses.ConsoleInputClassName + ".readToWhiteSpace(true)";
		string converted = Regex.Replace(line, @"(?<![\w.])(?:std::)?cin\s*\.\s*(good|fail)\s*\(\s*\)", match => (match.Groups[1].Value == "fail" ? "!" : "") + HelperClasses.ConsoleInputClassName + ".lastReadWasGood()");
		if (Regex.IsMatch(line.Trim(), @"^(?:std::)?cin\s*>>.*;$"))
		{
			List<string> reads = new List<string>();
			foreach (string target in line.Trim().TrimEnd(';').Split(">>")[1..])
			{
				BasicType type = TypeHelper.ExpressionType(target);
				string parse = type == BasicType.None || type == BasicType.String || type == BasicType.Char ? "" : TypeConversion.ParseMethodName(type);
				reads.Add(target.Trim() + " = " + (type == BasicType.Char ? read + ".charAt(0)" : parse.Length > 0 ? parse + "(" + read + ")" : read) + ";");
			}
			converted = indent + string.Join("\r\n" + indent, reads);
		}
		if (converted != line)
		{
			line = converted;
			HelperClasses.Require(HelperClass.ConsoleInput);
		}
	}

	/// <summary>
	/// A C string function that Java lacks ("strtok(s, \" \")", "isxdigit(c)") becomes a call of
	/// its replica in the StringFunctions helper class.
	/// </summary>
	private static void ConvertStringFunctions(ref string line)
	{
		string converted = Regex.Replace(line, @"(?<![\w.>:])(?:std::)?(isw?xdigit|strr?chr|wcsr?chr|strstr|wcsstr|strtok|wcstok)\s*\(", match => HelperClasses.StringFunctionsClassNamePackageQualified + "." + stringFunctions[match.Groups[1].Value] + "(");
		if (converted != line)
		{
			line = converted;
			HelperClasses.Require(HelperClass.StringFunctionsHelper);
		}
	}

	/// <summary>
	/// A non-const reference to a built-in type can't be passed by reference in Java: the
	/// parameter is a RefObject holder, whose value its uses read and write ("x.argValue").
	/// </summary>
	internal static bool IsHeldByReference(TemplateParameter parameter) => parameter.IsReference && !parameter.IsConst && parameter.IsBuiltIn;

	/// <summary>
	/// A call of a function declared in the file's lines that takes such references gets its
	/// arguments through RefObject temporaries, declared before the call and written back after
	/// it. The declarations are read once per line list.
	/// </summary>
	private static void ConvertReferenceArguments(ref string line, List<string> lines)
	{
		for (int open = line.IndexOf('('); open > 0; open = line.IndexOf('(', open + 1))
		{
			// Java infers the type arguments of a call of a function the file declares ("maxOf<int>(1, 2)").
			string typeArguments = TemplateArgs.GetLastTemplateArgSection(line.Substring(0, Brackets.FindClosing(line, open) + 1));
			string head = line.Substring(0, open - typeArguments.Length);
			string functionName = Identifiers.GetIdentifierAtEnd(head, -1);
			if (typeArguments.Length > 0 && head.EndsWith(functionName) && functionDeclarations.ContainsKey(functionName))
			{
				string call = functionName + typeArguments;
				TemplateArgs.RemoveMethodTemplateArgs(ref call);
				line = head.Substring(0, head.Length - functionName.Length) + call + line.Substring(open);
				open = head.Length - functionName.Length + call.Length;
			}
			string callee = Identifiers.GetIdentifierAtEnd(line.Substring(0, open).TrimEnd(), -1);
			if (!functionDeclarations.TryGetValue(callee, out List<string> declarations))
			{
				continue;
			}
			string callArguments = Brackets.GetContents(line, open);
			int count = callArguments.Trim().Length == 0 ? 0 : StringSearch.SplitOutsideBrackets(callArguments, ',', false).Count;
			string declaration = declarations.Find(candidate => { CPlusCodeAnalysis.GetParameterCounts(candidate, out int total, out int required); return required <= count && count <= total; });
			if (declaration == null)
			{
				continue;
			}
			List<string> declared = StringSearch.SplitOutsideBrackets(Brackets.GetContents(declaration, CPlusCodeAnalysis.IndexOfParameterList(declaration)), ',', false);
			// Without overloads for default values (Miscellaneous Options), the call gives the values it leaves out.
			if (!Options.JavaOutput.Use_Method_Overloads_For_Optional_Parameters && count < declared.Count)
			{
				line = line.Insert(Brackets.FindClosing(line, open), (count > 0 ? ", " : "") + string.Join(", ", declared.Skip(count).Select(parameter => MethodParameter.Parse(parameter).DefaultValue)));
				callArguments = Brackets.GetContents(line, open);
			}
			List<TemplateParameter> parameters = new List<TemplateParameter>();
			foreach (string parameter in declared)
			{
				parameters.Add(TemplateParameter.FromDeclaration(parameter, null));
			}
			if (parameters.Exists(IsHeldByReference))
			{
				int conversionNumber = 0;
				string call = line.Substring(0, Brackets.FindClosing(line, open) + 1);
				string converted = ContainerConversion.ConvertTemplateArguments(ref line, callArguments, parameters, ConversionContext.Instance.QualifiedClassName, "", arguments, null, ref conversionNumber, new StringBuilder(), out _);
				line = line.Replace(call, call.Substring(0, open + 1) + converted + ")");
				HelperClasses.Require(HelperClass.RefObject);
				return;
			}
		}
	}

	/// <summary>
	/// When the lines are another file's (line list) than the last ones, forgets the old variables
	/// and reads the functions the file declares, for ConvertReferenceArguments.
	/// </summary>
	private static void EnterList(List<string> lines)
	{
		if (lines != currentLines)
		{
			currentLines = lines;
			variables.Clear();
			arguments = new ConversionArguments();
			functionDeclarations.Clear();
			foreach (string candidate in lines)
			{
				if (candidate.IndexOf('(') > 0 && CPlusCodeAnalysis.IsMethodHeader(candidate, "", false, out _))
				{
					string name = CPlusCodeAnalysis.GetMethodName(candidate);
					if (!functionDeclarations.TryGetValue(name, out List<string> overloads))
					{
						functionDeclarations[name] = overloads = new List<string>();
					}
					overloads.Add(candidate);
				}
			}
		}
	}

	/// <summary>
	/// The method body opening on line i (CodeConverter calls it at the body's '{', its header on
	/// that line or the one before): its variables are the class's fields and its parameters.
	/// </summary>
	internal static void EnterFunction(List<string> lines, int i)
	{
		EnterList(lines);
		string header = lines[i].Trim() == "{" ? lines[i - 1] : lines[i];
		variables.Clear();
		arguments = new ConversionArguments();
		foreach (CPlusToJavaLogic.FieldDeclaration field in CPlusToJavaLogic.ClassMembers.Instance.GetFields(ConversionContext.Instance.QualifiedClassName))
		{
			AddVariable(field._qualifiersAndSpecifiers._name, field._typeName, field._declarationStart);
		}
		string parameters = Brackets.GetContents(header, CPlusCodeAnalysis.IndexOfParameterList(header));
		foreach (string parameter in StringSearch.SplitOutsideBrackets(parameters, ',', false))
		{
			CodeParsing.Parse(parameter + ";", true, true, out string name, out string type, out _, out _, out _);
			if (name.Length > 0)
			{
				AddVariable(name, type, i);
			}
			if (IsHeldByReference(TemplateParameter.FromDeclaration(parameter, null)))
			{
				arguments.SubstitutedRefNames.Add(name);
			}
		}
	}

	/// <summary>
	/// Registers a variable with its type, here and in the symbol table (where TypeHelper reads
	/// the types of names).
	/// </summary>
	private static VariableTypeInfo AddVariable(string name, string type, int lineIndex)
	{
		string core = type.Replace("const ", "").Replace("static ", "").Replace("struct ", "").Trim();
		bool isReference = core.EndsWith('&');
		core = core.TrimEnd('&', ' ');
		bool isPointer = core.EndsWith('*');
		core = core.TrimEnd('*', ' ');
		CodeParsing.SplitType(core, out string typeName, out string typeArguments, out string arraySuffix);
		ClassType kind = ConversionContext.Current.GetClassType(typeName);
		if (type.TrimStart().StartsWith("const ") && CollectionTypes.IsCollection(typeName))
		{
			string readOnlyName = CollectionTypes.GetFullTypeName(CollectionTypes.GetStlKind(typeName));
			ContainerConversion.ConvertToReadOnlyContainer(ref readOnlyName, out string converted);
			typeName = converted.Length > 0 ? converted : typeName;
		}
		SymbolTable.Instance.AddVariable(name, typeName, lineIndex, type.Contains("const "), false, kind, arraySuffix.Length > 0, typeArguments, arraySuffix, false);
		string javaName = typeName;
		CppToJavaConverter.ConvertTypeName(ref javaName);
		// The preprocessing wrote a standard container's type in Java: its uses are converted as the container's.
		string container = typeName.StartsWith("java.util.") ? CollectionTypes.ToCPlusName(typeName) : "";
		VariableTypeInfo info = new VariableTypeInfo(container.Length > 0 ? container : typeName, isPointer, isReference, kind, isPointer && CPlusCodeAnalysis.IsCharPointerString(javaName), typeArguments, arraySuffix);
		variables[name] = info;
		return info;
	}

	/// <summary>
	/// A local declaration gets its Java type: sized arrays and pointers used as arrays become
	/// array types with their allocation, malloc of built-in types becomes an array allocation
	/// (malloc of a class is left to ProcessMemoryFunctions: "new T()"), char arrays become
	/// strings, and a constructor argument list becomes a new expression; a container or class
	/// object declared without one is default-constructed.
	/// </summary>
	private static string ConvertDeclaration(ref string line, List<string> lines, int lineIndex)
	{
		CodeParsing.Parse(line, true, true, out string name, out string type, out string value, out _, out _);
		if (name.Length == 0)
		{
			return name;
		}
		string inferred = value.Length > 0 && ConversionHelperMethods.IndexOfWordOutsideLiterals(type, Keywords.Auto, 0, true) > -1 ? InferType(value) : "";
		if (inferred.Length > 0)
		{
			type = ConversionHelperMethods.ReplaceInCode(type, Keywords.Auto, inferred, true, true);
		}
		// An iterator type, its container written in Java by the preprocessing ("java.util.ArrayList<Point>::const_iterator"),
		// is the container's iterator as an auto iterator's is ("ArrayListIterator<Point>", GetTargetTypeName).
		int containerEnd = type.IndexOf('<');
		if (type.StartsWith("java.util.") && containerEnd > -1 && (type.EndsWith("::iterator") || type.EndsWith("::const_iterator")))
		{
			type = CPlusCodeAnalysis.GetTargetTypeName(CollectionTypes.ToCPlusName(type.Substring(0, containerEnd)) + type.Substring(containerEnd));
		}
		string indent = ConversionHelperMethods.LeadingWhitespaceOf(line);
		bool constructed = ConversionHelperMethods.NextNonWhitespaceCharacter(line, StringHelper.IndexOfWholeWord(line, name, 0, true) + name.Length) == '(';
		string statement = type.Replace("const ", "").TrimEnd('&', ' ') + " " + name + (value.Length > 0 && !constructed ? " = " + value : "") + ";";
		SizedArrays.MoveAllocationFromSizeInit(ref statement, out string allocation, out string emptyAllocation);
		VariableTypeInfo info = AddVariable(name, allocation.Length > 0 ? type.Replace(allocation, emptyAllocation) : type, lineIndex);
		CodeParsing.SplitType(type.Replace("const ", "").TrimEnd('&', '*', ' '), out string cppType, out _, out _);
		string javaType = info.TypeName + info.TypeArguments;
		TypeConversion.ConvertType(ref javaType);
		int nameStart = StringHelper.IndexOfWholeWord(statement, name, 0, true);
		string arraySuffix = info.ArraySuffix;
		if (info.IsPointer && SizedArrays.IsUsedAsArray(name, lines, lineIndex, cppType, line, false, out int rank))
		{
			arraySuffix = SizedArrays.BuildAllocation(System.Math.Max(rank, 1)) + "[]";
		}
		if ((arraySuffix.Length > 0 || info.Kind == ClassType.FundamentalType) && VariableConversionHelper.ConvertAllocationToArray(ref statement, name, cppType, nameStart) && arraySuffix.Length == 0)
		{
			arraySuffix = "[]";
		}
		if (arraySuffix != info.ArraySuffix)
		{
			info = new VariableTypeInfo(info.TypeName, false, false, info.Kind, false, info.TypeArguments, arraySuffix);
			variables[name] = info;
		}
		statement = statement.Substring(nameStart);
		if (allocation.Length > 0 && value.Length == 0)
		{
			statement = statement.TrimEnd(';') + " = " + Keywords.New + " " + javaType + allocation + ";";
			if (CPlusCodeAnalysis.IsCharArrayString(cppType))
			{
				int nameEnd = name.Length;
				VariableConversionHelper.ConvertCharArrayToString(ref statement, ref nameStart, ref nameEnd);
				AddVariable(name, "std::string", lineIndex);
			}
		}
		else if (constructed && !info.IsPointer)
		{
			statement = statement.TrimEnd(';') + " = " + Keywords.New + " " + (CollectionTypes.IsCollection(cppType) ? type.Replace("const ", "").Trim() : javaType) + value + ";";
		}
		else if (value.Length == 0 && !info.IsPointer && arraySuffix.Length == 0 && CollectionTypes.GetJavaKind(javaType) != CollectionKind.None)
		{
			statement = statement.TrimEnd(';') + " = " + Keywords.New + " " + javaType + "();";
		}
		else if (CPlusCodeAnalysis.TryGetDefaultInitializer(javaType, "", info.IsPointer, arraySuffix.Length > 0, info.IsReference, value.Length > 0 || constructed, out string initializer) && initializer.Length > 0)
		{
			statement = statement.TrimEnd(';') + " = " + initializer + ";";
		}
		// Diamond syntax (Miscellaneous Options): the constructed generic type leaves its type arguments to the declaration.
		int angle = statement.IndexOf('<');
		if (Options.JavaOutput.Use_Diamond_Syntax && statement.StartsWith(name + " = " + Keywords.New + " ") && angle > -1 && angle < statement.IndexOf('('))
		{
			statement = statement.Remove(angle + 1, MethodHeaderReader.MatchingClose(statement, angle, '<', '>') - angle - 1);
		}
		line = indent + (info.IsCharPointer || CPlusCodeAnalysis.IsCharArrayString(cppType) && arraySuffix.Length > 0 ? "String" : javaType + info.ArraySuffix) + " " + statement;
		return name;
	}

	/// <summary>
	/// A for header over a container's iterators becomes a for-each loop (TryConvertIteratorLoop);
	/// otherwise the variable its first clause (or a range-based for's variable) declares gets its Java type as a local does.
	/// </summary>
	private static void ConvertForHeader(ref string line, List<string> lines, int lineIndex)
	{
		int open = line.IndexOf('(');
		List<string> parts = StringSearch.SplitOutsideBrackets(Brackets.RawContents(line, open), ';', false);
		if (CPlusCodeAnalysis.TryConvertIteratorLoop(line, parts, lineIndex, lines, lineIndex, out bool converted, out string newLine, out _) && converted)
		{
			line = newLine + line.Substring(Brackets.FindClosing(line, open) + 1);
		}
		else if (parts.Count == 3)
		{
			string declaration = parts[0] + ";";
			ConvertDeclaration(ref declaration, lines, lineIndex);
			line = line.Remove(open + 1, parts[0].Length).Insert(open + 1, declaration.Trim().TrimEnd(';'));
		}
		else if (parts.Count == 1 && Regex.Match(parts[0], "(?<!:):(?!:)") is Match colon && colon.Success)
		{
			// A range-based for's variable is declared as a local taking an element of its range ("names[0]",
			// which types an auto); its const stays to become final.
			string declaration = parts[0].Substring(0, colon.Index).TrimEnd() + " = " + parts[0].Substring(colon.Index + 1).Trim() + "[0];";
			if (ConvertDeclaration(ref declaration, lines, lineIndex).Length > 0)
			{
				line = line.Remove(open + 1, colon.Index).Insert(open + 1, (parts[0].TrimStart().StartsWith("const ") ? "const " : "") + declaration.Substring(0, declaration.IndexOf(" = ")).Trim() + " ");
			}
		}
	}

	/// <summary>
	/// The type of an auto variable's initializer: an iterator of a
	/// known container or a map pair's element (TryGetIteratorType), else the type of a new
	/// expression, a variable or a char-returning call (GetNewExpressionType) in its C++ spelling
	/// (GetCPlusTypeName), else the basic type of an arithmetic expression ("v[0] + 1");
	/// "" when none is found.
	/// </summary>
	private static string InferType(string value)
	{
		if (CPlusCodeAnalysis.TryGetIteratorType(value, out string typeName, out string typeArguments, out string arrayPart))
		{
			return typeName.EndsWith("Iterator") ? typeName + typeArguments : typeArguments.Substring(1, typeArguments.Length - 2);
		}
		CPlusCodeAnalysis.GetNewExpressionType(value, out typeName, out typeArguments, out arrayPart);
		BasicType basicType = typeName.Length == 0 ? TypeHelper.GetExpressionType(value, true) : BasicType.None;
		return basicType != BasicType.None ? TypeHelper.TypeName(basicType) : CPlusCodeAnalysis.GetCPlusTypeName(typeName, "", out _) + typeArguments + arrayPart;
	}

	/// <summary>
	/// Converts each use of a known variable, from the first to the last. The search goes on after
	/// the text a conversion rewrote, so an operand it took in ("t" in "s &lt; t") is not
	/// converted again. The value of an assignment is converted first, since its target's
	/// conversion may take it in whole ("v[i] = w[i]" gives "v.set(i, w.get(i))"); the search
	/// then stops before it.
	/// </summary>
	private static void ConvertVariableUses(ref string line, string declaredName, int from = 0)
	{
		int assignment = RefSubstitution.FindAssignment(line.Substring(from));
		int valueLength = 0;
		if (assignment > -1)
		{
			ConvertVariableUses(ref line, declaredName, from + assignment + 1);
			valueLength = line.Length - (from + assignment + 1);
		}
		List<string> names = new List<string>(variables.Keys);
		while (true)
		{
			string name = null;
			int start = line.Length - valueLength;
			foreach (string candidate in names)
			{
				for (int found = StringHelper.IndexOfWholeWord(line, candidate, from, true); found > -1 && found < start; found = StringHelper.IndexOfWholeWord(line, candidate, found + 1, true))
				{
					string head = line.Substring(0, found).TrimEnd();
					if (!head.EndsWith('.') && !head.EndsWith("->") && !head.EndsWith("::"))
					{
						start = found;
						name = candidate;
					}
				}
			}
			if (name == null)
			{
				return;
			}
			string original = line;
			int first = start;
			int end = start + name.Length;
			int position = start;
			VariableTypeInfo info = variables[name];
			// A static member reached through an object is reached through its class.
			if (VariableConversionHelper.QualifyStaticMemberAccess(info, ref line, name, start, end))
			{
				from = start + info.TypeName.Length;
				continue;
			}
			CPlusHelperMethods.ProcessBeginEndFunctions(ref line, name, ref start, ref end);
			CPlusHelperMethods.ProcessReverseSort(ref line, name, start, end);
			info.ConvertMethodReferenceAssignment(ref line, name, start, end);
			info.ConvertFunctionPointerCall(ref line, new VariableEntry(name, ConversionContext.Instance.CurrentTypeName, ConversionContext.Instance.CurrentNamespace, false), StaticSupport.Instance, false, ConversionContext.Instance.CurrentTypeName);
			VariableTypeInfo.ConvertVariable(info, ref line, name == declaredName, names, ref position, ref start, ref end, false);
			if (start > -1 && end <= line.Length && ConversionContext.Current.TryGetType(info.TypeName, 0, out DeclaredType type))
			{
				ConvertOperator(ref line, name, type, start, end);
			}
			int unchanged = 0;
			while (unchanged < line.Length && unchanged < original.Length && line[line.Length - 1 - unchanged] == original[original.Length - 1 - unchanged])
			{
				unchanged++;
			}
			from = System.Math.Max(first + 1, line.Length - unchanged);
		}
	}

	/// <summary>
	/// A binary operator after a variable whose class overloads it becomes a call of the
	/// operator's method on the variable ("a + b" gives "a.add(b)"), and so does a unary '*'
	/// before it ("*it" gives "it.dereference()").
	/// </summary>
	private static void ConvertOperator(ref string line, string name, DeclaredType type, int start, int end)
	{
		string after = line.Substring(end).TrimStart();
		int before = StatementScan.PreviousNonSpace(line, start - 1);
		foreach (OperatorOverload overload in type.OperatorOverloads)
		{
			if (overload.Kind == OperatorKind.OpDereference && before > -1 && line[before] == '*' && CPlusCodeAnalysis.IsUnaryContext(line, before))
			{
				int statementIndex = -1;
				overload.ConvertUnaryUsage(ref line, "*", true, overload.MethodName, name, null, ref statementIndex, start, end);
				return;
			}
			if (overload.Kind == OperatorKind.OpAddition || overload.Kind == OperatorKind.OpEquality || overload.Kind == OperatorKind.OpInequality)
			{
				string symbol = System.Array.Find(OperatorMethods.Symbols, entry => entry.Kind == overload.Kind).Symbol;
				if (after.StartsWith(symbol) && !after.StartsWith(symbol + "=") && !after.StartsWith("++") && overload.ConvertBinaryOperator(ref line, symbol, overload.MethodName, name, start, end))
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// "[captures](params) {" becomes "(params) =>" (the formatting pass writes Java's "->"),
	/// after the lambda's captures are checked and its template, constexpr, noexcept and trailing
	/// return type are removed.
	/// </summary>
	private static void ConvertLambdas(ref string line, List<string> lines, int lineIndex)
	{
		line = Regex.Replace(line, @"([=(,])\s*(\[[^\[\]]*\])\s*", "$1$2");
		int position;
		while ((position = CPlusToJavaLogic.LambdaUtilities.IndexOfLambda(line, 0, lines, lineIndex, out bool noParameters)) > -1)
		{
			CPlusToJavaLogic.LambdaUtilities.getCaptures(line, position);
			CPlusToJavaLogic.LambdaUtilities.removeLambdaTemplate(ref line, position);
			int close = MiscUtilities.FindClosing(line, position);
			noParameters |= CPlusToJavaLogic.LambdaUtilities.fixAddrOfOperatorForOutlinePolymorphicVirtualMethods(ref line, close);
			line = line.Remove(position, close + 1 - position).Insert(position, (line[position - 1] == '=' ? " " : "") + (noParameters ? "()" : ""));
			position += line[position] == ' ' ? 1 : 0;
			int parametersEnd = MiscUtilities.FindClosing(line, position);
			string rest = line.Substring(parametersEnd + 1);
			int brace = rest.IndexOf('{');
			string specifiers = brace > -1 ? rest.Substring(0, brace) : rest;
			int noexcept = specifiers.IndexOf("noexcept");
			if (noexcept > -1 && specifiers.IndexOf('(', noexcept) > -1)
			{
				CPlusToJavaLogic.LambdaUtilities.removeNoexcept(ref specifiers, specifiers.IndexOf('(', noexcept));
			}
			specifiers = specifiers.Replace("noexcept", "").Replace("mutable", "").Trim();
			int unused = 0;
			CPlusToJavaLogic.LambdaUtilities.fixConstexpr(ref specifiers, ref unused);
			CPlusToJavaLogic.LambdaUtilities.removeTrailingReturnStatement(ref specifiers, 0);
			line = line.Substring(0, parametersEnd + 1) + " =>" + (specifiers.Trim().Length > 0 ? " " + specifiers.Trim() : "") + (brace > -1 ? " " + rest.Substring(brace) : "");
		}
	}
}
