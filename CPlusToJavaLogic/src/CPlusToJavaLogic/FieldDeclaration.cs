using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// The specifiers of a declaration: the declared name and the storage keywords before it.
	/// </summary>
	internal sealed class DeclarationSpecifiers
	{
		/// <summary>
		/// Reads the declaration text: the name is the identifier at IdentifierIndex (or the last
		/// identifier before BeforeIdentifierIndex/the end when that is not valid); the text before
		/// it holds the specifiers.
		/// </summary>
		public DeclarationSpecifiers(string Declaration, bool IsField, bool IsConstructor, bool IsMethod, int BeforeIdentifierIndex, int IdentifierIndex, bool IsConstant, bool IsFinal, bool IsStatic)
		{
			string text = Declaration ?? "";
			string name = "";
			int nameStart = -1;
			if (IdentifierIndex >= 0 && IdentifierIndex < text.Length && (char.IsLetter(text[IdentifierIndex]) || text[IdentifierIndex] == '_'))
			{
				nameStart = IdentifierIndex;
			}
			else
			{
				int end = BeforeIdentifierIndex >= 0 && BeforeIdentifierIndex < text.Length ? BeforeIdentifierIndex + 1 : text.Length;
				int paren = text.IndexOf('(');
				if (paren > -1 && paren < end)
				{
					end = paren;
				}
				int i = end - 1;
				while (i >= 0 && !(char.IsLetterOrDigit(text[i]) || text[i] == '_'))
				{
					i--;
				}
				int wordEnd = i + 1;
				while (i >= 0 && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
				{
					i--;
				}
				nameStart = wordEnd > i + 1 ? i + 1 : -1;
			}
			if (nameStart > -1)
			{
				int nameEnd = nameStart;
				while (nameEnd < text.Length && (char.IsLetterOrDigit(text[nameEnd]) || text[nameEnd] == '_'))
				{
					nameEnd++;
				}
				name = text.Substring(nameStart, nameEnd - nameStart);
			}
			string before = nameStart > 0 ? text.Substring(0, nameStart) : "";
			_name = name;
			_specifiers = before.Trim();
			_isStatic = IsStatic || MemberReferences.IndexOfWord(before, "static", 0) > -1;
			_isConstant = IsConstant || MemberReferences.IndexOfWord(before, "constexpr", 0) > -1;
			_isFinal = IsFinal || _isConstant || MemberReferences.IndexOfWord(before, "const", 0) > -1;
			_isConstructor = IsConstructor;
		}

		public DeclarationSpecifiers(string Name, bool IsStatic)
		{
			_name = Name ?? "";
			_specifiers = IsStatic ? "static" : "";
			_isStatic = IsStatic;
		}

		public string _name { get; }
		public string _specifiers { get; }
		public bool _isStatic { get; }
		public bool _isConstant { get; }
		public bool _isFinal { get; }
		public bool _isConstructor { get; }
		public bool HasStaticSpecifier => _isStatic;
	}

	/// <summary>A field (or global variable) declared in the code and the name it gets.</summary>
	internal sealed class FieldDeclaration
	{
		public FieldDeclaration(string Name, string ClassName, string QualifiedClassName, bool IsConstant, bool IsFinal, bool IsStatic, int DeclarationStart, int DeclarationEnd, IReadOnlyList<TypeParameterInfo> TypeParameters, bool IsArray, string TypeName, string ConvertedTypeName, string Initializer, bool IsPointer, bool PreserveName, bool IsReference, bool IsPublic, UserDefinedTypeKind TypeKind, NameConflict Conflict, string FinalName, bool NameIsReused, bool IsEnumConstant, bool IsBitField)
		{
			_qualifiersAndSpecifiers = new DeclarationSpecifiers(Name, IsStatic);
			_className = ClassName ?? "";
			_qualifiedClassName = QualifiedClassName ?? "";
			_isConstant = IsConstant;
			_isFinal = IsFinal;
			_declarationStart = DeclarationStart;
			_declarationEnd = DeclarationEnd;
			_typeParameters = TypeParameters;
			_isArray = IsArray;
			_typeName = TypeName ?? "";
			_convertedTypeName = ConvertedTypeName ?? "";
			_initializer = Initializer ?? "";
			_isPointer = IsPointer;
			_preserveName = PreserveName;
			_isReference = IsReference;
			_isPublic = IsPublic;
			_typeKind = TypeKind;
			_conflict = Conflict;
			_finalName = string.IsNullOrEmpty(FinalName) ? (Name ?? "") : FinalName;
			_nameIsReused = NameIsReused;
			_isEnumConstant = IsEnumConstant;
			_isBitField = IsBitField;
		}

		public DeclarationSpecifiers _qualifiersAndSpecifiers { get; }
		public string _className { get; }
		public string _qualifiedClassName { get; }
		public bool _isConstant { get; }
		public bool _isFinal { get; }
		public int _declarationStart { get; }
		public int _declarationEnd { get; }
		public IReadOnlyList<TypeParameterInfo> _typeParameters { get; }
		public bool _isArray { get; }
		public string _typeName { get; }
		public string _convertedTypeName { get; }
		public string _initializer { get; }
		public bool _isPointer { get; }
		public bool _preserveName { get; }
		public bool _isReference { get; }
		public bool _isPublic { get; }
		public UserDefinedTypeKind _typeKind { get; }
		public NameConflict _conflict { get; }
		public string _finalName { get; }
		public bool _nameIsReused { get; }
		public bool _isEnumConstant { get; }
		public bool _isBitField { get; }
		public bool HasStaticSpecifier => _qualifiersAndSpecifiers._isStatic;

		/// <summary>A copy for a derived class, with the base's type parameters substituted.</summary>
		public FieldDeclaration InheritedBy(string ClassName, string QualifiedClassName, IReadOnlyDictionary<string, string> Substitutions)
		{
			return new FieldDeclaration(_qualifiersAndSpecifiers._name, ClassName, QualifiedClassName, _isConstant, _isFinal, _qualifiersAndSpecifiers._isStatic, _declarationStart, _declarationEnd, _typeParameters, _isArray, MemberReferences.Substitute(_typeName, Substitutions), MemberReferences.Substitute(_convertedTypeName, Substitutions), _initializer, _isPointer, _preserveName, _isReference, _isPublic, _typeKind, _conflict, _finalName, _nameIsReused, _isEnumConstant, _isBitField);
		}

		/// <summary>Renames the unqualified references to this field inside its class.</summary>
		public void ConvertFieldReferences(ref string ProgramText, string ContainingClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			MemberReferences.RenameUnqualified(ref ProgramText, _qualifiersAndSpecifiers._name, _finalName, MemberReferences.Usage.Variable);
		}

		/// <summary>Renames the references a nested class makes to this field of its outer class.</summary>
		public void ConvertOuterClassFieldReferences(ref string ProgramText, string OuterClassName, string ClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			// A field the nested class declares itself hides the outer one.
			foreach (FieldDeclaration own in ClassMembers.Instance.GetFields(ConversionContext.Instance.QualifiedClassName))
			{
				if (own._qualifiersAndSpecifiers._name == _qualifiersAndSpecifiers._name)
				{
					return;
				}
			}
			MemberReferences.RenameUnqualified(ref ProgramText, _qualifiersAndSpecifiers._name, _finalName, MemberReferences.Usage.Variable);
		}

		/// <summary>
		/// True when the member named at MemberIndex (after a qualifier and ".") is this field; the
		/// name is then converted and MemberIndex moved past it.
		/// </summary>
		public bool ConvertQualifiedReference(ref string ProgramText, ref int MemberIndex, string ContainingClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			return MemberReferences.RenameAt(ref ProgramText, ref MemberIndex, _qualifiersAndSpecifiers._name, _finalName, MemberReferences.Usage.Variable);
		}
	}

	/// <summary>Joins a new declaration with what was registered for the same member before.</summary>
	internal static class DeclarationMerger
	{
		/// <summary>
		/// A field declared again (a static member defined outside its class, or a header read
		/// twice) replaces the earlier entry, so each field is registered once.
		/// </summary>
		public static void MergeField(FieldDeclaration Field, Dictionary<string, List<FieldDeclaration>> FieldsByClass, string AlternateName)
		{
			if (FieldsByClass.TryGetValue(Field._qualifiedClassName, out List<FieldDeclaration> fields))
			{
				string name = AlternateName.Length > 0 ? AlternateName : Field._qualifiersAndSpecifiers._name;
				fields.RemoveAll(existing => existing._qualifiersAndSpecifiers._name == name);
			}
		}

		/// <summary>
		/// A constructor defined after its declaration replaces the declaration when both have the
		/// same parameter count, so each constructor is registered once.
		/// </summary>
		public static void MergeConstructor(ClassConstructorDeclaration Constructor, Dictionary<string, List<ClassConstructorDeclaration>> ConstructorsByClass)
		{
			string className = ConversionContext.Instance.QualifiedClassName;
			if (ConstructorsByClass.TryGetValue(className, out List<ClassConstructorDeclaration> constructors))
			{
				int count = Constructor.TypeParameterList == null ? -1 : Constructor.TypeParameterList.Count;
				constructors.RemoveAll(existing => (existing.TypeParameterList == null ? -1 : existing.TypeParameterList.Count) == count && existing._qualifiersAndSpecifiers._name == Constructor._qualifiersAndSpecifiers._name);
			}
		}
	}
}
