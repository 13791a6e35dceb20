using System.Collections.Generic;

/// <summary>Where a member name comes from.</summary>
public enum NameSource
{
    UserCode,
    Library,
    Generated
}

/// <summary>
/// What is known about one type declared in the code (class, struct, union, enum or delegate):
/// its names, type parameters, bases and members, and the facts the conversion asks about it.
/// </summary>
internal sealed class UserTypeInfo
{
    /// <summary>A member of the type, as registered by the analysis.</summary>
    public sealed class MemberInfo
    {
        public string Name;
        public bool IsMethod;
        public int MinArguments;
        public int MaxArguments;
        public bool IsOperator;
        public NameSource Source;
        public bool IsPublic;
        public bool IsStatic;
        public bool IsGeneric;
        public string Access = "";
        public string Declaration = "";
    }

    private readonly List<MemberInfo> members = new List<MemberInfo>();
    private readonly List<UserTypeInfo> baseRecords = new List<UserTypeInfo>();
    private readonly List<string> friends = new List<string>();
    private readonly List<string> operators = new List<string>();

    public UserTypeInfo(string name, string qualifiedName, int typeParameterCount, UserDefinedTypeKind kind, List<BaseTypeReference> baseTypes, IReadOnlyList<string> typeParameters)
    {
        Name = name ?? "";
        QualifiedName = string.IsNullOrEmpty(qualifiedName) ? Name : qualifiedName.Replace("::", ".");
        TypeParameterCount = typeParameterCount;
        Kind = kind;
        BaseTypes = baseTypes ?? new List<BaseTypeReference>();
        List<string> parameters = new List<string>();
        if (typeParameters != null)
        {
            parameters.AddRange(typeParameters);
        }
        TypeParameters = parameters;
        List<GenericParameter> generic = new List<GenericParameter>();
        foreach (string parameter in parameters)
        {
            generic.Add(new GenericParameter(parameter));
        }
        GenericParameters = generic;
    }

    public string Name { get; }
    public string QualifiedName { get; }
    public int TypeParameterCount { get; }
    public UserDefinedTypeKind Kind { get; }
    public List<BaseTypeReference> BaseTypes { get; private set; }
    public IReadOnlyList<string> TypeParameters { get; }
    public IReadOnlyList<GenericParameter> GenericParameters { get; }
    public IReadOnlyList<MemberInfo> Members => members;
    /// <summary>Type records of the bases whose members were inherited.</summary>
    public IReadOnlyList<UserTypeInfo> BaseRecords => baseRecords;
    public IReadOnlyList<string> Friends => friends;
    public IReadOnlyList<string> OperatorDeclarations => operators;

    public bool HasCopyConstructor { get; private set; }
    public bool HasCopyMethod { get; private set; }
    public bool IsAbstract { get; private set; }
    public bool IsThrown { get; private set; }
    public bool HasIndexer { get; private set; }
    public string IndexerDeclaration { get; private set; } = "";
    public string DelegateDeclaration { get; private set; } = "";
    public bool IsDelegateTypedef { get; private set; }

    /// <summary>
    /// True when the type is inherited as an interface. No C++ type is converted to a Java
    /// interface (ClassDeclarationConverter.ConvertClassHeader only makes a class abstract).
    /// </summary>
    public bool IsInterface => false;

    public void SetBaseTypes(List<BaseTypeReference> baseTypes)
    {
        if (baseTypes != null && baseTypes.Count > 0)
        {
            BaseTypes = baseTypes;
        }
    }

    public MemberInfo FindMember(string name)
    {
        foreach (MemberInfo member in members)
        {
            if (member.Name == name)
            {
                return member;
            }
        }
        foreach (UserTypeInfo baseRecord in baseRecords)
        {
            if (baseRecord != this)
            {
                MemberInfo inherited = baseRecord.FindMember(name);
                if (inherited != null)
                {
                    return inherited;
                }
            }
        }
        return null;
    }

    public bool HasMember(string name) => FindMember(name) != null;

