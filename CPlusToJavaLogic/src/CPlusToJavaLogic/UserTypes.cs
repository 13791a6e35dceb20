using System.Collections.Generic;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// The registry of the types declared in the code (classes, structs, unions, enums and
	/// delegates) and of their members (methods, fields, constructors, global functions). Types are
	/// keyed by their dotted qualified name; a name may have one entry per type parameter count.
	/// ClassMembers is the one instance (Instance).
	/// </summary>
	internal abstract class UserTypes
	{
		private readonly Dictionary<string, List<UserTypeInfo>> _types = new Dictionary<string, List<UserTypeInfo>>();
		private readonly List<UserTypeInfo> _allTypes = new List<UserTypeInfo>();
		private readonly Dictionary<string, List<string>> _baseNamesByType = new Dictionary<string, List<string>>();
		private UserTypeInfo _pendingEnum;

		protected readonly Dictionary<string, List<MethodDeclaration>> _methodsByClass = new Dictionary<string, List<MethodDeclaration>>();
		protected readonly Dictionary<string, List<FieldDeclaration>> _fieldsByClass = new Dictionary<string, List<FieldDeclaration>>();
		protected readonly Dictionary<string, List<ClassConstructorDeclaration>> _constructorsByClass = new Dictionary<string, List<ClassConstructorDeclaration>>();
		protected readonly List<MethodDeclaration> _globalFunctions = new List<MethodDeclaration>();

		/// <summary>Forgets every registered type and member (before an unrelated conversion).</summary>
		public void Clear()
		{
			_types.Clear();
			_allTypes.Clear();
			_baseNamesByType.Clear();
			_pendingEnum = null;
			_methodsByClass.Clear();
			_fieldsByClass.Clear();
			_constructorsByClass.Clear();
			_globalFunctions.Clear();
		}

		public IReadOnlyList<UserTypeInfo> AllTypes => _allTypes;

		/// <summary>
		/// Registers a type once per qualified name and type parameter count; registering it again
		/// adds the base types if it had none and returns the existing record.
		/// </summary>
		public UserTypeInfo AddUserType(string Name, string QualifiedName, int TypeParameterCount, UserDefinedTypeKind Kind, List<BaseTypeReference> BaseTypes)
		{
			string key = Normalize(string.IsNullOrEmpty(QualifiedName) ? Name : QualifiedName);
			UserTypeInfo existing = FindUserType(key, TypeParameterCount);
			if (existing != null && existing.TypeParameterCount == TypeParameterCount)
			{
				existing.SetBaseTypes(BaseTypes);
				return existing;
			}
			IReadOnlyList<string> typeParameters = null;
			if (Name == ScopeTracker.Instance.GetInnermostTypeName())
			{
				typeParameters = ScopeTracker.Instance.CurrentTypeTemplateParameters;
			}
			UserTypeInfo info = new UserTypeInfo(Name, key, TypeParameterCount, Kind, BaseTypes, typeParameters);
			if (!_types.TryGetValue(key, out List<UserTypeInfo> variants))
			{
				variants = new List<UserTypeInfo>();
				_types.Add(key, variants);
			}
			variants.Add(info);
			_allTypes.Add(info);
			return info;
		}

		public bool UserTypeExists(string QualifiedName, int TypeParameterCount)
		{
			return FindUserType(QualifiedName, TypeParameterCount) != null;
		}

		/// <summary>
		/// The type registered under exactly this qualified name ("::" or "." separated). With a
		/// negative count, or when no entry has that count, the first entry is returned.
		/// </summary>
		public UserTypeInfo FindUserType(string QualifiedName, int TypeParameterCount)
		{
			if (string.IsNullOrEmpty(QualifiedName))
			{
				return null;
			}
			if (_types.TryGetValue(Normalize(QualifiedName), out List<UserTypeInfo> variants) && variants.Count > 0)
			{
				foreach (UserTypeInfo variant in variants)
				{
					if (variant.TypeParameterCount == TypeParameterCount)
					{
						return variant;
					}
				}
				return variants[0];
			}
			return null;
		}

		/// <summary>
		/// Resolves a type name as written at the current position: the name itself, then the name
		/// inside each enclosing scope (innermost first), then any type whose qualified name ends
		/// with it.
		/// </summary>
		public UserTypeInfo GetUserType(string TypeName, int TypeParameterCount)
		{
			if (string.IsNullOrEmpty(TypeName))
			{
				return null;
			}
			string name = Normalize(TypeName);
			int angle = name.IndexOf('<');
			if (angle > 0)
			{
				if (TypeParameterCount < 0)
				{
					TypeParameterCount = TypeArgumentUtilities.CountTypeArguments(name.Substring(angle));
				}
				name = name.Substring(0, angle).Trim();
			}
			string scope = ScopeTracker.Instance.ScopeQualifier;
			while (true)
			{
				UserTypeInfo found = FindUserType(scope.Length > 0 ? scope + "." + name : name, TypeParameterCount);
				if (found != null)
				{
					return found;
				}
				if (scope.Length == 0)
				{
					break;
				}
				int dot = scope.LastIndexOf('.');
				scope = dot > -1 ? scope.Substring(0, dot) : "";
			}
			UserTypeInfo partial = null;
			foreach (UserTypeInfo type in _allTypes)
			{
				if (type.QualifiedName.EndsWith("." + name))
				{
					if (TypeParameterCount < 0 || type.TypeParameterCount == TypeParameterCount)
					{
						return type;
					}
					partial ??= type;
				}
			}
			return partial;
		}

		public bool GlobalFunctionExists(string Name)
		{
			foreach (MethodDeclaration function in _globalFunctions)
			{
				if (function._name == Name)
				{
					return true;
				}
			}
			return false;
		}

		public IReadOnlyList<MethodDeclaration> GetMethods(string QualifiedClassName)
		{
			return _methodsByClass.TryGetValue(QualifiedClassName, out List<MethodDeclaration> methods) ? methods : new List<MethodDeclaration>();
		}

		public IReadOnlyList<FieldDeclaration> GetFields(string QualifiedClassName)
		{
			return _fieldsByClass.TryGetValue(QualifiedClassName, out List<FieldDeclaration> fields) ? fields : new List<FieldDeclaration>();
		}

		public IReadOnlyList<ClassConstructorDeclaration> GetConstructors(string QualifiedClassName)
		{
			return _constructorsByClass.TryGetValue(QualifiedClassName, out List<ClassConstructorDeclaration> constructors) ? constructors : new List<ClassConstructorDeclaration>();
		}

		public IReadOnlyList<MethodDeclaration> GlobalFunctions => _globalFunctions;

		/// <summary>A friend declaration ("friend class X;") inside the current type.</summary>
		public void AddFriendDeclaration(string line)
		{
			string text = line.Trim().TrimEnd(';').Trim();
			if (text.StartsWith("friend "))
			{
				text = text.Substring("friend ".Length).Trim();
			}
			foreach (string keyword in new[] { "class ", "struct ", "union " })
			{
				if (text.StartsWith(keyword))
				{
					text = text.Substring(keyword.Length).Trim();
					break;
				}
			}
			UserTypeInfo owner = CurrentType;
			if (owner != null && text.Length > 0)
			{
				owner.AddFriend(Normalize(text));
			}
		}

		/// <summary>Records that a type names another as its base.</summary>
		public void AddBaseName(string TypeName, string BaseName)
		{
			if (string.IsNullOrEmpty(TypeName) || string.IsNullOrEmpty(BaseName))
			{
				return;
			}
			if (!_baseNamesByType.TryGetValue(TypeName, out List<string> bases))
			{
				bases = new List<string>();
				_baseNamesByType.Add(TypeName, bases);
			}
			if (!bases.Contains(BaseName))
			{
				bases.Add(BaseName);
			}
		}

		/// <summary>The base names recorded for a type (by AddBaseName).</summary>
		public IReadOnlyList<string> GetBaseNames(string TypeName)
		{
			return _baseNamesByType.TryGetValue(TypeName, out List<string> bases) ? bases : new List<string>();
		}

		public void RegisterUserType(string Name, string QualifiedName, UserDefinedTypeKind Kind, List<BaseTypeReference> BaseTypes)
		{
			RegisterUserType(Name, QualifiedName, 0, Kind, BaseTypes);
		}

		public void RegisterUserType(string Name, string QualifiedName, int TypeParameterCount, UserDefinedTypeKind Kind, List<BaseTypeReference> BaseTypes)
		{
			UserTypeInfo info = AddUserType(Name, QualifiedName, TypeParameterCount, Kind, BaseTypes);
			// An enum opens no type scope, so the record just made is what the next CurrentType means.
			_pendingEnum = Kind == UserDefinedTypeKind.EnumType ? info : null;
		}

		/// <summary>True when the type is, or derives from, the named type.</summary>
		public bool DerivesFrom(UserTypeInfo Type, string BaseName, int TypeArgumentCount)
		{
			if (Type == null)
			{
				return false;
			}
			if (Type.IsOrDerivesFrom(BaseName, TypeArgumentCount))
			{
				return true;
			}
			foreach (string recorded in GetBaseNames(Type.Name))
			{
				if (recorded == BaseName)
				{
					return true;
				}
				UserTypeInfo baseType = GetUserType(recorded, -1);
				if (baseType != null && baseType != Type && baseType.IsOrDerivesFrom(BaseName, TypeArgumentCount))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the methods and fields registered for a base type to the derived type, replacing
		/// the base's type parameters with the type arguments it was named with. Members the
		/// derived type declares itself are kept.
		/// </summary>
		public void InheritBaseMembers(string BaseQualifiedName, IReadOnlyList<string> TypeParameters, IReadOnlyList<string> TypeArguments, string DerivedName, int DerivedTypeParameterCount, string DerivedTypePath, string NamespaceName, InheritanceKind Inheritance)
		{
			string derivedPath = string.IsNullOrEmpty(DerivedTypePath) ? DerivedName : DerivedTypePath;
			string derivedKey = string.IsNullOrEmpty(NamespaceName) ? derivedPath : NamespaceName + "." + derivedPath;
			Dictionary<string, string> substitutions = new Dictionary<string, string>();
			if (TypeParameters != null && TypeArguments != null)
			{
				for (int i = 0; i < TypeParameters.Count && i < TypeArguments.Count; i++)
				{
					substitutions[TypeParameters[i]] = TypeArguments[i];
				}
			}
			if (_methodsByClass.TryGetValue(BaseQualifiedName, out List<MethodDeclaration> baseMethods))
			{
				if (!_methodsByClass.TryGetValue(derivedKey, out List<MethodDeclaration> derivedMethods))
				{
					derivedMethods = new List<MethodDeclaration>();
					_methodsByClass.Add(derivedKey, derivedMethods);
				}
				foreach (MethodDeclaration method in baseMethods.ToArray())
				{
					if (method._name == "operator=" || method._name == method._className)
					{
						continue;
					}
					if (!derivedMethods.Exists(m => m._name == method._name))
					{
						derivedMethods.Add(method.InheritedBy(DerivedName, derivedKey, substitutions));
					}
				}
			}
			if (_fieldsByClass.TryGetValue(BaseQualifiedName, out List<FieldDeclaration> baseFields))
			{
				if (!_fieldsByClass.TryGetValue(derivedKey, out List<FieldDeclaration> derivedFields))
				{
					derivedFields = new List<FieldDeclaration>();
					_fieldsByClass.Add(derivedKey, derivedFields);
				}
				foreach (FieldDeclaration field in baseFields.ToArray())
				{
					if (!derivedFields.Exists(f => f._qualifiersAndSpecifiers._name == field._qualifiersAndSpecifiers._name))
					{
						derivedFields.Add(field.InheritedBy(DerivedName, derivedKey, substitutions));
					}
				}
			}
		}

		/// <summary>The type the reader is in (or the enum just registered); null at namespace level.</summary>
		public UserTypeInfo CurrentType
		{
			get
			{
				if (_pendingEnum != null)
				{
					UserTypeInfo pending = _pendingEnum;
					_pendingEnum = null;
					return pending;
				}
				if (ScopeTracker.Instance.OpenTypeCount == 0)
				{
					return null;
				}
				return FindUserType(ScopeTracker.Instance.ScopeQualifier, ScopeTracker.Instance.CurrentTypeTemplateParameterCount);
			}
		}

		/// <summary>Resolves a type name as written at the current position.</summary>
		public UserTypeInfo ResolveUserType(string TypeName, int TypeParameterCount = -1) => GetUserType(TypeName, TypeParameterCount);

		/// <summary>The type with this qualified name (resolved from the current scope when not found as is).</summary>
		public UserTypeInfo FindQualifiedType(string QualifiedName, int TypeParameterCount = -1) => FindUserType(QualifiedName, TypeParameterCount) ?? GetUserType(QualifiedName, TypeParameterCount);

		/// <summary>True when a registered type has this (simple) name.</summary>
		public bool IsRegisteredTypeName(string Name)
		{
			if (string.IsNullOrEmpty(Name))
			{
				return false;
			}
			string name = Normalize(Name);
			foreach (UserTypeInfo type in _allTypes)
			{
				if (type.Name == name || type.QualifiedName == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>True when a registered type's qualified name ends with this (dotted) name.</summary>
		public bool IsRegisteredTypeSuffix(string Name)
		{
			if (string.IsNullOrEmpty(Name))
			{
				return false;
			}
			string name = Normalize(Name);
			foreach (UserTypeInfo type in _allTypes)
			{
				if (type.QualifiedName == name || type.QualifiedName.EndsWith("." + name))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The method a call "Type.method(args)" names: a method of that class (or a global
		/// function when the class part is empty) whose parameter count fits the arguments.
		/// </summary>
		public MethodDeclaration FindCalledMethod(string QualifiedCall, bool MatchArguments)
		{
			int openParen = QualifiedCall.IndexOf('(');
			string qualifiedName = openParen > -1 ? QualifiedCall.Substring(0, openParen).Trim() : QualifiedCall.Trim();
			int argumentCount = -1;
			if (openParen > -1 && MatchArguments)
			{
				int closeParen = QualifiedCall.LastIndexOf(')');
				string arguments = closeParen > openParen ? QualifiedCall.Substring(openParen + 1, closeParen - openParen - 1) : "";
				argumentCount = arguments.Trim().Length == 0 ? 0 : TypeArgumentUtilities.SplitTypeArguments("<" + arguments + ">").Count;
			}
			SplitMemberName(qualifiedName, out string className, out string memberName);
			IEnumerable<MethodDeclaration> candidates = className.Length == 0 ? _globalFunctions : MethodsOf(className);
			MethodDeclaration byName = null;
			foreach (MethodDeclaration method in candidates)
			{
				if (method._name == memberName)
				{
					if (argumentCount < 0 || method.AcceptsArgumentCount(argumentCount))
					{
						return method;
					}
					byName ??= method;
				}
			}
			return MatchArguments ? null : byName;
		}

		/// <summary>The field a reference "Type.member" names, or null.</summary>
		public FieldDeclaration FindReferencedField(string QualifiedMember)
		{
			SplitMemberName(Normalize(QualifiedMember.Trim()), out string className, out string memberName);
			foreach (KeyValuePair<string, List<FieldDeclaration>> entry in _fieldsByClass)
			{
				if (className.Length == 0 || entry.Key == className || entry.Key.EndsWith("." + className))
				{
					foreach (FieldDeclaration field in entry.Value)
					{
						if (field._qualifiersAndSpecifiers._name == memberName)
						{
							return field;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Makes a generated type name unique in the current scope: "AnonymousEnum" stays as it is
		/// when unused, otherwise becomes "AnonymousEnum2", "AnonymousEnum3", and so on.
		/// </summary>
		public void MakeUniqueTypeName(ref string TypeName)
		{
			string scope = ScopeTracker.Instance.ScopeQualifier;
			string baseName = TypeName;
			string candidate = baseName;
			for (int number = 2; UserTypeExists(scope.Length > 0 ? scope + "." + candidate : candidate, -1); number++)
			{
				candidate = baseName + number.ToString();
			}
			TypeName = candidate;
		}

		private IEnumerable<MethodDeclaration> MethodsOf(string className)
		{
			foreach (KeyValuePair<string, List<MethodDeclaration>> entry in _methodsByClass)
			{
				if (entry.Key == className || entry.Key.EndsWith("." + className))
				{
					foreach (MethodDeclaration method in entry.Value)
					{
						yield return method;
					}
				}
			}
		}

		private static void SplitMemberName(string qualifiedName, out string className, out string memberName)
		{
			string name = Normalize(qualifiedName);
			int dot = name.LastIndexOf('.');
			className = dot > 0 ? name.Substring(0, dot) : "";
			memberName = dot > -1 ? name.Substring(dot + 1) : name;
		}

		protected static string Normalize(string name)
		{
			return (name ?? "").Replace("::", ".").Trim().TrimStart('.');
		}
	}
}
