using System.Collections.Generic;
using System.Text;
using MessageId = Convert_Program_Status.Conversion_Result_Codes_Enum;

/// <summary>
/// What the passes know about the code being converted: the current package, namespace and type,
/// and the types and enum constants found by the analysis passes. The static members report
/// conversion messages through MessageLogger.
/// </summary>
internal sealed class ConversionContext
{
    public static ConversionContext Instance { get; } = new ConversionContext();

    public static ConversionContext Current => Instance;

    private static readonly HashSet<string> fundamentalTypes = new HashSet<string>
    {
        "bool", "char", "wchar_t", "char8_t", "char16_t", "char32_t", "short", "int", "long", "float", "double",
        "signed", "unsigned", "void", "size_t", "int8_t", "int16_t", "int32_t", "int64_t",
        "uint8_t", "uint16_t", "uint32_t", "uint64_t"
    };

    private ConversionContext()
    {
    }

    /// <summary>
    /// The package of the code being read (its open namespaces), or "" when there is none. This
    /// and the three below follow the shared scope tracker (ScopeTracker.Instance).
    /// </summary>
    public string PackageName => ScopeTracker.Instance.CurrentPackage;

    public string CurrentNamespace => ScopeTracker.Instance.GetInnermostNamespace();

    /// <summary>
    /// The type being read, nested types joined with '.'.
    /// </summary>
    public string CurrentTypeName => ScopeTracker.Instance.NestedTypeName;

    /// <summary>
    /// The type being read, qualified with its package ("" outside types).
    /// </summary>
    public string QualifiedClassName => ScopeTracker.Instance.OpenTypeCount == 0 ? "" : ScopeTracker.Instance.ScopeQualifier;

    /// <summary>
    /// Lines handled since the last Reset.
    /// </summary>
    public static int LinesProcessed { get; private set; }

    public string GetCurrentTypeName() => CurrentTypeName;

    /// <summary>
    /// A type the analysis passes registered in ClassMembers, with the
    /// operators its members overload and, for a function pointer type, its signature.
    /// </summary>
    public bool TryGetType(string name, int typeArgumentCount, out DeclaredType declaredType)
    {
        declaredType = null;
        UserTypeInfo type = ClassMembers.Instance.GetUserType(name, typeArgumentCount);
        if (type == null || type.TypeParameterCount != typeArgumentCount)
        {
            return false;
        }
        declaredType = new DeclaredType(name, name, typeArgumentCount, type.Kind);
        foreach (UserTypeInfo.MemberInfo member in type.Members)
        {
            if (member.IsMethod && member.Name.Replace(" ", "") == "operator()")
            {
                declaredType.HasCallOperator = true;
            }
            else if (member.IsMethod && CPlusToJavaLogic.CPlusCodeAnalysis.IsIndexerOperator(member.Declaration))
            {
                // Its uses call the method its declaration becomes: "r[i]" is "r.get(i)".
                declaredType.AddIndexer(new IndexerInfo("this", type.IndexerDeclaration.TrimEnd('&', ' ')));
            }
            else if (member.IsMethod && member.Name.StartsWith("operator") && OperatorMethods.FromMemberName(member.Name, member.MaxArguments) is OperatorOverload overload)
            {
                declaredType.AddOperatorOverload(overload);
            }
        }
        if (type.DelegateDeclaration.Length > 0)
        {
            string declaration = type.DelegateDeclaration.TrimEnd(';', ' ');
            declaredType.FunctionPointerReturnsVoid = declaration.Replace("typedef ", "").TrimStart().StartsWith("void ");
            declaredType.FunctionPointerParameters = Brackets.GetContents(declaration, Brackets.FindOpening(declaration, declaration.Length - 1));
        }
        return true;
    }

    /// <summary>
    /// The kind of a type found by the analysis passes; C++ built-in types are
    /// fundamental.
    /// </summary>
    public ClassType GetClassType(string name)
    {
        if (ClassMembers.Instance.GetUserType(name, -1) is UserTypeInfo type)
        {
            return type.Kind;
        }
        return fundamentalTypes.Contains(name) ? ClassType.FundamentalType : default;
    }

    /// <summary>
    /// True for an enum constant, named plainly or qualified by its enum ("Color.Red"), found by
    /// the analysis passes.
    /// </summary>
    public bool IsEnumConstant(string name)
    {
        string qualified = name.Replace("::", ".");
        int dot = qualified.LastIndexOf('.');
        foreach (UserTypeInfo type in ClassMembers.Instance.AllTypes)
        {
            if (type.Kind == UserDefinedTypeKind.EnumType && type.HasMember(qualified.Substring(dot + 1)) && (dot == -1 || type.Name == qualified.Substring(0, dot) || type.QualifiedName == qualified.Substring(0, dot)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forgets everything learned from the previous file.
    /// </summary>
    public void Reset()
    {
        LinesProcessed = 0;
    }

    public static void UpdateProgress()
    {
        LinesProcessed++;
    }

    public static void AddFlag(MessageId messageId) => MessageLogger.Log(messageId);

    public static void FinishUpLine(StringBuilder output) => MessageLogger.WritePendingNotes(output);

    public static void AppendNote(StringBuilder output, MessageId messageId) => MessageLogger.LogAndWrite(output, messageId);

    /// <summary>
    /// Inserts the comment line of one message into lines at index.
    /// </summary>
    public static void InsertNote(List<string> lines, int index, MessageId messageId)
    {
        lines.Insert(index, Convert_Program_Status.GetNoteLine(messageId, ""));
    }
}
