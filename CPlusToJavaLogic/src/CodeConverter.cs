using System.Collections.Generic;
using System.Linq;
using System.Text;
using CPlusToJavaLogic;

/// <summary>
/// The conversion pass between analysis and formatting: walks the analysed lines, keeps the scope
/// (namespace as package, type, method body) and hands each declaration line to its converter.
/// </summary>
internal static partial class CodeConverter
{
	/// <summary>
	/// The program passes false for both unnamed switches (second and third parameters); they are
	/// not read.
	/// </summary>
	public static string Convert(string code, bool switch1, bool switch2, bool declarationOnly, bool hasDirectives, string fileName, SymbolTable symbols, MacroTable macros)
	{
		List<string> lines = ConversionHelperMethods.BreakIntoLines(code);
		// The process-only code was there for the analysis; none of it is converted.
		CppToJavaConverter.RemoveProcessOnlyCode(lines);
		CppToJavaConverter.PreprocessLines(lines);
		CppToJavaConverter.ConvertMultilineComments(lines);
		ConversionContext context = ConversionContext.Instance;
		ScopeTracker.Instance.BeginPass(true);
		StringBuilder output = new StringBuilder();
		StringBuilder target = output;
		// One entry per open brace: 'n' namespace, 't' type, 'e' enum, 'm' method body, 'b' block.
		Stack<char> braces = new Stack<char>();
		char pendingBrace = declarationOnly ? 'm' : 'b';
		if (declarationOnly)
			braces.Push('m');
		Stack<string> access = new Stack<string>();
		// The files the lines come from, by the first pass's markers (Show the original file name).
		Stack<string> origins = new Stack<string>();
		var enumVisitor = new BaseStructUnionClassToJavaInterfaceVisitor();
		var helpers = new ConversionHelpersClasses();
		string enumBody = null;
		string templateText = "", package = "";
		List<string> templateParameters = null;

		for (int i = 0; i < lines.Count; i++)
		{
			if (AppCore.IsCancelled)
				return "";
			string line = lines[i];
			if (line == "ignore")
				continue;
			string comment;
			CommentWriter.StripComment(ref line, out comment);
			if (comment.StartsWith("Dorbevo Original File Option Start:"))
				origins.Push(comment.Substring("Dorbevo Original File Option Start:".Length));
			else if (comment.StartsWith("Dorbevo Original File Option End:"))
				origins.Pop();
			string trimmed = line.Trim();
			bool inMethod = braces.Contains('m');
			bool keep = true;

			if (trimmed.Length == 0 || trimmed.StartsWith('#'))
			{
				if (trimmed.Length > 0)
					line = CommentWriter.OutputLineComment + line;
				// The commented original #define is written only with its option.
				keep = Options.CppInputSettings.KeepDefinesAsComments || !ConversionHelperMethods.StartsWithAtIndex(trimmed, 0, "#define", true, true);
			}
			else if (trimmed.StartsWith('{'))
			{
				if (pendingBrace == 'm')
					StatementConversion.EnterFunction(lines, i);
				braces.Push(pendingBrace);
				keep = pendingBrace != 'n';
				pendingBrace = 'b';
			}
			else if (trimmed.StartsWith('}'))
			{
				char closed = braces.Count > 0 ? braces.Pop() : 'b';
				keep = closed != 'n';
				if (closed == 'n')
					ScopeTracker.Instance.LeaveNamespace();
				else if (closed == 't')
				{
					ScopeTracker.Instance.LeaveType();
					access.Pop();
					line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "}";
				}
				else if (closed == 'e')
				{
					enumVisitor.FinishEnum(enumBody, target);
					enumBody = null;
					line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "}";
				}
				else if (closed == 'm' && target != output)
				{
					target.Append("\r\n" + line);
					target = output;
					keep = false;
				}
			}
			else if (enumBody != null)
			{
				enumVisitor.ProcessEnumBodyLine(line, helpers, lines, i, target, "", ref comment, out bool handled);
				enumBody = enumBody.Length == 0 && handled ? line : enumBody;
				keep = !handled;
			}
			else if (inMethod)
			{
				// An if or switch with an init statement ("if (init; cond)") or a declaration as its
				// condition gets it as a line of its own before it.
				BlockType block = StatementInsertion.GetContext(line);
				bool moved = false;
				if (block == BlockType.IfBlock || block == BlockType.ElseIfBlock || block == BlockType.SwitchBlock)
					CPlusCodeAnalysis.MoveInitStatement(line, lines, i, block, out moved);
				if (moved)
				{
					i--;
					continue;
				}
				CppToJavaConverter.AssertConversions(ref line);
				StatementConversion.ConvertLine(ref line, lines, i);
				ConvertReferences(ref line, "");
				keep = line.Length > 0;
			}
			else if (CPlusCodeAnalysis.IsTemplateHeader(line))
			{
				CPlusCodeAnalysis.ConvertTemplateSpecifier(line, out templateText, out templateParameters, out _);
				keep = false;
			}
			else if (CPlusCodeAnalysis.IsFriendDeclaration(line))
				keep = false;
			else if (CPlusCodeAnalysis.IsForwardDeclaration(line))
			{
				ClassDeclarationConverter.ConvertForwardDeclaration(ref line, lines, i, "", out bool moved);
				keep = !moved;
			}
			else if (CPlusCodeAnalysis.IsUsingStatement(trimmed) && !trimmed.Contains('='))
			{
				// The analysis read the directive or declaration (NamespaceUsings): a namespace of the
				// converted code is imported as its package, any other (std, a library's, a base class) is dropped.
				string used = trimmed.Substring("using ".Length).TrimEnd(';', ' ').Replace("::", ".");
				bool directive = ConversionHelperMethods.StartsWithAtIndex(used, 0, "namespace ", true, true);
				string imported = directive ? used.Substring(used.IndexOf("namespace ") + "namespace ".Length).Trim() : TypeArgumentUtilities.GetClassPart(used);
				keep = NamespaceUsings.IsKnownNamespace(imported);
				line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "import " + (Options.JavaOutputSettings.LowerCasePackages ? imported.ToLowerInvariant() : imported) + (directive ? ".*" : used.Substring(imported.Length)) + ";";
			}
			else if (CPlusCodeAnalysis.IsAccessLabel(line, out string accessLabel))
			{
				access.Pop();
				access.Push(accessLabel);
				keep = false;
			}
			else
			{
				bool isBlockHeader = BlockOperations.OpensBlock(line, lines, i);
				bool isTypedef = ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef ", true, true);
				// A typedef other than of a block or a function type, and an alias the preprocessing
				// read as a typedef ("using X = Y;"), was applied by it (SymbolTable), so its line is dropped.
				if (isTypedef && !isBlockHeader && !TypedefConverter.IsFunctionTypedef(line) || CPlusCodeAnalysis.IsUsingStatement(line) && line.Contains('=') && !line.Contains('(') && templateText.Length == 0)
					continue;
				if (isTypedef)
					ConvertTypedef(ref line, lines, i);
				bool isFunctionPointer = !isBlockHeader && (isTypedef || CPlusCodeAnalysis.IsFunctionPointerDeclaration(line));
				// GetLineType's isClassLevel marks a declarator after a type's closing brace, which this pass does not track.
				LineType lineType = isFunctionPointer ? LineType.FunctionPointer : CPlusCodeAnalysis.GetLineType(line, isBlockHeader, ScopeTracker.Instance.GetInnermostTypeName(), lines, i, false, "");
				string originComment = "";
				switch (lineType)
				{
				case LineType.NamespaceStatement:
					ScopeTracker.Instance.EnterNamespace(CPlusCodeAnalysis.GetNamespaceName(line));
					pendingBrace = 'n';
					keep = false;
					break;
				case LineType.EnumHeader:
					helpers.NestedTypeModifiers = access.Count > 0 ? access.Peek() : "";
					enumVisitor.ProcessEnumHeader(ref line, helpers, origins, ref originComment);
					enumBody = "";
					pendingBrace = 'e';
					break;
				case LineType.ClassHeader:
				case LineType.StructureHeader:
				case LineType.UnionHeader:
					ConvertTypeHeader(ref line, lineType, i, access, templateText, templateParameters);
					originComment = Options.CppInputSettings.ShowOriginalFileName && origins.Count > 0 ? "Type originates from: " + origins.Peek() : "";
					templateText = "";
					templateParameters = null;
					pendingBrace = 't';
					break;
				case LineType.StandardMethodHeader:
				case LineType.ConstructorMethodHeader:
				case LineType.DeclspecProperty:
				case LineType.StandardMethodHeaderDeclaration:
				case LineType.ConstructorMethodHeaderDeclaration:
				case LineType.APIDeclaration:
					keep = ConvertMethodHeader(ref line, ref lineType, lines, i, access, templateText);
					templateText = "";
					if (line == "ignore")
					{
						i--;
						continue;
					}
					if (lineType == LineType.StandardMethodHeader || lineType == LineType.ConstructorMethodHeader || lineType == LineType.DeclspecProperty)
					{
						pendingBrace = 'm';
						originComment = Options.CppInputSettings.ShowOriginalFileName && origins.Count > 0 ? "Method originates from: " + origins.Peek() : "";
						if (keep && ScopeTracker.Instance.OpenTypeCount == 0 && !line.Contains(OrphanedMethods.OrphanedImplementationMarker))
							GlobalMembers.GetMainNamespaceCode(ref target);
					}
					break;
				case LineType.FieldDeclaration:
					// An extern declaration names a variable defined elsewhere, where it is converted.
					if (CPlusCodeAnalysis.IsExternDeclaration(line))
						continue;
					ConvertField(ref line, lines, i, access);
					if (ScopeTracker.Instance.OpenTypeCount == 0)
					{
						StringBuilder globals = null;
						GlobalMembers.GetMainNamespaceCode(ref globals);
						globals.Append("\r\n" + line);
						keep = false;
					}
					break;
				case LineType.FunctionPointer:
				case LineType.NamespaceAlias:
				case LineType.AccessRedeclaration:
					MessageLogger.Log(lineType == LineType.NamespaceAlias ? Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToNamespaceAliases : Convert_Program_Status.Conversion_Result_Codes_Enum.LineCouldNotBeConverted);
					line = CommentWriter.OutputLineComment + line;
					break;
				}
				if (originComment.Length > 0)
					line = ConversionHelperMethods.LeadingWhitespaceOf(line) + CommentWriter.OutputLineComment + " " + originComment + "\r\n" + line;
			}

			// The package line comes with the first line of a namespace that the file keeps, so nested
			// namespaces give one package, and a namespace of globals only gives none (Globals has its own).
			string packageName = keep && target == output && trimmed.Length > 0 ? (Options.JavaOutputSettings.LowerCasePackages ? context.PackageName.ToLowerInvariant() : context.PackageName) : "";
			if (packageName != package && packageName.Length > 0)
			{
				package = packageName;
				output.Append((output.Length > 0 ? "\r\n" : "") + "package " + package + ";");
			}
			MessageLogger.WritePendingNotes(target);
			if (keep)
				target.Append((target.Length > 0 ? "\r\n" : "") + (line.Length > 0 || comment.Length == 0 ? line : ConversionHelperMethods.LeadingWhitespaceOf(lines[i])) + (comment.Length > 0 ? (line.Length > 0 ? " " : "") + CommentWriter.OutputLineComment + comment : ""));
		}
		// Code outside every namespace goes into the package named in the Package and File Options,
		// when the file keeps any (a file of globals only gives no package line and so no file).
		string defaultPackage = Options.PackageAndFileOptions.PackageNameIfNoNamespaces;
		if (package.Length == 0 && defaultPackage.Length > 0 && !string.IsNullOrWhiteSpace(output.ToString()))
			output.Insert(0, "package " + defaultPackage + ";\r\n\r\n");
		return output.ToString();
	}

