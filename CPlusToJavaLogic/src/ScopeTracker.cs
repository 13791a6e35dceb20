using System.Collections.Generic;

/// <summary>The kind of an open type scope.</summary>
public enum TypeScopeKind
{
    ClassType,
    EnumType,
    FunctionType
}

/// <summary>
/// Tracks where the reader is in the code: the open namespaces, the open types (with their
/// template parameters and bases) and the template parameters of the member being read. The
/// shared instance is Instance; a copy (Snapshot) can be kept and restored (RestoreSavedScope), so each branch of
/// a conditional block starts from the same scope.
/// </summary>
public sealed class ScopeTracker
{
    private sealed class TypeScope
    {
        public string Name;
        public List<string> TemplateParameters;
        public TypeScopeKind Kind;
        public bool IsClass;
        public bool IsStruct;
        public List<BaseTypeReference> BaseTypes;
        public bool ExplicitAccess;
    }

    private List<string> namespaces = new List<string>();
    private List<TypeScope> types = new List<TypeScope>();
    private List<string> memberTemplateParameters = new List<string>();

    /// <summary>The shared scope of the code being read.</summary>
    public static ScopeTracker Instance { get; private set; } = new ScopeTracker();

    /// <summary>A copy of this scope, to be restored later by RestoreSavedScope.</summary>
    public ScopeTracker Snapshot
    {
        get
        {
            ScopeTracker copy = new ScopeTracker();
            copy.namespaces = new List<string>(namespaces);
            foreach (TypeScope type in types)
            {
                copy.types.Add(new TypeScope
                {
                    Name = type.Name,
                    TemplateParameters = type.TemplateParameters == null ? null : new List<string>(type.TemplateParameters),
                    Kind = type.Kind,
                    IsClass = type.IsClass,
                    IsStruct = type.IsStruct,
                    BaseTypes = type.BaseTypes == null ? null : new List<BaseTypeReference>(type.BaseTypes),
                    ExplicitAccess = type.ExplicitAccess
                });
            }
            copy.memberTemplateParameters = new List<string>(memberTemplateParameters);
            return copy;
        }
    }

    /// <summary>
    /// Makes the shared scope a copy of the one saved on top of the stack (the scope at the
    /// "#if"), so an "#else" or "#elif" branch starts where the "#if" branch started.
    /// </summary>
    public static void RestoreSavedScope(Stack<ScopeTracker> savedScopes)
    {
        if (savedScopes != null && savedScopes.Count > 0 && savedScopes.Peek() != null)
        {
            Instance = savedScopes.Peek().Snapshot;
        }
    }

    /// <summary>Starts a new pass: no namespace, type or member template is open.</summary>
    public void BeginPass(bool clearNamespaces)
    {
        types.Clear();
        memberTemplateParameters.Clear();
        if (clearNamespaces)
        {
            namespaces.Clear();
        }
    }

    /// <summary>Ends the current member: its template parameters no longer apply.</summary>
    public void ClearMemberTemplateParameters()
    {
        memberTemplateParameters.Clear();
    }

    /// <summary>Attaches the template parameters just read to the member that follows.</summary>
    public void SetMemberTemplateParameters(List<string> templateParameters)
    {
        memberTemplateParameters.Clear();
        if (templateParameters != null)
        {
            memberTemplateParameters.AddRange(templateParameters);
        }
    }

