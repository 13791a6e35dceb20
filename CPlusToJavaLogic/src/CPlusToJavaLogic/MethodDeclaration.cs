using System.Collections.Generic;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// A function, method or enum method declared in the code, with the name it gets in the
	/// converted code; it renames the references to it.
	/// </summary>
	internal sealed class MethodDeclaration
	{
		public MethodDeclaration(string Name, bool IsMember, string ClassName, string QualifiedClassName, bool IsOperator, bool IsVirtual, string ReturnType, bool IsStatic, bool IsConst, bool IsInline, UserDefinedTypeKind ReturnTypeKind, int DeclarationIndex, bool IsTemplate, string Parameters, string TemplateParameters, int ParameterCount, bool PreserveName, NameConflict Conflict, string FinalName)
		{
			_name = Name ?? "";
			_isMember = IsMember;
			_className = ClassName ?? "";
			_qualifiedClassName = QualifiedClassName ?? "";
			_isOperator = IsOperator;
			_isVirtual = IsVirtual;
			_returnType = ReturnType ?? "";
			_isStatic = IsStatic;
			_isConst = IsConst;
			_isInline = IsInline;
			_returnTypeKind = ReturnTypeKind;
			_declarationIndex = DeclarationIndex;
			_isTemplate = IsTemplate;
			_parameters = Parameters ?? "";
			_templateParameters = TemplateParameters ?? "";
			_parameterCount = ParameterCount;
			_preserveName = PreserveName;
			_conflict = Conflict;
			_finalName = string.IsNullOrEmpty(FinalName) ? _name : FinalName;
		}

		public string _name { get; }
		public bool _isMember { get; }
		public string _className { get; }
		public string _qualifiedClassName { get; }
		public bool _isOperator { get; }
		public bool _isVirtual { get; }
		public string _returnType { get; }
		public bool _isStatic { get; }
		public bool _isConst { get; }
		public bool _isInline { get; }
		public UserDefinedTypeKind _returnTypeKind { get; }
		public int _declarationIndex { get; }
		public bool _isTemplate { get; }
		public string _parameters { get; }
		public string _templateParameters { get; }
		/// <summary>The number of parameters (-1 when not known).</summary>
		public int _parameterCount { get; }
		public bool _preserveName { get; }
		public NameConflict _conflict { get; }
		/// <summary>The name used in the converted code.</summary>
		public string _finalName { get; }
		/// <summary>Set when another function of the same name was registered (an overload).</summary>
		public bool _isOverloaded { get; set; }

		/// <summary>The specifiers of the method (its name and whether it is static).</summary>
		public DeclarationSpecifiers Specifiers => new DeclarationSpecifiers(_name, _isStatic);

		public bool AcceptsArgumentCount(int ArgumentCount)
		{
			if (_parameterCount < 0)
			{
				if (_parameters.Trim().Length == 0)
				{
					return true;
				}
				int total = TypeArgumentUtilities.SplitTypeArguments("<" + _parameters + ">").Count;
				int required = 0;
				foreach (string parameter in TypeArgumentUtilities.SplitTypeArguments("<" + _parameters + ">"))
				{
					if (parameter.IndexOf('=') == -1)
					{
						required++;
					}
				}
				return ArgumentCount >= required && ArgumentCount <= total;
			}
			return ArgumentCount == _parameterCount;
		}

		/// <summary>A copy for a derived class, with the base's type parameters substituted.</summary>
		public MethodDeclaration InheritedBy(string ClassName, string QualifiedClassName, IReadOnlyDictionary<string, string> Substitutions)
		{
			return new MethodDeclaration(_name, _isMember, ClassName, QualifiedClassName, _isOperator, _isVirtual, MemberReferences.Substitute(_returnType, Substitutions), _isStatic, _isConst, _isInline, _returnTypeKind, _declarationIndex, _isTemplate, MemberReferences.Substitute(_parameters, Substitutions), _templateParameters, _parameterCount, _preserveName, _conflict, _finalName);
		}

		/// <summary>Renames calls to this global function anywhere in the code.</summary>
		public void ConvertGlobalFunctionReferences(ref string ProgramText, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			MemberReferences.RenameUnqualified(ref ProgramText, _name, _finalName, MemberReferences.Usage.Call);
		}

		/// <summary>Renames the unqualified calls to this method inside its own class.</summary>
		public void ConvertMethodReferences(ref string ProgramText, string ContainingClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			MemberReferences.RenameUnqualified(ref ProgramText, _name, _finalName, MemberReferences.Usage.Call);
		}

		/// <summary>Renames the calls made from a nested class to this method of its outer class.</summary>
		public void ConvertOuterClassMethodReferences(ref string ProgramText, string OuterClassName, string ClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			// A method the nested class declares itself hides the outer one.
			foreach (MethodDeclaration own in ClassMembers.Instance.GetMethods(ConversionContext.Instance.QualifiedClassName))
			{
				if (own._name == _name)
				{
					return;
				}
			}
			MemberReferences.RenameUnqualified(ref ProgramText, _name, _finalName, MemberReferences.Usage.Call);
		}

		/// <summary>
		/// True when the member named at MemberIndex (after a qualifier and ".") is a call to this
		/// method; the name is then converted and MemberIndex moved past it.
		/// </summary>
		public bool ConvertQualifiedCall(ref string ProgramText, ref int MemberIndex, string ContainingClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			return MemberReferences.RenameAt(ref ProgramText, ref MemberIndex, _name, _finalName, MemberReferences.Usage.Call);
		}
	}

	/// <summary>Marks functions that share a name with one registered earlier.</summary>
	internal static class OverloadTracker
	{
		public static void MarkOverloaded(string Name, List<MethodDeclaration> Functions)
		{
			foreach (MethodDeclaration function in Functions)
			{
				if (function._name == Name)
				{
					function._isOverloaded = true;
				}
			}
		}
	}

	/// <summary>Operations on the registered member lists.</summary>
	internal static class MemberLists
	{
		/// <summary>Keeps the first Count entries (drops what a discarded analysis added after them).</summary>
		public static void Trim<T>(int Count, List<T> Items)
		{
			if (Count >= 0 && Count < Items.Count)
			{
				Items.RemoveRange(Count, Items.Count - Count);
			}
		}
	}
}