	/// <summary>
	/// The renamings that apply to any code line: members known to the registries, globals reached
	/// through Globals, shortened namespace references and renamed classes. member is the name a
	/// declaration line declares (a global is not qualified in its own declaration), "" for a
	/// statement.
	/// </summary>
	private static void ConvertReferences(ref string line, string member)
	{
		string className = ConversionContext.Instance.CurrentTypeName;
		int insertionIndex = 0;
		ClassMembers.Instance.ConvertMethodReferences(ref line, className, false, null, ref insertionIndex, false, false);
		ClassMembers.Instance.ConvertFieldReferences(ref line, className, false, null, null, ref insertionIndex, false, false, ConversionState.Instance);
		ClassMembers.Instance.ConvertQualifiedFieldReferences(ref line, className, null, null, ref insertionIndex, false, false, ConversionState.Instance);
		ClassMembers.Instance.ConvertGlobalFunctionReferences(ref line, null, ref insertionIndex, false, false);
		ClassMembers.Instance.ConvertConstructorCalls(ref line, ScopeTracker.Instance.CurrentBaseTypes, null, null, ref insertionIndex, false, ConversionState.Instance);
		GlobalMembers.ApplyReplacements(ref line, member);
		NamespaceUsings.ShortenReferences(ref line);
		TypeConversion.UseRenamedClasses(ref line, ConversionContext.Instance.CurrentNamespace, className);
		CppToJavaConverter.GenericConversions(ref line, false);
		line = ConversionHelperMethods.ReplaceInCode(line, "::", ".", true, true);
	}

