global using SymbolRegistry = SymbolTable;
using System;
using System.Collections.Generic;

/// <summary>
/// A type the symbol table knows: a typedef (Type holds the aliased text), or a class, struct,
/// union or enum seen declared (Type is empty). Scope is where it was declared.
/// </summary>
public sealed class TypeEntry
{
	public sealed class ScopeInfo
	{
		public string Name { get; set; } = "";
		public string TemplateArguments { get; set; } = "";
	}

	private static readonly string[] CollectionTypes = { "vector", "list", "forward_list", "deque", "array", "map", "multimap", "unordered_map", "unordered_multimap", "set", "multiset", "unordered_set", "unordered_multiset", "stack", "queue", "priority_queue" };

	public string Name { get; set; }
	public string Type { get; set; }
	internal TypeKind Kind { get; set; }
	public ScopeInfo Scope { get; set; } = new ScopeInfo();
	/// <summary>Brace nesting, conditional (#if) level and active state at registration (typedefs only).</summary>
	internal int Depth, HashLevel;
	internal bool Active = true;
	/// <summary>Declared inside a function or other block rather than at namespace, class or file level.</summary>
	internal bool IsBlockLocal;

	internal TypeEntry(string name, string type, TypeKind kind, string scopeName)
	{
		Name = name;
		Type = type ?? "";
		Kind = kind;
		Scope.Name = scopeName ?? "";
	}

	/// <summary>The name with its scope, in "::" form.</summary>
	public string QualifiedName => Scope.Name.Length == 0 ? Name : Scope.Name.Replace(".", "::") + "::" + Name;

	/// <summary>True when the aliased type is a standard container, e.g. "std::vector&lt;int&gt;".</summary>
	public bool IsCollection
	{
		get
		{
			string bare = BareTypeName(Type);
			return Array.IndexOf(CollectionTypes, bare) > -1;
		}
	}

	/// <summary>True when the aliased type is std::optional, which maps to a nullable reference.</summary>
	public bool IsNullable => BareTypeName(Type) == "optional";

	/// <summary>A declared class or struct: its empty destructor has no Java counterpart and can be dropped.</summary>
	public bool OmitEmptyDestructor => Type.Length == 0 && Kind != TypeKind.EnumType;

	/// <summary>"const std::vector&lt;int&gt; *" gives "vector".</summary>
	private static string BareTypeName(string type)
	{
		string text = type.Trim();
		if (text.StartsWith("const "))
			text = text.Substring("const ".Length).TrimStart();
		TemplateArgs.RemoveIndexingTemplate(ref text);
		text = text.TrimEnd('*', '&', ' ');
		if (text.StartsWith("std::"))
			text = text.Substring("std::".Length);
		return text.Trim();
	}
}

/// <summary>
/// The scoped typedef and declaration table of the file being converted. The first cleanup pass
/// registers typedefs (RegisterTypedef), substitutes them (SubstituteTypedefs) and closes their scopes (CloseBlockScope,
/// DeactivateConditionalBranch); the later passes look up types, functions and variables. The program makes a new
/// table per file, and the newest table is the current Instance.
/// </summary>
public sealed class SymbolTable
{
	private sealed class Variable
	{
		public string Name, Type, TypeArguments, ArrayPart;
		public int LineIndex;
		public bool IsConst;
		public TypeKind Kind;
	}

	private sealed class Method
	{
		public string Name, ClassName;
		public int ParameterCount;
	}

	private static readonly HashSet<string> NonTypeWords = new HashSet<string> { "if", "while", "for", "switch", "return", "sizeof", "catch", "new", "delete", "else", "do", "case", "throw", "operator", "decltype", "alignof", "static_assert", "typeid" };

	public static SymbolTable Instance { get; private set; } = new SymbolTable();

	private readonly List<TypeEntry> typedefs = new List<TypeEntry>();
	private readonly Dictionary<string, TypeEntry> declaredTypes = new Dictionary<string, TypeEntry>();
	private readonly List<Variable> variables = new List<Variable>();
	private readonly List<Method> methods = new List<Method>();

	public SymbolTable()
	{
		Instance = this;
	}

