/*
 * Singleton registry, reached through Instance, that records global functions, methods, fields and
 * constructors keyed by qualified class name, and later rewrites references to them in program
 * text. The Add methods derive a converted name with NameConverter, check it with NameConflicts
 * and let Options pick the final name before storing a declaration. Members without a class are
 * filed under a class named Globals, qualified by the package and registered as a user type on
 * first use. The Convert methods pick the declarations of a class (the current one, its outer
 * class or the type of a qualifier before a dot) and let each declaration rewrite the text,
 * passing ProgramText and InsertionIndex by ref. Conversions only know declarations added before
 * them, and the scanning loops stop early when AppCore.IsCancelled is set.
 */
using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// Keeps track of the functions, methods, fields and constructors declared in the converted code.</summary>
	internal sealed class ClassMembers : UserTypes
	{
		/// <summary>
		/// Private, so the only instance is the one held by Instance.
		/// </summary>
		private ClassMembers()
		{
		}

		public void TrimGlobalFunctions(int Count)
		{
			MemberLists.Trim(Count, _globalFunctions);
		}

		/// <summary>
		/// Returns null when no user type is registered with that name and type parameter count.
		/// </summary>
		public IReadOnlyList<GenericParameter> GetGenericParameters(string TypeName, int TypeParameterCount)
		{
			UserTypeInfo TypeInfo = GetUserType(TypeName, TypeParameterCount);
			if (TypeInfo != null)
			{
				return TypeInfo.GenericParameters;
			}
			return null;
		}

		/// <summary>
		/// A name already present is still added as a new entry; the existing entries are marked
		/// overloaded before the new one joins the list. A conflict found here is both passed to
		/// name resolution and reported as a conversion note.
		/// </summary>
		public MethodDeclaration AddGlobalFunction(string Name, string ReturnType, int DeclarationIndex, bool IsConst, bool IsInline, UserDefinedTypeKind ReturnTypeKind, bool IsTemplate, string Parameters, string TemplateParameters, bool PreserveName)
		{
			string ConvertedName = NameConverter.GetGlobalFunctionName(Name, PreserveName);
			NameConflict Conflict;
			bool KeepOriginalName;
			NameConflicts.CheckGlobalFunction(Name, ConvertedName, out Conflict, out KeepOriginalName);
			if (KeepOriginalName)
			{
				// With the original name kept, no converted name is offered to
				// ResolveGlobalFunctionName.
				ConvertedName = "";
			}
			string FinalName = Options.Current.ResolveGlobalFunctionName(Name, ConvertedName, Conflict != NameConflict.None);
			if (Conflict != NameConflict.None)
			{
				ReportNameConflict(Name, Conflict);
			}
			MethodDeclaration Function = new MethodDeclaration(Name, false, "", "", false, false, ReturnType, false, IsConst, IsInline, ReturnTypeKind, DeclarationIndex, IsTemplate, Parameters, TemplateParameters, -1, PreserveName, Conflict, FinalName);
			if (GlobalFunctionExists(Name))
			{
				OverloadTracker.MarkOverloaded(Name, _globalFunctions);
			}
			_globalFunctions.Add(Function);
			return Function;
		}

		/// <summary>
		/// Unlike AddGlobalFunction, a conflict only affects name resolution here and raises no
		/// note, and duplicate names are appended without overload marking.
		/// </summary>
		public MethodDeclaration AddMethod(string Name, bool IsOperator, bool IsVirtual, string ClassName, string ReturnType, bool IsStatic, bool IsConst, bool IsInline, UserDefinedTypeKind ReturnTypeKind, bool IsTemplate, string Parameters, string TemplateParameters, int ParameterCount, bool PreserveName)
		{
			string ConvertedName = NameConverter.GetMethodName(Name, PreserveName, IsOperator);
			NameConflict Conflict;
			bool KeepOriginalName;
			NameConflicts.CheckMethod(Name, ConvertedName, IsOperator, ClassName, out Conflict, out KeepOriginalName);
			if (KeepOriginalName)
			{
				ConvertedName = "";
			}
			string ContainingClassName, QualifiedClassName;
			// Members without a class go to Globals; with package "app" the key is "app.Globals",
			// with no package just "Globals".
			if (ClassName.Length == 0)
			{
				ContainingClassName = "Globals";
				if (ConversionContext.Instance.PackageName.Length > 0)
				{
					QualifiedClassName = ConversionContext.Instance.PackageName + "." + ContainingClassName;
				}
				else
				{
					QualifiedClassName = ContainingClassName;
				}
				if (!UserTypeExists(QualifiedClassName, 0))
				{
					AddUserType(ContainingClassName, QualifiedClassName, 0, UserDefinedTypeKind.ClassicUserDefinedType, null);
				}
				// Java has no free-standing functions, so a member of Globals is always made
				// static.
				IsStatic = true;
			}
			else
			{
				ContainingClassName = ClassName;
				// The key comes from the current conversion context, not from ClassName, so the
				// context must already be on the class being declared.
				QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			}
			string FinalName = Options.Current.ResolveMethodName(Name, ConvertedName, IsOperator, Conflict != NameConflict.None);
			MethodDeclaration Method = new MethodDeclaration(Name, true, ContainingClassName, QualifiedClassName, IsOperator, IsVirtual, ReturnType, IsStatic, IsConst, IsInline, ReturnTypeKind, 0, IsTemplate, Parameters, TemplateParameters, ParameterCount, PreserveName, Conflict, FinalName);
			List<MethodDeclaration> Methods;
			// The first method of a class creates its list; later ones are appended.
			if (_methodsByClass.TryGetValue(QualifiedClassName, out Methods))
			{
				Methods.Add(Method);
			}
			else
			{
				_methodsByClass.TryAdd(QualifiedClassName, new List<MethodDeclaration> { Method });
			}
			return Method;
		}

		/// <summary>
		/// Empty names are ignored. Enum methods keep their name, carry no conflict, are static and
		/// return the qualified enum type. The name is also recorded as a member of the enum type
		/// when that type is registered.
		/// </summary>
		public void AddEnumMethod(string Name, string EnumName, string QualifiedEnumName)
		{
			if (Name.Length == 0)
			{
				return;
			}
			string ConvertedName;
			NameConverter.GetEnumMethodName(Name, out ConvertedName);
			UserTypeInfo EnumType = FindUserType(QualifiedEnumName, 0);
			if (EnumType != null)
			{
				EnumType.AddMemberName(Name, false, NameSource.UserCode, false);
			}
			MethodDeclaration Method = new MethodDeclaration(Name, true, EnumName, QualifiedEnumName, false, false, QualifiedEnumName, true, false, false, UserDefinedTypeKind.EnumType, 0, false, "", "", -1, true, NameConflict.None, ConvertedName);
			// TryAdd leaves an existing list in place, so the indexer below always finds one.
			_methodsByClass.TryAdd(QualifiedEnumName, new List<MethodDeclaration>());
			_methodsByClass[QualifiedEnumName].Add(Method);
		}

		/// <summary>
		/// Constants and enum constants skip the name reuse check, and PreserveName skips both
		/// conversion and the conflict check. The field is merged against earlier entries, then
		/// stored under its class key.
		/// </summary>
		public void AddField(string Name, string ClassName, bool IsConstant, bool IsFinal, bool IsStatic, int DeclarationStart, int DeclarationEnd, IReadOnlyList<TypeParameterInfo> TypeParameters, bool IsArray, string TypeName, string ConvertedTypeName, string Initializer, bool IsPointer, bool PreserveName, bool IsReference, bool IsPublic, UserDefinedTypeKind TypeKind, string AlternateName, bool IsEnumConstant, bool IsBitField, bool CheckReuse)
		{
			bool NameIsReused = !IsConstant && !IsEnumConstant && NameConflicts.IsNameReused(Name, TypeParameters, CheckReuse);
			NameConflict Conflict;
			string ConvertedName, ContainingClassName, QualifiedClassName, FinalName;
			FieldDeclaration Field;
			if (PreserveName)
			{
				ConvertedName = "";
				Conflict = NameConflict.None;
			}
			else
			{
				ConvertedName = NameConverter.GetFieldName(Name, IsConstant);
				bool KeepOriginalName;
				NameConflicts.CheckField(Name, ConvertedName, IsConstant, NameIsReused, IsEnumConstant, TypeParameters, ClassName, out Conflict, out KeepOriginalName);
				if (KeepOriginalName)
				{
					ConvertedName = "";
				}
			}
			if (ClassName.Length == 0)
			{
				ContainingClassName = "Globals";
				if (ConversionContext.Instance.PackageName.Length > 0)
				{
					QualifiedClassName = ConversionContext.Instance.PackageName + "." + ContainingClassName;
				}
				else
				{
					QualifiedClassName = ContainingClassName;
				}
				if (!UserTypeExists(QualifiedClassName, 0))
				{
					AddUserType(ContainingClassName, QualifiedClassName, 0, UserDefinedTypeKind.ClassicUserDefinedType, null);
				}
				IsStatic = true;
			}
			else
			{
				ContainingClassName = ClassName;
				QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			}
			FinalName = Options.Current.ResolveFieldName(Name, ConvertedName, IsConstant, Conflict != NameConflict.None);
			Field = new FieldDeclaration(Name, ContainingClassName, QualifiedClassName, IsConstant, IsFinal, IsStatic, DeclarationStart, DeclarationEnd, TypeParameters, IsArray, TypeName, ConvertedTypeName, Initializer, IsPointer, PreserveName, IsReference, IsPublic, TypeKind, Conflict, FinalName, NameIsReused, IsEnumConstant, IsBitField);
			// Runs against the entries already stored, before the new field is added.
			DeclarationMerger.MergeField(Field, _fieldsByClass, "");
			_fieldsByClass.TryAdd(QualifiedClassName, new List<FieldDeclaration>());
			_fieldsByClass[QualifiedClassName].Add(Field);
			// A non-constant, non-final field with an alternate name gets a second entry that
			// shares every other value, FinalName included, so references under either name
			// convert to the same final name.
			if (!IsConstant && !IsFinal && AlternateName.Length > 0)
			{
				FieldDeclaration AlternateField = new FieldDeclaration(AlternateName, ContainingClassName, QualifiedClassName, IsConstant, IsFinal, IsStatic, DeclarationStart, DeclarationEnd, TypeParameters, IsArray, TypeName, ConvertedTypeName, Initializer, IsPointer, PreserveName, IsReference, IsPublic, TypeKind, Conflict, FinalName, NameIsReused, IsEnumConstant, IsBitField);
				_fieldsByClass[QualifiedClassName].Add(AlternateField);
			}
		}

		/// <summary>
		/// Empty declarations are ignored. The constructor is stored under the context's qualified
		/// class name, which also becomes its class name for ConvertSuperCall's comparison.
		/// </summary>
		public void AddConstructor(string Declaration, bool IsPrivate, bool IsDefinition, int BeforeIdentifierIndex, int IdentifierIndex, IReadOnlyList<TypeParameterInfo> TypeParameters)
		{
			if (Declaration.Length == 0)
			{
				return;
			}
			string QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			ClassConstructorDeclaration Constructor = new ClassConstructorDeclaration(Declaration, QualifiedClassName, IsPrivate, BeforeIdentifierIndex, IdentifierIndex, TypeParameters);
			DeclarationMerger.MergeConstructor(Constructor, _constructorsByClass);
			List<ClassConstructorDeclaration> Constructors;
			if (_constructorsByClass.TryGetValue(QualifiedClassName, out Constructors))
			{
				Constructors.Add(Constructor);
				return;
			}
			_constructorsByClass.TryAdd(QualifiedClassName, new List<ClassConstructorDeclaration> { Constructor });
		}

		/// <summary>
		/// The class key is Globals for an empty ClassName, ClassName itself when
		/// IsQualifiedClassName is set, and otherwise the current context's name. Fields convert in
		/// list order, each on the text left by the one before.
		/// </summary>
		public void ConvertFieldReferences(ref string ProgramText, string ClassName, bool IsQualifiedClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			if (_fieldsByClass.Count == 0)
			{
				return;
			}
			string QualifiedClassName, ContainingClassName;
			if (ClassName.Length == 0)
			{
				if (ConversionContext.Instance.PackageName.Length > 0)
				{
					QualifiedClassName = ConversionContext.Instance.PackageName + ".Globals";
				}
				else
				{
					QualifiedClassName = "Globals";
				}
				ContainingClassName = "Globals";
			}
			else
			{
				if (IsQualifiedClassName)
				{
					QualifiedClassName = ClassName;
				}
				else
				{
					QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
				}
				ContainingClassName = ClassName;
			}
			List<FieldDeclaration> Fields;
			if (_fieldsByClass.TryGetValue(QualifiedClassName, out Fields))
			{
				foreach (FieldDeclaration Field in Fields)
				{
					Field.ConvertFieldReferences(ref ProgramText, ContainingClassName, Comments, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor, State);
				}
			}
		}

		/// <summary>
		/// Runs only when both the qualified class name and the current type name contain a dot;
		/// the outer class is everything before the last dot, so "app.Outer.Inner" gives
		/// "app.Outer".
		/// </summary>
		public void ConvertOuterClassFieldReferences(ref string ProgramText, string ClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			if (_fieldsByClass.Count == 0)
			{
				return;
			}
			if (ClassName.Length == 0)
			{
				return;
			}
			string QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			if (QualifiedClassName.IndexOf('.') > -1 && ConversionContext.Instance.CurrentTypeName.IndexOf('.') > -1)
			{
				int LastDotIndex = QualifiedClassName.LastIndexOf('.');
				string OuterClassName = QualifiedClassName.Substring(0, LastDotIndex);
				List<FieldDeclaration> Fields;
				if (_fieldsByClass.TryGetValue(OuterClassName, out Fields))
				{
					foreach (FieldDeclaration Field in Fields)
					{
						Field.ConvertOuterClassFieldReferences(ref ProgramText, OuterClassName, ClassName, Comments, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor, State);
					}
				}
			}
		}

		/// <summary>
		/// Three passes in order: this(...), then super(...), then every new expression. Only the
		/// first "this(" and the first "super(" in the text are tried.
		/// </summary>
		public void ConvertConstructorCalls(ref string ProgramText, IReadOnlyList<BaseTypeReference> BaseTypes, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, ConversionState State)
		{
			int NewIndex;
			if (_constructorsByClass.Count > 0)
			{
				int ThisIndex = CodeSearch.IndexOfKeyword(ProgramText, "this(", 0, true);
				List<ClassConstructorDeclaration> Constructors;
				// Constructors of the current class are tried in order until one converts the
				// call.
				if (ThisIndex > -1 && _constructorsByClass.TryGetValue(ConversionContext.Instance.QualifiedClassName, out Constructors))
				{
					foreach (ClassConstructorDeclaration Constructor in Constructors)
					{
						if (Constructor.ConvertThisCall(ref ProgramText, ThisIndex, Comments, RequiredImports, ref InsertionIndex, InStaticContext, State))
						{
							break;
						}
					}
				}
			}
			// Super calls are only tried when the text has a parenthesis and base types are known;
			// for each base type the first constructor that converts ends its search.
			if (ProgramText.IndexOf('(') > -1 && BaseTypes != null)
			{
				int SuperIndex = CodeSearch.IndexOfKeyword(ProgramText, "super(", 0, true);
				if (SuperIndex > -1)
				{
					foreach (BaseTypeReference BaseType in BaseTypes)
					{
						List<ClassConstructorDeclaration> BaseConstructors;
						if (_constructorsByClass.TryGetValue(BaseType.FullName, out BaseConstructors))
						{
							foreach (ClassConstructorDeclaration Constructor in BaseConstructors)
							{
								if (Constructor.ConvertSuperCall(ref ProgramText, SuperIndex, BaseType.FullName, Comments, RequiredImports, ref InsertionIndex, InStaticContext, State))
								{
									break;
								}
							}
						}
					}
				}
			}
			NewIndex = -1;
			// Each search starts one past the previous new, so text edited by a conversion after
			// that point is still scanned.
			while ((NewIndex = CodeSearch.IndexOfKeyword(ProgramText, Keywords.New, NewIndex + 1, true)) > -1)
			{
				if (AppCore.IsCancelled)
				{
					return;
				}
				// Everything read for the type name starts right after the keyword.
				int TypeIndex = NewIndex + Keywords.New.Length;
				string TypeText = WordFinder.GetTypeNameAt(ProgramText, TypeIndex);
				if (TypeText.Length > 0)
				{
					// Computed lazily and reused for every class tried on this new expression.
					string SimpleTypeName = null;
					foreach (string QualifiedClassName in _constructorsByClass.Keys)
					{
						if (StringHelper.NameMatches(QualifiedClassName, TypeText))
						{
							bool? IsSameType = null;
							bool Converted = false;
							foreach (ClassConstructorDeclaration Constructor in _constructorsByClass[QualifiedClassName])
							{
								// A private constructor is only offered when the expression sits
								// in its own class.
								if (!Constructor._isPrivate || QualifiedClassName == ConversionContext.Instance.QualifiedClassName)
								{
									if (SimpleTypeName == null)
									{
										SimpleTypeName = TypeResolver.GetBaseTypeName(TypeText);
									}
									if (SimpleTypeName == Constructor._qualifiersAndSpecifiers._name)
									{
										// Checked at most once per class, as it depends only on
										// the type text and the class.
										if (!IsSameType.HasValue)
										{
											IsSameType = TypeMatching.IsSameType(TypeText, QualifiedClassName);
										}
										if (!IsSameType.Value)
										{
											// Leaves only this class's constructors; other classes
											// with a matching name are still tried.
											break;
										}
										if (Constructor.ConvertObjectCreation(ref ProgramText, SimpleTypeName, TypeIndex, Comments, RequiredImports, ref InsertionIndex, InStaticContext, State))
										{
											Converted = true;
											break;
										}
									}
								}
							}
							// A converted call ends the search over classes for this new
							// expression.
							if (Converted)
							{
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans every dot in code, reads the identifier after it and the qualifier before it, and
		/// resolves the qualifier's type. Qualifiers of the current class are skipped. When the
		/// qualifier is a type name, only static fields are considered, so "Point.origin" can only
		/// match a static field named origin of Point's class.
		/// </summary>
		public void ConvertQualifiedFieldReferences(ref string ProgramText, string ClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor, ConversionState State)
		{
			string ContainingClassName;
			if (ClassName.Length == 0)
			{
				ContainingClassName = "Globals";
			}
			else
			{
				ContainingClassName = ClassName;
			}
			int DotIndex = -1;
			while ((DotIndex = CodeSearch.IndexOfCode(ProgramText, '.', DotIndex + 1)) > -1)
			{
				if (AppCore.IsCancelled)
				{
					return;
				}
				int MemberIndex = DotIndex + 1;
				string MemberName = WordFinder.GetIdentifierAt(ProgramText, MemberIndex);
				if (MemberName.Length == 0)
				{
					continue;
				}
				string Qualifier = TypeResolver.GetQualifierBefore(ProgramText, DotIndex, QualifierOptions.None);
				if (Qualifier.Length == 0)
				{
					continue;
				}
				bool IsTypeName;
				ExpressionType QualifierType = ExpressionAnalyzer.ResolveType(Qualifier, out IsTypeName);
				List<FieldDeclaration> Fields;
				if (QualifierType != null && QualifierType._qualifiedName != ConversionContext.Instance.QualifiedClassName && _fieldsByClass.TryGetValue(QualifierType._qualifiedName, out Fields))
				{
					foreach (FieldDeclaration Field in Fields)
					{
						if ((!IsTypeName || Field._qualifiersAndSpecifiers._isStatic) && Field._qualifiersAndSpecifiers._name == MemberName && Field.ConvertQualifiedReference(ref ProgramText, ref MemberIndex, ContainingClassName, Comments, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor, State))
						{
							// MemberIndex as moved by the conversion becomes the dot position, so
							// scanning resumes past the rewritten reference.
							DotIndex = MemberIndex;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Chooses the class key as ConvertFieldReferences does, then lets each method of that
		/// class rewrite its references in list order.
		/// </summary>
		public void ConvertMethodReferences(ref string ProgramText, string ClassName, bool IsQualifiedClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			if (_methodsByClass.Count == 0)
			{
				return;
			}
			string QualifiedClassName, ContainingClassName;
			if (ClassName.Length == 0)
			{
				if (ConversionContext.Instance.PackageName.Length > 0)
				{
					QualifiedClassName = ConversionContext.Instance.PackageName + ".Globals";
				}
				else
				{
					QualifiedClassName = "Globals";
				}
				ContainingClassName = "Globals";
			}
			else
			{
				if (IsQualifiedClassName)
				{
					QualifiedClassName = ClassName;
				}
				else
				{
					QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
				}
				ContainingClassName = ClassName;
			}
			List<MethodDeclaration> Methods;
			if (_methodsByClass.TryGetValue(QualifiedClassName, out Methods))
			{
				foreach (MethodDeclaration Method in Methods)
				{
					Method.ConvertMethodReferences(ref ProgramText, ContainingClassName, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor);
				}
			}
		}

		/// <summary>
		/// Does nothing when methods have no naming style. The nested type's key is the current
		/// class name plus the type name, so "app.Outer" and "Node" give "app.Outer.Node". No
		/// class, no import list and a throwaway insertion index are passed, so any insertion
		/// position is dropped.
		/// </summary>
		public void ConvertMethodReferencesInType(ref string ProgramText, string TypeName)
		{
			if (_methodsByClass.Count == 0)
			{
				return;
			}
			if (NameConverter.MethodNamingStyle == NamingStyle.None)
			{
				return;
			}
			string QualifiedTypeName;
			string QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			if (QualifiedClassName.Length == 0)
			{
				QualifiedTypeName = TypeName;
			}
			else
			{
				QualifiedTypeName = QualifiedClassName + "." + TypeName;
			}
			List<MethodDeclaration> Methods;
			if (_methodsByClass.TryGetValue(QualifiedTypeName, out Methods))
			{
				foreach (MethodDeclaration Method in Methods)
				{
					int UnusedInsertionIndex = -1;
					Method.ConvertMethodReferences(ref ProgramText, "", null, ref UnusedInsertionIndex, false, false);
				}
			}
		}

		/// <summary>
		/// Same outer-class rule as ConvertOuterClassFieldReferences: both names must contain a
		/// dot, and the outer class is the text before the last dot.
		/// </summary>
		public void ConvertOuterClassMethodReferences(ref string ProgramText, string ClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			if (_methodsByClass.Count == 0)
			{
				return;
			}
			if (ClassName.Length == 0)
			{
				return;
			}
			string QualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			if (QualifiedClassName.IndexOf('.') > -1 && ConversionContext.Instance.CurrentTypeName.IndexOf('.') > -1)
			{
				int LastDotIndex = QualifiedClassName.LastIndexOf('.');
				string OuterClassName = QualifiedClassName.Substring(0, LastDotIndex);
				List<MethodDeclaration> Methods;
				if (_methodsByClass.TryGetValue(OuterClassName, out Methods))
				{
					foreach (MethodDeclaration Method in Methods)
					{
						Method.ConvertOuterClassMethodReferences(ref ProgramText, OuterClassName, ClassName, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor);
					}
				}
			}
		}

		/// <summary>
		/// Each global function rewrites its references in registration order, on the text left by
		/// the one before.
		/// </summary>
		public void ConvertGlobalFunctionReferences(ref string ProgramText, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			foreach (MethodDeclaration Function in _globalFunctions)
			{
				Function.ConvertGlobalFunctionReferences(ref ProgramText, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor);
			}
		}

		/// <summary>
		/// Mirrors ConvertQualifiedFieldReferences for calls: a qualifier that is a type name only
		/// admits static methods, and a converted call moves the scan past it.
		/// </summary>
		public void ConvertQualifiedMethodReferences(ref string ProgramText, string ClassName, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, bool InConstructor)
		{
			string ContainingClassName;
			if (ClassName.Length == 0)
			{
				ContainingClassName = "Globals";
			}
			else
			{
				ContainingClassName = ClassName;
			}
			int DotIndex = -1;
			while ((DotIndex = CodeSearch.IndexOfCode(ProgramText, '.', DotIndex + 1)) > -1)
			{
				if (AppCore.IsCancelled)
				{
					return;
				}
				int MemberIndex = DotIndex + 1;
				string MemberName = WordFinder.GetIdentifierAt(ProgramText, MemberIndex);
				if (MemberName.Length == 0)
				{
					continue;
				}
				string Qualifier = TypeResolver.GetQualifierBefore(ProgramText, DotIndex, QualifierOptions.None);
				if (Qualifier.Length == 0)
				{
					continue;
				}
				bool IsTypeName;
				ExpressionType QualifierType = ExpressionAnalyzer.ResolveType(Qualifier, out IsTypeName);
				List<MethodDeclaration> Methods;
				if (QualifierType != null && QualifierType._qualifiedName != ConversionContext.Instance.QualifiedClassName && _methodsByClass.TryGetValue(QualifierType._qualifiedName, out Methods))
				{
					foreach (MethodDeclaration Method in Methods)
					{
						if ((!IsTypeName || Method._isStatic) && Method._name == MemberName && Method.ConvertQualifiedCall(ref ProgramText, ref MemberIndex, ContainingClassName, RequiredImports, ref InsertionIndex, InStaticContext, InConstructor))
						{
							DotIndex = MemberIndex;
							break;
						}
					}
				}
			}
		}

		public void GetNameParts(string QualifiedName, out string NamespaceName, out string ClassName, out string MemberName)
		{
			SplitQualifiedName(QualifiedName, out NamespaceName, out ClassName, out MemberName);
		}

		/// <summary>
		/// Only these two conflict kinds add a conversion note; any other kind is ignored.
		/// </summary>
		public void ReportNameConflict(string Name, NameConflict Conflict)
		{
			switch (Conflict)
			{
				case NameConflict.MemberNamedSameAsNestedType:
					ConversionNotes.Add(ConversionNote.MemberNamedSameAsNestedType);
					break;
				case NameConflict.MethodSameNameAsChangedMethodName:
					ConversionNotes.Add(ConversionNote.MethodNameConflictsWithOtherMethodName);
					break;
			}
		}

		/// <summary>
		/// Created once when the type is first used; all recorded declarations live in this one
		/// shared instance.
		/// </summary>
		public static ClassMembers Instance { get; } = new ClassMembers();
	}
}