    /// <summary>Adds a member name (once).</summary>
    public void AddMemberName(string name, bool isMethod, NameSource source, bool isStatic)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        foreach (MemberInfo member in members)
        {
            if (member.Name == name && member.IsMethod == isMethod)
            {
                return;
            }
        }
        members.Add(new MemberInfo { Name = name, IsMethod = isMethod, Source = source, IsStatic = isStatic, MinArguments = -1, MaxArguments = -1 });
    }

    /// <summary>Adds a static member.</summary>
    public void AddStaticMember(string name, bool isMethod, int minArguments, int maxArguments, bool isOperator, NameSource source, bool isPublic, bool isGeneric)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        members.Add(new MemberInfo { Name = name, IsMethod = isMethod, MinArguments = minArguments, MaxArguments = maxArguments, IsOperator = isOperator, Source = source, IsPublic = isPublic, IsStatic = true, IsGeneric = isGeneric });
    }

    /// <summary>Records one virtual method; pure ones make the type abstract.</summary>
    public void RecordVirtualMethod(bool isPure)
    {
        if (isPure)
        {
            IsAbstract = true;
        }
    }

    /// <summary>Records the type's "operator []" declaration.</summary>
    public void RecordIndexer(string line, int operatorIndex)
    {
        HasIndexer = true;
        IndexerDeclaration = operatorIndex >= 0 && operatorIndex <= line.Length ? line.Substring(0, operatorIndex).Trim() : line.Trim();
    }

    /// <summary>Marks the type as thrown somewhere (an exception type).</summary>
    public void MarkThrown()
    {
        IsThrown = true;
    }

    /// <summary>A pure virtual declaration ("= 0"): the type is abstract.</summary>
    public void AddPureVirtualMethod(string line)
    {
        RecordVirtualMethod(true);
        string name = CPlusCodeAnalysis.GetMethodName(line);
        if (name.Length > 0)
        {
            AddMemberName(name, true, NameSource.UserCode, false);
        }
    }

    /// <summary>
    /// Registers a method (or constructor) header; a constructor taking one parameter of the
    /// type itself is its copy constructor.
    /// </summary>
    public void RegisterMethod(string methodName, string line, string access)
    {
        if (string.IsNullOrEmpty(methodName))
        {
            return;
        }
        CPlusCodeAnalysis.GetParameterCounts(line, out int total, out int required);
        bool isStatic = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "static", 0, true) > -1;
        foreach (MemberInfo member in members)
        {
            // The same method seen again (its static entry, or a later pass) is completed, not doubled.
            if (member.Name == methodName && member.IsMethod && (member.Declaration == line.Trim() || member.Declaration.Length == 0 && (member.MaxArguments == -1 || member.IsStatic == isStatic && member.MaxArguments == total)))
            {
                if (member.Declaration.Length == 0)
                {
                    AddToClassMembers(methodName, line.Trim(), access, isStatic, total);
                }
                member.Declaration = line.Trim();
                member.MinArguments = required;
                member.MaxArguments = total;
                member.Access = access ?? "";
                member.IsPublic = access == "public";
                return;
            }
        }
        members.Add(new MemberInfo { Name = methodName, IsMethod = true, MinArguments = required, MaxArguments = total, Source = NameSource.UserCode, IsPublic = access == "public", IsStatic = isStatic, Access = access ?? "", Declaration = line.Trim() });
        AddToClassMembers(methodName, line.Trim(), access, isStatic, total);
        if (methodName == Name)
        {
            if (total == 1 && TakesOwnType(line))
            {
                HasCopyConstructor = true;
            }
        }
    }

    /// <summary>
    /// Files a new method or constructor in the member registry (ClassMembers) under this type.
    /// </summary>
    private void AddToClassMembers(string methodName, string declaration, string access, bool isStatic, int parameterCount)
    {
        int nameIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(declaration, methodName, 0, true);
        if (methodName == Name)
        {
            CPlusToJavaLogic.ClassMembers.Instance.AddConstructor(declaration, access == "private", !declaration.EndsWith(';'), nameIndex - 1, nameIndex, null);
            return;
        }
        int openParen = declaration.IndexOf('(', System.Math.Max(0, nameIndex));
        int closeParen = openParen > -1 ? MethodHeaderReader.MatchingClose(declaration, openParen, '(', ')') : -1;
        string parameters = closeParen > openParen ? declaration.Substring(openParen + 1, closeParen - openParen - 1).Trim() : "";
        string trailing = closeParen > -1 ? declaration.Substring(closeParen + 1) : "";
        string returnType = MethodHeaderReader.StripLeadingSpecifiers(declaration.Substring(0, System.Math.Max(0, nameIndex)).Trim());
        CPlusToJavaLogic.ClassMembers.Instance.AddMethod(methodName, methodName.StartsWith("operator"), ConversionHelperMethods.IndexOfWordOutsideLiterals(declaration, "virtual", 0, true) > -1, Name, returnType, isStatic,
            ConversionHelperMethods.IndexOfWordOutsideLiterals(trailing, "const", 0, true) > -1, ConversionHelperMethods.IndexOfWordOutsideLiterals(declaration, "inline", 0, true) > -1, UserDefinedTypeKind.None, TypeParameterCount > 0, parameters, "", parameterCount, false);
    }

    /// <summary>Inherits the members of a base type.</summary>
    public void InheritMembersOf(UserTypeInfo baseType)
    {
        if (baseType != null && baseType != this && !baseRecords.Contains(baseType))
        {
            baseRecords.Add(baseType);
        }
    }

    /// <summary>Records the declaration of a delegate (function pointer) type.</summary>
    public void SetDelegateDeclaration(string line, bool isTypedef)
    {
        DelegateDeclaration = line.Trim();
        IsDelegateTypedef = isTypedef;
    }

    /// <summary>
    /// Records an operator declared by the type. operatorFound is true for an operator method; a copy
    /// assignment ("operator =" taking the type itself) gives the type a copy method.
    /// </summary>
    public void RecordOperator(string line, out bool operatorFound)
    {
        operatorFound = false;
        int operatorIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "operator", 0, true);
        if (operatorIndex == -1)
        {
            return;
        }
        int openParen = line.IndexOf('(', operatorIndex + "operator".Length);
        if (openParen == -1)
        {
            return;
        }
        // "operator()(...)" names the call operator: its parameter list is the second one.
        string symbol = line.Substring(operatorIndex + "operator".Length, openParen - operatorIndex - "operator".Length).Trim();
        if (symbol.Length == 0 && openParen + 1 < line.Length && line[openParen + 1] == ')')
        {
            symbol = "()";
        }
        operators.Add(line.Trim());
        operatorFound = true;
        if (symbol == "=" && TakesOwnType(line))
        {
            HasCopyMethod = true;
        }
        AddMemberName("operator" + symbol, true, NameSource.UserCode, false);
    }

    /// <summary>Adds a friend class name.</summary>
    public void AddFriend(string name)
    {
        if (!string.IsNullOrEmpty(name) && !friends.Contains(name))
        {
            friends.Add(name);
        }
    }

    /// <summary>True when this type is, or derives from, the named type.</summary>
    public bool IsOrDerivesFrom(string typeName, int typeArgumentCount, int depth = 0)
    {
        if (depth > 32 || string.IsNullOrEmpty(typeName))
        {
            return false;
        }
        string dotted = typeName.Replace("::", ".");
        if ((dotted == Name || dotted == QualifiedName) && (typeArgumentCount < 0 || typeArgumentCount == TypeParameterCount))
        {
            return true;
        }
        foreach (BaseTypeReference baseType in BaseTypes)
        {
            if (baseType.Name == dotted || baseType.FullName.Replace("::", ".") == dotted || baseType.SourceName.Replace("::", ".") == dotted)
            {
                return true;
            }
        }
        foreach (UserTypeInfo baseRecord in baseRecords)
        {
            if (baseRecord != this && baseRecord.IsOrDerivesFrom(typeName, typeArgumentCount, depth + 1))
            {
                return true;
            }
        }
        return false;
    }

    private bool TakesOwnType(string line)
    {
        int openParen = line.IndexOf('(', System.Math.Max(0, line.IndexOf("operator", System.StringComparison.Ordinal) + 1));
        if (openParen == -1)
        {
            return false;
        }
        int closeParen = line.LastIndexOf(')');
        if (closeParen <= openParen)
        {
            return false;
        }
        string parameters = line.Substring(openParen + 1, closeParen - openParen - 1);
        return ConversionHelperMethods.IndexOfWordOutsideLiterals(parameters, Name, 0, true) > -1 && parameters.IndexOf(',') == -1;
    }
}