	/// <summary>
	/// A closing brace (depth is the nesting after it; outerDepth and typeDepth are the brace
	/// counts left in the innermost namespace and type, -1 for none): block-local typedefs of the
	/// block just closed go out of scope. Namespace, class and file level ones stay, since they
	/// remain reachable through their qualified name.
	/// </summary>
	public void CloseBlockScope(int depth, int outerDepth, int typeDepth)
	{
		typedefs.RemoveAll(entry => entry.IsBlockLocal && entry.Depth > depth);
	}

	/// <summary>#elif, #else or #endif: typedefs from the branch at that conditional level stop applying.</summary>
	public void DeactivateConditionalBranch(int hashLevel)
	{
		foreach (TypeEntry entry in typedefs)
			if (entry.HashLevel == hashLevel && hashLevel > 0)
				entry.Active = false;
	}

	/// <summary>
	/// Replaces the typedef names used in text by the types they stand for (only names visible
	/// from the scope "qualifier"), and records the class, enum and function declarations it sees.
	/// With markReplacements each inserted type is prefixed by "DorbevoTempFlag_", which the caller
	/// removes once the line is done.
	/// </summary>
	public void SubstituteTypedefs(ref string text, bool markReplacements, string qualifier, int depth, int outerDepth, int typeDepth)
	{
		RecordDeclaration(text, qualifier);
		if (typedefs.Count == 0 || text.Length == 0)
			return;
		var result = new System.Text.StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				int end = StatementScan.SkipLiteral(text, i) + 1;
				result.Append(text, i, end - i);
				i = end;
				continue;
			}
			if (!(char.IsLetter(c) || c == '_'))
			{
				result.Append(c);
				i++;
				continue;
			}
			// A qualified name "A::B::C" is read whole.
			int wordEnd = i;
			while (true)
			{
				while (wordEnd < text.Length && (char.IsLetterOrDigit(text[wordEnd]) || text[wordEnd] == '_'))
					wordEnd++;
				if (wordEnd + 2 < text.Length && text[wordEnd] == ':' && text[wordEnd + 1] == ':' && (char.IsLetter(text[wordEnd + 2]) || text[wordEnd + 2] == '_'))
					wordEnd += 2;
				else
					break;
			}
			string word = text.Substring(i, wordEnd - i);
			bool memberAccess = i > 0 && (text[i - 1] == '.' || (i > 1 && text[i - 1] == '>' && text[i - 2] == '-'));
			TypeEntry entry = memberAccess ? null : FindTypedef(word, qualifier);
			if (entry != null)
				result.Append(markReplacements ? "DorbevoTempFlag_" + entry.Type : entry.Type);
			else
				result.Append(word);
			i = wordEnd;
		}
		text = result.ToString();
	}

	/// <summary>
	/// Registers "typedef TYPE NAME;" (or "typedef TYPE NAME[N];") in the scope "qualifier".
	/// handled is false when the line is no simple typedef.
	/// </summary>
	public void RegisterTypedef(string line, string qualifier, out bool handled, bool withinConditional, int hashLevel, int depth, int outerDepth, int typeDepth)
	{
		handled = false;
		string text = line.Trim();
		if (!text.StartsWith("typedef ") || !text.EndsWith(';'))
			return;
		text = text.Substring("typedef ".Length, text.Length - "typedef ".Length - 1).Trim();
		string arrayPart = "";
		int bracket = text.IndexOf('[');
		if (bracket > -1)
		{
			arrayPart = text.Substring(bracket).Replace(" ", "");
			text = text.Substring(0, bracket).TrimEnd();
		}
		int nameStart = text.Length;
		while (nameStart > 0 && (char.IsLetterOrDigit(text[nameStart - 1]) || text[nameStart - 1] == '_'))
			nameStart--;
		string name = text.Substring(nameStart);
		string type = text.Substring(0, nameStart).Trim();
		if (name.Length == 0 || type.Length == 0 || char.IsDigit(name[0]) || type.IndexOf('(') > -1 || type == name)
			return;
		var entry = new TypeEntry(name, type + arrayPart, TypeKind.ClassicUserDefinedType, qualifier)
		{
			Depth = depth,
			HashLevel = withinConditional ? hashLevel : 0,
			// Directly in a class body (type count 1), in a namespace body outside any type, or at file level.
			IsBlockLocal = !(typeDepth == 1 || typeDepth <= 0 && (outerDepth == 1 || outerDepth <= 0 && depth == 0))
		};
		typedefs.Add(entry);
		handled = true;
	}

	private TypeEntry FindTypedef(string word, string qualifier)
	{
		for (int index = typedefs.Count - 1; index > -1; index--)
		{
			TypeEntry entry = typedefs[index];
			if (!entry.Active)
				continue;
			if (word == entry.QualifiedName)
				return entry;
			if (word == entry.Name && (entry.Scope.Name.Length == 0 || qualifier == entry.Scope.Name || qualifier.StartsWith(entry.Scope.Name + ".")))
				return entry;
		}
		return null;
	}

	/// <summary>Notes "class X", "struct X", "union X" and "enum [class] X" headers and function declarations.</summary>
	private void RecordDeclaration(string text, string qualifier)
	{
		string line = text.Trim();
		if (line.Length == 0 || line[0] == '#' || line.StartsWith("//"))
			return;
		foreach (string prefix in new[] { "export ", "typedef " })
			if (line.StartsWith(prefix))
				line = line.Substring(prefix.Length).TrimStart();
		foreach (string keyword in new[] { "class ", "struct ", "union ", "enum class ", "enum struct ", "enum " })
		{
			if (line.StartsWith(keyword))
			{
				string rest = line.Substring(keyword.Length).TrimStart();
				int end = 0;
				while (end < rest.Length && (char.IsLetterOrDigit(rest[end]) || rest[end] == '_'))
					end++;
				string name = rest.Substring(0, end);
				if (name.Length > 0 && !rest.EndsWith(";"))
				{
					var kind = keyword.StartsWith("enum") ? TypeKind.EnumType : TypeKind.ClassicUserDefinedType;
					var entry = new TypeEntry(name, "", kind, qualifier);
					declaredTypes[entry.QualifiedName] = entry;
					declaredTypes.TryAdd(name, entry);
				}
				return;
			}
		}
		// "Type name(params)" with nothing but a body, ';', "const" or an initializer after it.
		int open = line.IndexOf('(');
		if (open < 1 || line.IndexOf('=') > -1 && line.IndexOf('=') < open)
			return;
		int nameEnd = open;
		while (nameEnd > 0 && line[nameEnd - 1] == ' ')
			nameEnd--;
		int nameStart = nameEnd;
		while (nameStart > 0 && (char.IsLetterOrDigit(line[nameStart - 1]) || line[nameStart - 1] == '_' || line[nameStart - 1] == ':'))
			nameStart--;
		string fullName = line.Substring(nameStart, nameEnd - nameStart);
		string before = line.Substring(0, nameStart).Trim();
		if (fullName.Length == 0 || before.Length == 0 || before.EndsWith(",") || before.EndsWith("(") || before.EndsWith("=") || before.EndsWith("return"))
			return;
		int close = MethodHeaderReader.MatchingClose(line, open, '(', ')');
		if (close == -1)
			return;
		string after = line.Substring(close + 1).Trim();
		if (!(after.Length == 0 || after.StartsWith("{") || after.StartsWith(";") || after.StartsWith("const") || after.StartsWith("override") || after.StartsWith("noexcept") || after.StartsWith(":")))
			return;
		string className = qualifier;
		string methodName = fullName;
		int scope = fullName.LastIndexOf("::", StringComparison.Ordinal);
		if (scope > -1)
		{
			className = fullName.Substring(0, scope).Replace("::", ".");
			methodName = fullName.Substring(scope + 2);
		}
		if (NonTypeWords.Contains(methodName) || NonTypeWords.Contains(before))
			return;
		string parameters = line.Substring(open + 1, close - open - 1).Trim();
		int count = parameters.Length == 0 || parameters == "void" ? 0 : CountTopLevelCommas(parameters) + 1;
		methods.Add(new Method { Name = methodName, ClassName = className, ParameterCount = count });
	}

	private static int CountTopLevelCommas(string text)
	{
		int depth = 0, count = 0;
		foreach (char c in text)
		{
			if (c == '(' || c == '<' || c == '[' || c == '{')
				depth++;
			else if (c == ')' || c == '>' || c == ']' || c == '}')
				depth--;
			else if (c == ',' && depth == 0)
				count++;
		}
		return count;
	}

	private static string LastSegment(string name)
	{
		int dot = Math.Max(name.LastIndexOf('.'), name.LastIndexOf(':'));
		return dot == -1 ? name : name.Substring(dot + 1);
	}

	internal void AddVariable(string name, string type, int lineIndex, bool isConst, bool isStatic, TypeKind kind, bool isArray, string typeArguments, string arrayPart, bool isParameter)
	{
		variables.Add(new Variable { Name = name, Type = type, LineIndex = lineIndex, IsConst = isConst, Kind = kind, TypeArguments = typeArguments ?? "", ArrayPart = arrayPart ?? "" });
	}

	/// <summary>The type of the latest declaration of the variable, or "" (with its type arguments and array part when asked).</summary>
	public string GetVariableType(string name, bool whole = false)
	{
		for (int index = variables.Count - 1; index > -1; index--)
			if (variables[index].Name == name)
				return variables[index].Type + (whole ? variables[index].TypeArguments + variables[index].ArrayPart : "");
		return "";
	}

	/// <summary>The entry for a type name (typedef or declared type), or null.</summary>
	public TypeEntry FindType(string typeName)
	{
		string name = typeName.Trim().Replace(".", "::");
		for (int index = typedefs.Count - 1; index > -1; index--)
			if (typedefs[index].Active && (typedefs[index].Name == name || typedefs[index].QualifiedName == name))
				return typedefs[index];
		return declaredTypes.TryGetValue(name, out TypeEntry entry) ? entry : null;
	}

	/// <summary>
	/// The entry for the type of a variable declared before lineIndex (the typedef or class it is
	/// declared with, or an entry made for its plain declared type), or null when unknown.
	/// </summary>
	public TypeEntry FindType(string variableName, int lineIndex)
	{
		for (int index = variables.Count - 1; index > -1; index--)
		{
			Variable variable = variables[index];
			if (variable.Name == variableName && variable.LineIndex <= lineIndex + 1)
				return FindType(variable.Type) ?? new TypeEntry(variable.Type, variable.Type + variable.TypeArguments, variable.Kind, "");
		}
		return null;
	}

	/// <summary>The kind of a type; one the table does not hold (a function pointer type) has the kind the analysis passes registered.</summary>
	internal TypeKind GetTypeKind(string typeName)
	{
		TypeEntry entry = FindType(typeName);
		return entry == null ? CPlusToJavaLogic.ClassMembers.Instance.GetUserType(typeName, -1)?.Kind ?? default : entry.Kind;
	}

	public bool HasMethod(string methodName, int parameterCount, string className)
	{
		foreach (Method method in methods)
			if (method.Name == methodName && method.ParameterCount == parameterCount && (method.ClassName == className || LastSegment(method.ClassName) == LastSegment(className)))
				return true;
		return false;
	}

	public bool IsDeclaredFunction(string name)
	{
		foreach (Method method in methods)
			if (method.Name == name)
				return true;
		return false;
	}

	public bool IsDeclaredType(string name) => declaredTypes.ContainsKey(name.Replace(".", "::"));

	/// <summary>The classes, structs and unions declared in the file (plain and qualified names).</summary>
	internal IEnumerable<string> DeclaredClassNames => System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(declaredTypes, entry => entry.Value.Kind != TypeKind.EnumType), entry => entry.Key);

	public bool IsKnownType(string name) => FindType(name) != null;

	/// <summary>True when the current file's macro table defines the name or its #define made a DefineConstants constant.</summary>
	public bool IsUserMacro(string name) => CPlusToCSharpLogic.GlobalMacros.Current?.IsDefined(name) == true || DefineConstants.IsConstant(name);
}