    /// <summary>True when the current member or any open type has template parameters.</summary>
    public bool HasTemplateParametersInScope
    {
        get
        {
            if (memberTemplateParameters.Count > 0)
            {
                return true;
            }
            foreach (TypeScope type in types)
            {
                if (type.TemplateParameters != null && type.TemplateParameters.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The number of template parameters of the current type (0 outside types).</summary>
    public int CurrentTypeTemplateParameterCount
    {
        get
        {
            TypeScope current = Current;
            return current == null || current.TemplateParameters == null ? 0 : current.TemplateParameters.Count;
        }
    }

    /// <summary>The template parameters of the current type (empty outside types).</summary>
    public IReadOnlyList<string> CurrentTypeTemplateParameters
    {
        get
        {
            TypeScope current = Current;
            return current == null || current.TemplateParameters == null ? new List<string>() : current.TemplateParameters;
        }
    }

    /// <summary>The template parameters in scope: those of the open types and of the member.</summary>
    public IReadOnlyList<string> TemplateParametersInScope
    {
        get
        {
            List<string> result = new List<string>();
            foreach (TypeScope type in types)
            {
                if (type.TemplateParameters != null)
                {
                    result.AddRange(type.TemplateParameters);
                }
            }
            result.AddRange(memberTemplateParameters);
            return result;
        }
    }

    /// <summary>
    /// True when the access of what is declared now was written explicitly (an access label was
    /// met in the current type); set by the reader of access labels.
    /// </summary>
    public bool HasExplicitAccess
    {
        get => Current != null && Current.ExplicitAccess;
        set
        {
            if (Current != null)
            {
                Current.ExplicitAccess = value;
            }
        }
    }

    /// <summary>How many types are open around the current line (0 at namespace level).</summary>
    public int OpenTypeCount => types.Count;

    /// <summary>Enters a type.</summary>
    public void EnterType(string typeName, List<string> templateParameters, TypeScopeKind kind, bool isClass, bool isStruct, List<BaseTypeReference> baseTypes)
    {
        types.Add(new TypeScope
        {
            Name = typeName ?? "",
            TemplateParameters = templateParameters == null ? null : new List<string>(templateParameters),
            Kind = kind,
            IsClass = isClass,
            IsStruct = isStruct,
            BaseTypes = baseTypes
        });
    }

    /// <summary>Sets the base types of the current type.</summary>
    public void SetCurrentBaseTypes(List<BaseTypeReference> baseTypes)
    {
        TypeScope current = Current;
        if (current != null)
        {
            current.BaseTypes = baseTypes;
        }
    }

    /// <summary>The base types of the current type (empty outside types).</summary>
    public IReadOnlyList<BaseTypeReference> CurrentBaseTypes
    {
        get
        {
            TypeScope current = Current;
            return current == null || current.BaseTypes == null ? new List<BaseTypeReference>() : current.BaseTypes;
        }
    }

    /// <summary>Leaves the current type.</summary>
    public void LeaveType()
    {
        if (types.Count > 0)
        {
            types.RemoveAt(types.Count - 1);
        }
    }

    /// <summary>How many namespaces are open.</summary>
    public int OpenNamespaceCount => namespaces.Count;

    /// <summary>Enters a namespace (an unnamed namespace counts too, with an empty name).</summary>
    public void EnterNamespace(string namespaceName)
    {
        namespaces.Add(namespaceName ?? "");
    }

    /// <summary>Leaves the innermost namespace.</summary>
    public void LeaveNamespace()
    {
        if (namespaces.Count > 0)
        {
            namespaces.RemoveAt(namespaces.Count - 1);
        }
    }

    /// <summary>The simple name of the current type ("" at namespace level).</summary>
    public string GetInnermostTypeName()
    {
        TypeScope current = Current;
        return current == null ? "" : current.Name;
    }

    /// <summary>The open namespaces as a dotted package name ("A::B" parts become "A.B").</summary>
    public string NamespacePath
    {
        get
        {
            List<string> parts = new List<string>();
            foreach (string name in namespaces)
            {
                if (name.Length > 0)
                {
                    parts.Add(name.Replace("::", "."));
                }
            }
            return string.Join(".", parts);
        }
    }

    /// <summary>The open types as a dotted name ("Outer.Inner"), without the namespace.</summary>
    public string NestedTypeName
    {
        get
        {
            List<string> parts = new List<string>();
            foreach (TypeScope type in types)
            {
                parts.Add(type.Name);
            }
            return string.Join(".", parts);
        }
    }

    /// <summary>The name of the innermost open namespace ("" when none is open).</summary>
    public string GetInnermostNamespace()
    {
        return namespaces.Count == 0 ? "" : namespaces[namespaces.Count - 1];
    }

    /// <summary>The namespace (package) that members declared here belong to.</summary>
    public string CurrentPackage => NamespacePath;

    /// <summary>
    /// The qualifier of the current position: namespace and open types, dotted ("ns.Outer").
    /// Names declared here are qualified with it.
    /// </summary>
    public string ScopeQualifier
    {
        get
        {
            string namespacePart = NamespacePath;
            string typePart = NestedTypeName;
            if (namespacePart.Length == 0)
            {
                return typePart;
            }
            if (typePart.Length == 0)
            {
                return namespacePart;
            }
            return namespacePart + "." + typePart;
        }
    }

    private TypeScope Current => types.Count == 0 ? null : types[types.Count - 1];
}