	/// <summary>A typedef of a block type loses its keyword and gets its alias as the type name.</summary>
	private static void ConvertTypedef(ref string line, List<string> lines, int i)
	{
		foreach (string keyword in new[] { KeywordReplacements.ClassKeyword, KeywordReplacements.StructKeyword, "union", KeywordReplacements.EnumKeyword })
		{
			if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, keyword, 0, true) > -1)
			{
				TypedefConverter.ConvertTypedefDeclaration(ref line, lines, i, keyword);
				return;
			}
		}
	}

	private static void ConvertTypeHeader(ref string line, LineType lineType, int i, Stack<string> access, string templateText, List<string> templateParameters)
	{
		CPlusCodeAnalysis.GetTypeHeaderInfo(line, lineType, out _, out _, out string keyword, out string typeName);
		// A type defined with its scope ("class ui::Widget") is declared by its own name.
		string name = CPlusCodeAnalysis.GetNameAfterKeyword(line, keyword, out string qualifier);
		if (qualifier.Length > 0)
		{
			typeName = name;
			line = line.Replace(qualifier + "::" + name, name);
		}
		ClassDeclarationConverter.RemoveTypeModifiers(ref line);
		if (keyword != KeywordReplacements.ClassKeyword)
			line = ConversionHelperMethods.ReplaceInCode(line, keyword + " ", KeywordReplacements.ClassKeyword + " ", true, true);
		bool nested = ScopeTracker.Instance.OpenTypeCount > 0;
		ClassDeclarationConverter.ConvertClassHeader(ref line, typeName, i, KeywordReplacements.ClassKeyword, nested, access.Count > 0 ? access.Peek() : "", ScopeTracker.Instance.HasExplicitAccess);
		var parents = new List<BaseTypeReference>();
		ClassDeclarationConverter.ConvertBaseTypes(ref line, lineType != LineType.ClassHeader, parents, out _);
		line = line.TrimEnd() + templateText;
		CPlusCodeAnalysis.WarnIfInheritingFromTypeParameter(ClassMembers.Instance.GetGenericParameters(typeName, templateParameters?.Count ?? 0), parents.ConvertAll(parent => parent.Name));
		if (parents.Count > 1)
			MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.MultipleInheritance);
		if (parents.Count > 0)
			line += " extends " + parents[0].Name + parents[0].TypeArguments;
		ScopeTracker.Instance.EnterType(typeName, templateParameters, TypeScopeKind.ClassType, false, false, parents);
		access.Push(lineType == LineType.ClassHeader ? KeywordReplacements.PrivateKeyword : KeywordReplacements.PublicKeyword);
	}

	/// <summary>
	/// A static field takes the initializer of its definition outside the class ("int A::n = 1;"),
	/// whose line is dropped.
	/// </summary>
	private static void ConvertField(ref string line, List<string> lines, int i, Stack<string> access)
	{
		string name = Identifiers.GetIdentifierAtEnd(line.TrimEnd(';'));
		string qualifiedName = ScopeTracker.Instance.GetInnermostTypeName() + "::" + name;
		bool isStaticMember = ScopeTracker.Instance.OpenTypeCount > 0 && ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1;
		for (int d = i + 1; d < lines.Count && isStaticMember; d++)
		{
			int definition = lines[d].IndexOf(qualifiedName);
			if (definition > -1 && lines[d].TrimEnd().EndsWith(';'))
			{
				int equals = lines[d].IndexOf('=', definition);
				if (equals > -1)
					line = line.TrimEnd().TrimEnd(';') + " =" + lines[d].Substring(equals + 1).TrimEnd();
				lines[d] = "ignore";
				break;
			}
		}
		string plain = ConversionHelperMethods.ReplaceInCode(line, KeywordReplacements.ConstKeyword + " ", "", true, true);
		SizedArrays.MoveAllocationFromSizeInit(ref plain, out string allocation, out string emptyAllocation);
		CodeParsing.Parse(plain, true, true, out string declared, out _, out string value, out _, out _);
		if (declared.Length > 0)
		{
			// The field itself is final only for a const after its last '*' or '&' ("char* const p", "const int n").
			string head = line.Substring(0, System.Math.Max(StringHelper.IndexOfWholeWord(line, declared, 0, true), 0));
			line = plain;
			string javaType = ConvertDeclaredType(ref line, StringHelper.IndexOfWholeWord(line, declared, 0, true), ConversionHelperMethods.IndexOfWordOutsideLiterals(head, KeywordReplacements.ConstKeyword, head.LastIndexOfAny(new[] { '*', '&' }) + 1, true) > -1 ? KeywordReplacements.FinalKeyword + " " : "", emptyAllocation);
			if (allocation.Length > 0 && value.Length == 0)
				line = line.TrimEnd(';') + " = " + KeywordReplacements.NewKeyword + " " + javaType + allocation + ";";
		}
		AddModifiers(ref line, access);
		ConvertReferences(ref line, name);
	}

	/// <summary>
	/// Writes the type before the name declared at nameIndex (the end of an unnamed parameter) in
	/// its Java form (TypeConversion), between the given modifier and array brackets; the specifiers
	/// before the type stay. A given holderType is written as it is. Returns the Java type.
	/// </summary>
	private static string ConvertDeclaredType(ref string text, int nameIndex, string modifier = "", string arrayBrackets = "", string holderType = null)
	{
		string head = text.Substring(0, System.Math.Max(nameIndex, 0)).TrimEnd();
		string type = MethodHeaderReader.StripLeadingSpecifiers(CodeParsing.GetTypeBefore(head, -1, ExpressionOptions.None));
		string javaType = holderType ?? type;
		if (holderType == null)
			TypeConversion.ConvertType(ref javaType);
		if (type.Length > 0)
			text = (head.Substring(0, head.Length - type.Length) + modifier + javaType + arrayBrackets + " " + text.Substring(nameIndex)).TrimEnd();
		return javaType;
	}

	/// <summary>
	/// Fields and methods get their access (inside a type) or become public static members of
	/// Globals (outside every type).
	/// </summary>
	private static void AddModifiers(ref string line, Stack<string> access)
	{
		if (ScopeTracker.Instance.OpenTypeCount > 0)
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + access.Peek() + " " + line.TrimStart();
		else if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) == -1)
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.PublicKeyword + " " + KeywordReplacements.StaticKeyword + " " + line.TrimStart();
	}

	/// <summary>
	/// Converts a method header. A declaration whose implementation follows outside the class takes
	/// that implementation's place (line becomes "ignore" and the moved header is read next); an
	/// implementation whose class is not in this code is marked as orphaned for the final pass.
	/// Returns false when the line is dropped.
	/// </summary>
	private static bool ConvertMethodHeader(ref string line, ref LineType lineType, List<string> lines, int i, Stack<string> access, string templateText)
	{
		MethodHeaderReader.JoinParameterListLines(ref line, ref lineType, lines, i);
		MethodHeaderReader.MoveOpeningBraceToOwnLine(lines, i);
		line = lines[i];
		CommentWriter.StripComment(ref line, out _);
		string name = CPlusCodeAnalysis.GetMethodName(line);
		string className = ScopeTracker.Instance.GetInnermostTypeName();
		bool isDeclaration = lineType == LineType.StandardMethodHeaderDeclaration || lineType == LineType.ConstructorMethodHeaderDeclaration || lineType == LineType.APIDeclaration;
		if (isDeclaration && className.Length > 0 && MoveImplementation(lines, i, className, name))
		{
			line = "ignore";
			return false;
		}
		// Java has no prototypes: a global function's definition goes to Globals.
		if (isDeclaration && className.Length == 0)
			return false;
		// An empty destructor of a type the preprocessing knows is dropped with its body.
		if (name.StartsWith('~') && CPlusCodeAnalysis.RemoveEmptyDestructor(className.Length > 0 ? className + "::" + name : line, lines, i))
		{
			line = "ignore";
			return false;
		}
		if (MethodHeaderReader.IsDefaultedOrDeleted(line))
		{
			MessageLogger.Log(line.Contains("delete") ? Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToEqualsDelete : Convert_Program_Status.Conversion_Result_Codes_Enum.NoEquivalentToEqualsDefault);
			line = CommentWriter.OutputLineComment + line;
			return true;
		}
		string initializers = "";
		if (lineType == LineType.ConstructorMethodHeader)
			MethodHeaderReader.ReadConstructorHeader(ref line, lineType, true, lines, ref i, out initializers, null, className, ScopeTracker.Instance.NamespacePath, "", out _, out _, out _, null, out _, null);
		if (initializers.Length > 0)
		{
			line = line.Substring(0, MethodHeaderReader.IndexOfTopLevel(line, ':', MethodHeaderReader.MatchingClose(line, line.IndexOf('('), '(', ')') + 1)).TrimEnd();
			InsertInitializers(lines, i, initializers);
		}
		string qualifier = "";
		int scope = line.LastIndexOf("::", line.IndexOf('('));
		if (scope > -1 && OrphanedMethods.IsMissingMethodDeclaration(lineType, line))
		{
			qualifier = Identifiers.GetQualifiedIdentifierAtEnd(line, scope - 1);
			line = ConversionHelperMethods.ReplaceInCode(line, qualifier + "::", qualifier + ".", true, true);
		}
		// An auto function returns the type its first typed return statement gives.
		int auto = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.AutoKeyword, 0, true);
		if (auto > -1 && auto < CPlusCodeAnalysis.IndexOfParameterList(line))
		{
			CPlusCodeAnalysis.FindReturnedNewType(lines, i, out string returned, out string returnedArguments, out string returnedArray);
			if (returned.Length > 0)
				line = StringSplicer.SpliceRange(line, auto, KeywordReplacements.AutoKeyword.Length, returned + returnedArguments + returnedArray);
		}
		int open = CPlusCodeAnalysis.IndexOfParameterList(line);
		List<string> parameters = StringSearch.SplitOutsideBrackets(Brackets.RawContents(line, open), ',', false);
		List<string> defaults = new List<string>();
		for (int p = 0; p < parameters.Count; p++)
		{
			string parameter = parameters[p];
			CPlusCodeAnalysis.DefinesStructInParameterList(parameter.Trim());
			// Java has no default values: overloads or the calls give them (OverloadsForDefaults, StatementConversion).
			int equals = MethodHeaderReader.IndexOfTopLevel(parameter, '=', 0);
			defaults.Add(equals > -1 ? parameter.Substring(equals + 1).Trim() : "");
			parameter = equals > -1 ? parameter.Substring(0, equals).TrimEnd() : parameter;
			CodeParsing.Parse(parameter + ";", true, true, out string parameterName, out _, out _, out _, out _);
			// The body and the calls hold a non-const reference to a built-in type in a RefObject (StatementConversion).
			TemplateParameter declared = TemplateParameter.FromDeclaration(parameter, null);
			bool held = StatementConversion.IsHeldByReference(declared);
			if (held)
				HelperClasses.Require(HelperClass.RefObject);
			ConvertDeclaredType(ref parameter, parameterName.Length > 0 ? StringHelper.IndexOfWholeWord(parameter, parameterName, 0, true) : parameter.Length, "", "", held ? declared.HolderTypeName : null);
			parameters[p] = parameter;
		}
		line = WithParameters(line, open, parameters);
		// An overloaded operator is the method its uses call ("a + b" is "a.add(b)", "r[i]" is "r.get(i)").
		OperatorOverload overload = name.StartsWith("operator") ? OperatorMethods.FromMemberName(name, CPlusCodeAnalysis.GetParameterCount(line)) : null;
		if (overload != null || CPlusCodeAnalysis.IsIndexerOperator(line))
		{
			int operatorIndex = line.LastIndexOf("operator", open);
			name = overload?.MethodName ?? "get";
			string castType = overload?.Kind == OperatorKind.OpExplicitCast ? line.Substring(operatorIndex + "operator".Length, open - operatorIndex - "operator".Length).Trim() + " " : "";
			line = line.Substring(0, operatorIndex) + castType + name + line.Substring(open);
			open = operatorIndex + castType.Length + name.Length;
		}
		string javaReturnType = ConvertDeclaredType(ref line, line.LastIndexOf((qualifier.Length > 0 ? qualifier + "." : "") + (name.StartsWith("operator") ? "operator" : name), System.Math.Max(open, 0)));
		string returnType = "";
		MethodHeaderReader.ReadTrailingSpecifiers(ref line, lineType, true, lines, i, className, out _, ref returnType, out bool constMethod, false, out bool isOverride, out _, out _);
		if (constMethod)
			line = line.Remove(line.LastIndexOf(" " + KeywordReplacements.ConstKeyword), KeywordReplacements.ConstKeyword.Length + 1);
		// The final pass turns an "override" modifier into an @Override line.
		if (isOverride && ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.OverrideKeyword, line.LastIndexOf(')'), true) > -1)
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.OverrideKeyword + " " + ConversionHelperMethods.ReplaceInCode(line, " " + KeywordReplacements.OverrideKeyword, "", true, true).TrimStart();
		if (name.StartsWith('~'))
		{
			if (isDeclaration)
				return false;
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + KeywordReplacements.VoidKeyword + " close()";
		}
		if (CPlusCodeAnalysis.IsPureVirtualDeclaration(line))
		{
			line = line.Substring(0, line.LastIndexOf('=')).TrimEnd() + ";";
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "abstract " + line.TrimStart();
			lineType = LineType.StandardMethodHeaderDeclaration;
		}
		if (templateText.Length > 0)
			line = ConversionHelperMethods.LeadingWhitespaceOf(line) + templateText + " " + line.TrimStart();
		if (qualifier.Length == 0)
			AddModifiers(ref line, access);
		if (Options.JavaOutput.Use_Method_Overloads_For_Optional_Parameters && (lineType == LineType.StandardMethodHeader || lineType == LineType.ConstructorMethodHeader))
			line = OverloadsForDefaults(line, lineType == LineType.ConstructorMethodHeader ? "this" : name, javaReturnType, defaults) + line;
		ConvertReferences(ref line, name);
		if (qualifier.Length > 0)
			line += " " + CommentWriter.OutputLineComment + OrphanedMethods.OrphanedImplementationMarker + (name.StartsWith('~') ? "~" + qualifier : name) + (ScopeTracker.Instance.NamespacePath.Length > 0 ? ":" + ScopeTracker.Instance.NamespacePath : "");
		return true;
	}

	/// <summary>
	/// One overload per omitted trailing default value of the header's parameters, each calling
	/// the method (callee) with the default values, then the note that they were inserted; "" when
	/// no parameter has a default.
	/// </summary>
	private static string OverloadsForDefaults(string header, string callee, string returnType, List<string> defaults)
	{
		int open = CPlusCodeAnalysis.IndexOfParameterList(header);
		List<string> parameters = StringSearch.SplitOutsideBrackets(Brackets.RawContents(header, open), ',', false);
		List<string> names = CPlusCodeAnalysis.GetParameterNames(header).ToList();
		string indent = ConversionHelperMethods.LeadingWhitespaceOf(header), text = "";
		for (int count = defaults.FindIndex(d => d.Length > 0); count > -1 && count < defaults.Count; count++)
		{
			string call = callee + "(" + string.Join(", ", names.Take(count).Concat(defaults.Skip(count))) + ");";
			text += (text.Length > 0 ? "\r\n" : "") + WithParameters(header, open, parameters.Take(count))
				+ "\r\n" + indent + "{\r\n" + indent + FirstPassHelpers.IndentUnit + (returnType.Length > 0 && returnType != "void" && callee != "this" ? "return " : "") + call + "\r\n" + indent + "}";
		}
		if (text.Length > 0)
			MessageLogger.AppendNoteLine(ref text, Convert_Program_Status.Conversion_Result_Codes_Enum.OverloadedMethodsCreated);
		return text.Length > 0 ? text + "\r\n" : "";
	}

	/// <summary>
	/// The header with the parameter list opening at open replaced by parameters.
	/// </summary>
	private static string WithParameters(string header, int open, IEnumerable<string> parameters) => StringSplicer.SpliceRange(header, open + 1, Brackets.RawContents(header, open).Length, string.Join(",", parameters));

	/// <summary>
	/// Finds "Class::name(" heading a body further down, with the declaration's parameter types (an
	/// overload's own), and moves it, with its body, to index i in place of the declaration.
	/// </summary>
	private static bool MoveImplementation(List<string> lines, int i, string className, string name)
	{
		string qualified = className + "::" + name + "(";
		for (int d = i + 1; d < lines.Count; d++)
		{
			if (lines[d].Replace(" (", "(").Contains(qualified) && BlockOperations.OpensBlock(lines[d], lines, d) && CPlusCodeAnalysis.ParameterTypesMatch(CPlusCodeAnalysis.GetParameterTypeNames(lines[i]), CPlusCodeAnalysis.GetParameterTypeNames(lines[d])))
			{
				MethodHeaderReader.MoveOpeningBraceToOwnLine(lines, d);
				var moved = new List<string>();
				int close = BlockOperations.FindBlockEnd(lines, d);
				for (int m = d; m < lines.Count && (close == -1 || m <= close); m++)
				{
					moved.Add(lines[m]);
					lines[m] = "ignore";
				}
				string indent = ConversionHelperMethods.LeadingWhitespaceOf(lines[i]);
				moved[0] = indent + moved[0].Trim().Replace(className + "::" + name, name);
				// The implementation takes the declaration's default values (OverloadsForDefaults).
				List<string> declared = StringSearch.SplitOutsideBrackets(Brackets.RawContents(lines[i], CPlusCodeAnalysis.IndexOfParameterList(lines[i])), ',', false);
				int open = CPlusCodeAnalysis.IndexOfParameterList(moved[0]);
				List<string> parameters = StringSearch.SplitOutsideBrackets(Brackets.RawContents(moved[0], open), ',', false);
				for (int p = 0; p < parameters.Count && p < declared.Count; p++)
				{
					int equals = MethodHeaderReader.IndexOfTopLevel(declared[p], '=', 0);
					parameters[p] += equals > -1 ? " " + declared[p].Substring(equals) : "";
				}
				moved[0] = WithParameters(moved[0], open, parameters);
				lines[i] = "ignore";
				for (int m = 0; m < moved.Count; m++)
					lines.Insert(i + 1 + m, m == 0 ? moved[m] : indent + moved[m].TrimStart());
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A constructor's member initializer list becomes the first statements of its body: "super(...)"
	/// for a base type, "this.member = value;" for a member.
	/// </summary>
	private static void InsertInitializers(List<string> lines, int i, string initializers)
	{
		int brace = i + 1;
		while (brace < lines.Count && !lines[brace].Trim().StartsWith('{'))
			brace++;
		string indent = ConversionHelperMethods.LeadingWhitespaceOf(lines[brace]) + FirstPassHelpers.IndentUnit;
		List<string> items = ConversionHelperMethods.SplitAtTopLevel(initializers, ',');
		for (int k = items.Count - 1; k >= 0; k--)
		{
			string item = items[k].Trim();
			int open = item.IndexOfAny(new[] { '(', '{' });
			string member = item.Substring(0, open).Trim();
			string value = item.Substring(open + 1, item.Length - open - 2).Trim();
			bool isBase = ScopeTracker.Instance.CurrentBaseTypes.Any(b => b.Name == member || b.SourceName == member);
			lines.Insert(brace + 1, indent + (isBase ? "super(" + value + ");" : "this." + member + " = " + value + ";"));
		}
	}
}
