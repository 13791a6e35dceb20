/*
 * Classifies the C++ type of one variable and rewrites source lines that use that variable into
 * Java. The constructor does the classification once. It looks the type up in ConversionContext
 * and detects strings, integrals, enums, function pointers, std::function, string iterators,
 * operator overloads and STL or Java collections, including those reached through base types. It
 * also builds nested instances for array, collection, indexer and iteration element types. The
 * static ConvertVariable takes one occurrence of the variable, given as a start/end span in the
 * line, and applies pointer, operator, assignment, member and type-specific rewrites in a fixed
 * order. It then steps into element types when subscripts or get calls follow. Most helpers take
 * the line, start and end by ref and shift them as text is inserted, so each later step must use
 * the updated positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class VariableTypeInfo
{
	/// <summary>
	/// Inserted between a qualifier and a method name by ConvertMethodReferenceAssignment; a value
	/// that already contains it between dots is not marked a second time.
	/// </summary>
	public const string MethodReferenceMarker = "dorbevo_method_reference";

	/// <summary>
	/// Built at the end of the constructor from the final TypeName (the Java name when the type is
	/// declared); ConvertVariable runs it after ConvertAssignments.
	/// </summary>
	private readonly MetaTypeConverter metaTypeConverter;

	private readonly bool isArray;
	/// <summary>
	/// True when the suffix holds a comma or "][", for example "[3,4]" or "[3][4]"; such arrays
	/// skip ConvertArrayAssignment in ConvertVariable.
	/// </summary>
	private readonly bool isMultiDimensionalArray;

	private readonly bool isFunctionPointer;
	/// <summary>
	/// These three are filled by GetFunctionPointerInfo only for a FunctionPointerType with a known
	/// declaration. An empty parameter string makes ConvertFunctionPointerCall expect zero
	/// arguments.
	/// </summary>
	private readonly bool skipMethodReference;
	private readonly bool functionPointerReturnsVoid;
	private readonly string functionPointerParameters = "";
	private readonly bool isStdFunction;
	/// <summary>
	/// Number of top-level comma-separated parameters inside the last parentheses of the
	/// std::function type arguments; it is 0 for "()" or "(void)".
	/// </summary>
	private readonly int stdFunctionParameterCount;

	/// <summary>
	/// Members of the type and its bases. For non-array types ConvertVariable tries them before any
	/// type-specific rewrite, and a successful member conversion ends the whole conversion.
	/// </summary>
	private readonly IReadOnlyList<MemberDescriptor> typeMembers;

	/// <summary>
	/// Holds the increment, decrement, compound-assignment and plain assignment overloads of a
	/// declared non-enum, non-char-pointer type; ConvertVariable tries them in declaration order
	/// and stops at the first that converts.
	/// </summary>
	private readonly List<OperatorOverload> assignmentOperators = new List<OperatorOverload>();
	/// <summary>
	/// When a declaration has several explicit cast overloads, the loop overwrites this, so the
	/// last one is kept.
	/// </summary>
	private OperatorOverload explicitCastOperator;

	private readonly bool isObject;
	private readonly bool isClass;
	private readonly bool isNullableWrapper;
	/// <summary>
	/// Boxed name of the last type argument; it is set only for nullable wrappers.
	/// </summary>
	private readonly string wrappedTypeName;

	private readonly bool isStringIterator;
	/// <summary>
	/// Element type used when an iterable occurrence is converted: char for string iterators, and
	/// the single type argument for a Java collection with exactly one argument; otherwise null.
	/// </summary>
	private readonly VariableTypeInfo iteratedType;

	private readonly bool isIntegral;
	private readonly bool hasIntegralWrapper;
	/// <summary>
	/// Set from IntegralConversions.TryGetWrapper for integral safe types and applied in
	/// ConvertVariable unless MaskUnsignedRead already rewrote the read.
	/// </summary>
	private readonly IntegralWrapper integralWrapper;

	private readonly bool isString;
	/// <summary>
	/// Set for char pointers, strings and non-enum types that TypeClassifier does not report as
	/// immutable; it makes ConvertAssignments end with ConvertCopy.
	/// </summary>
	private readonly bool needsCopyConversion;

	private readonly IReadOnlyList<IndexerInfo> indexers;
	/// <summary>
	/// Counts '[' in the suffix, so "[3][4]" gives 2 and "[3,4]" gives 1; GetElementTypeAccess
	/// treats a subscript as element access only when that many closing brackets match.
	/// </summary>
	private readonly int arrayRank;
	private readonly int typeArgumentCount;

	/// <summary>
	/// ClassifyCollectionType sets these flags for the type and for each base type, and never
	/// clears them. ConvertVariable tests them in a fixed else-if order, so only the first one set
	/// takes effect.
	/// </summary>
	private bool isVector;
	private bool isLinkedList;
	private bool isQueue;
	private bool isStack;
	private bool isMap;
	private bool isSet;
	private bool isRuntimeException;
	private bool isPair;
	private bool isJavaCollection;
	private bool isJavaMap;
	/// <summary>
	/// Element type of an indexable generic collection, built from its last type argument.
	/// </summary>
	private VariableTypeInfo collectionElementType;
	/// <summary>
	/// Return type of the first indexer of a non-generic type, used when the variable is followed
	/// by ".get(index)".
	/// </summary>
	private VariableTypeInfo indexerElementType;

	private OperatorOverload indirectionOperator;
	private OperatorOverload dereferenceOperator;

	/// <summary>
	/// True while building the indexer element type of a type whose indexer returns that same type,
	/// so that the nested instance does not build its own indexer element type. It is static and is
	/// reset in a finally block.
	/// </summary>
	private static bool creatingIndexerElementType;

	/// <summary>
	/// The types whose indexer element type is being built, so that two types whose indexers
	/// return each other's type don't build each other endlessly.
	/// </summary>
	private static readonly HashSet<string> indexerElementTypesInProgress = new HashSet<string>();

	/// <summary>
	/// Comes only from a known declaration; ConvertVariable uses it as the last fallback in its
	/// type-specific chain.
	/// </summary>
	public bool HasCallOperator { get; }

	public bool IsPointer { get; }

	public bool IsIterable { get; }
	public bool IsReference { get; }

	public ClassType Kind { get; }

	public bool IsCharPointer { get; }

	public bool IsEnum { get; }

	public TypeReference Reference { get; }

	public VariableTypeInfo ArrayElementType { get; }

	/// <summary>
	/// Both flags are set from operator overloads and cleared again after classification when the
	/// variable is a pointer.
	/// </summary>
	public bool HasIndirectionOperator { get; private set; }
	public bool HasDereferenceOperator { get; private set; }

	public bool HasIndexer { get; private set; }
	/// <summary>
	/// True only for a generic type that ExpressionHelper reports as indexable and whose last type
	/// argument is not empty; it also forces HasIndexer to true.
	/// </summary>
	public bool IsIndexableCollection { get; private set; }

	/// <summary>
	/// The raw array suffix, such as "[10]". Element types are built with "" so that they are
	/// classified as scalars.
	/// </summary>
	public string ArraySuffix { get; } = "";
	public string TypeName { get; private set; } = "";
	public string TypeArguments { get; private set; } = "";

	/// <summary>
	/// Order matters here. A known declaration replaces TypeName with its Java name before member
	/// lookup, safe-type detection and collection classification, so every later name check
	/// compares against the Java name. Arrays skip the whole scalar classification and describe
	/// their element through ArrayElementType instead. The pointer and reference flags are assigned
	/// last and clear the operator flags for pointers.
	/// </summary>
	public VariableTypeInfo(string typeName, bool isPointer, bool isReference, ClassType kind, bool isCharPointer, string typeArguments, string arraySuffix)
	{
		Reference = new TypeReference(typeName, typeArguments);

		TypeName = typeName;
		TypeArguments = typeArguments;

		// The argument count is part of the lookup key, so "vector<int>" and a one-argument
		// declaration of the same name can match, while a different arity does not.
		if (TypeArguments.Length > 0)
			typeArgumentCount = TemplateArgs.GetTemplateArgCount(TypeArguments);

		if (arraySuffix.Length > 0)
		{
			ArraySuffix = arraySuffix;
			arrayRank = StringHelper.CountChar(ArraySuffix, '[');
		}

		bool isKnownType;
		DeclaredType declaredType;
		isKnownType = ConversionContext.Current.TryGetType(TypeName, typeArgumentCount, out declaredType);

		List<BaseTypeReference> baseTypes;
		if (isKnownType)
		{
			TypeName = declaredType.JavaName;
			HasCallOperator = declaredType.HasCallOperator;
			baseTypes = declaredType.BaseTypes;
		}
		else
		{
			baseTypes = null;
		}

		// baseTypes is null for unknown types, so member lookup then covers only the type itself.
		typeMembers = MemberConversions.GetMembers(TypeName, TypeArguments, baseTypes);

		if (ArraySuffix.Length > 0)
		{
			isArray = true;
			isMultiDimensionalArray = ArraySuffix.IndexOf(',') > -1 || ArraySuffix.Contains("][");
		}

		Kind = kind;
		IsCharPointer = isCharPointer;

		if (IsCharPointer)
		{
			needsCopyConversion = true;
		}

		// Only unknown, non-array, non-generic names are checked as safe types. Declared types,
		// arrays and generic types get None and so can never be a string or an integral here.
		SafeBaseType safeBaseType;
		if (isKnownType)
		{
			safeBaseType = SafeBaseType.None;
		}
		else if (ArraySuffix.Length > 0 || TypeArguments.Length > 0)
		{
			safeBaseType = SafeBaseType.None;
		}
		else
		{
			safeBaseType = SafeTypes.TypeFromName(TypeName);
		}

		// Everything in this block is skipped for arrays; for them only the pointer flags, the
		// meta converter and ArrayElementType are set.
		if (ArraySuffix.Length == 0)
		{
			if (safeBaseType != SafeBaseType.None)
			{
				isString = safeBaseType == SafeBaseType.String;
				if (isString)
				{
					needsCopyConversion = true;
				}
				else
				{
					isIntegral = SafeTypes.IsIntegralType(safeBaseType);
					if (isIntegral)
					{
						hasIntegralWrapper = IntegralConversions.TryGetWrapper(safeBaseType, out integralWrapper);
					}
				}
			}

			// Double and float fall into none of the object categories below, so they get no copy
			// conversion or operator overloads.
			if (!isString && !isIntegral && safeBaseType != SafeBaseType.Double && safeBaseType != SafeBaseType.Float)
			{
				if (TypeArguments.Length > 0 && TypeClassifier.IsNullableWrapper(TypeName))
				{
					isNullableWrapper = true;
				}
				else if (TypeName == "Object")
				{
					isObject = true;
				}
				else if (TypeName == "java.lang.Class")
				{
					isClass = true;
				}
				else if (!IsCharPointer)
				{
					// An enum requires a known declaration, and enums skip copy conversion and
					// operator collection.
					IsEnum = isKnownType && declaredType.Kind == DeclaredTypeKind.EnumType;

					if (!IsEnum)
					{
						needsCopyConversion = !TypeClassifier.IsImmutable(TypeName);

						// Unknown types also reach this point, so declaredType may be null here.
						if (declaredType != null)
						{
							IReadOnlyList<OperatorOverload> overloads = declaredType.OperatorOverloads;
							if (overloads != null)
							{
								foreach (OperatorOverload overload in overloads)
								{
									if (overload.Kind == OperatorKind.OpExplicitCast)
									{
										explicitCastOperator = overload;
									}
									else if (overload.Kind == OperatorKind.OpIndirection)
									{
										HasIndirectionOperator = true;
										indirectionOperator = overload;
									}
									else if (overload.Kind == OperatorKind.OpDereference)
									{
										HasDereferenceOperator = true;
										dereferenceOperator = overload;
									}
									else
									{
										switch (overload.Kind)
										{
											case OperatorKind.OpPreIncrement:
											case OperatorKind.OpPostIncrement:
											case OperatorKind.OpPreDecrement:
											case OperatorKind.OpPostDecrement:
											case OperatorKind.OpPlusEquals:
											case OperatorKind.OpMinusEquals:
											case OperatorKind.OpMultiplyEquals:
											case OperatorKind.OpDivideEquals:
											case OperatorKind.OpModulusEquals:
											case OperatorKind.OpAssignment:
												assignmentOperators.Add(overload);
												break;
										}
									}
								}
							}
						}
					}
				}

				if (isNullableWrapper)
					wrappedTypeName = IntegralConversions.GetBoxedTypeName(TypeArgumentHelper.GetLastTypeArgument(TypeArguments));
			}

			// This is decided independently of the object classification above, so a function
			// pointer type can also carry other flags.
			isFunctionPointer = Kind == ClassType.FunctionPointerType;
			if (isFunctionPointer)
			{
				if (declaredType != null)
					declaredType.GetFunctionPointerInfo(out skipMethodReference, out functionPointerReturnsVoid, out functionPointerParameters);
			}
			else if (TypeName == "std::function" && TypeArguments.Length > 0) // check for std::function
			{
				isStdFunction = true;
				// Requires ')' as the last non-whitespace character before the final character of
				// the type arguments. For example "<void(int, char*)>" yields the parameters "int,
				// char*" and a count of 2.
				if (StringHelper.PreviousNonWhitespaceChar(TypeArguments, TypeArguments.Length - 2) == ')')
				{
					int closePos = TypeArguments.LastIndexOf(')');
					int openPos = BracketHelper.FindOpening(TypeArguments, closePos);
					if (openPos > -1)
					{
						string parameters = BracketHelper.GetContents(TypeArguments, openPos, closePos);
						if (parameters.Length == 0 || parameters == Keywords.Void)
						{
							stdFunctionParameterCount = 0;
						}
						else
						{
							stdFunctionParameterCount = StringHelper.SplitOutsideBrackets(parameters, ',', false).Count;
						}
					}
				}
			}

			// Collection, iterator, indexer and element-type setup apply only to non-safe,
			// non-enum types.
			if (safeBaseType == SafeBaseType.None && !IsEnum)
			{
				if (TypeName == "String::iterator" || TypeName == "String::const_iterator")
				{
					isStringIterator = true;
				}
				else
				{
					ClassifyCollectionType(TypeName);

					// Base types are walked only for types that are neither java. nor std::
					// library names and that have a known declaration.
					if (!(StringOps.StartsWithOrdinal(TypeName, "java.") || StringOps.StartsWithOrdinal(TypeName, "std::")) && baseTypes != null)
					{
						foreach (BaseTypeReference baseType in baseTypes)
						{
							ProcessBaseType(baseType);
						}
					}
				}

				IsIterable = isJavaCollection || isStringIterator;

				if (isStringIterator)
					iteratedType = new VariableTypeInfo("char", false, false, ClassType.FundamentalType, false, "", "");
				else if (isJavaCollection && TypeArguments.Length > 0 && TemplateArgs.GetTemplateArgCount(TypeArguments) == 1)
				{
					string elementTypeName = TypeArgumentHelper.GetSingleTypeArgument(TypeArguments);
					iteratedType = new VariableTypeInfo(elementTypeName, false, false, ConversionContext.Current.GetClassType(elementTypeName), false, "", "");
				}

				if (declaredType != null)
					indexers = declaredType.Indexers;
				else
					indexers = null;

				HasIndexer = indexers != null && indexers.Count > 0;

				// Runs after HasIndexer is set from the declared indexers, because
				// InitializeElementTypes reads that flag and may also set it to true.
				InitializeElementTypes();
			}
		}

		IsPointer = isPointer;

		IsReference = isReference;
		// no indirection or dereference operators for type pointer
		if (IsPointer)
		{
			HasIndirectionOperator = false;
			HasDereferenceOperator = false;
		}

		metaTypeConverter = new MetaTypeConverter(TypeName, TypeArguments, ArraySuffix, IsPointer);

		if (ArraySuffix.Length > 0)
		{
			// The element keeps the pointer, reference, kind and type arguments but has no suffix,
			// so it is classified as the scalar type. GetElementTypeAccess returns it once the
			// subscripts match the rank.
			ArrayElementType = new VariableTypeInfo(TypeName, isPointer, isReference, kind, isCharPointer, TypeArguments, "");
		}
	}

	public bool IsSpecialType
	{
		get
		{
			// True for strings, arrays, types with indexers and char pointers.
			return isString || ArraySuffix.Length > 0 || HasIndexer || IsCharPointer;
		}
	}

	/// <summary>
	/// True for a non-pointer, non-array variable whose kind is ClassicUserDefinedType.
	/// </summary>
	public bool IsUserDefinedValueType => !IsPointer && ArraySuffix.Length == 0 && Kind == ClassType.ClassicUserDefinedType;

	/// <summary>
	/// Rewrites "name = target;" for function pointer variables when the name starts at start and
	/// '=' is the next character after end. For example "cb = obj.handler;" becomes "cb =" followed
	/// by "obj.", the marker, ".handler;". Everything after the first '=' is replaced, and the line
	/// is rebuilt even when the value already carries the marker.
	/// </summary>
	public void ConvertMethodReferenceAssignment(ref string line, string variableName, int start, int end)
	{
		if (isFunctionPointer && !skipMethodReference && start < line.Length && StringHelper.StartsWithAt(line, start, variableName, false, true) && StringHelper.NextNonWhitespaceChar(line, end) == '=')
		{
			int equalsPos = line.IndexOf('=', end);
			// Trailing semicolons and spaces are removed so that IsIdentifier sees only the
			// assigned name.
			string assignedValue = line.Substring(equalsPos + 1).Trim().TrimEnd(new char[] {';', ' '});

			if (IdentifierHelper.IsIdentifier(assignedValue))
			{
				int dotPos = assignedValue.LastIndexOf('.');

				// Unqualified names are bound to this. For example, "handler" becomes
				// "this.dorbevo_method_reference.handler", and "this::handler" gets the same
				// result.
				if (dotPos == -1)
				{
					if (StringOps.StartsWithOrdinal(assignedValue, "this::"))
					{
						assignedValue = "this." + MethodReferenceMarker + "." + assignedValue.Substring("this::".Length);
					}
					else
					{
						assignedValue = "this." + MethodReferenceMarker + "." + assignedValue;
					}
				}
				else if (StringOps.IndexOfOrdinal(assignedValue, "." + MethodReferenceMarker + ".") == -1)
				{
					// The marker goes before the last dot-separated part, so "a.b.handler" becomes
					// "a.b" followed by the marker and ".handler".
					assignedValue = assignedValue.Substring(0, dotPos) + "." + MethodReferenceMarker + "." + assignedValue.Substring(dotPos + 1);
				}

				line = line.Substring(0, equalsPos + 1) + assignedValue + ";";
			}
		}
	}

	/// <summary>
	/// The expected argument count comes from the declared parameter list split at top-level
	/// commas, so "int, float" gives 2. For std::function the precomputed count is used. Other
	/// types return false and leave the line unchanged.
	/// </summary>
	public bool ConvertFunctionPointerCall(ref string line, VariableEntry variable, StaticSupport staticSupport, bool inStaticMethod, string currentClass)
	{
		if (isFunctionPointer)
		{
			if (functionPointerParameters.Length == 0)
			{
				return InsertInvokeCalls(ref line, variable, staticSupport, inStaticMethod, currentClass, 0);
			}
			else
			{
				return InsertInvokeCalls(ref line, variable, staticSupport, inStaticMethod, currentClass, StringHelper.SplitOutsideBrackets(functionPointerParameters, ',', false).Count);
			}

		}
		else if (isStdFunction)
		{
			return InsertInvokeCalls(ref line, variable, staticSupport, inStaticMethod, currentClass, stdFunctionParameterCount);
		}

		return false;
	}

	/// <summary>
	/// Scans each whole-identifier occurrence of the variable. For the first occurrence that
	/// MethodCallParser accepts as a call with exactly parameterCount arguments and that ends with
	/// ')', it inserts ".invoke" before the matching '(', so "cb(1, 2);" becomes "cb.invoke(1,
	/// 2);". It returns after that single insertion, so further calls on the same line need another
	/// invocation.
	/// </summary>
	private bool InsertInvokeCalls(ref string line, VariableEntry variable, StaticSupport staticSupport, bool inStaticMethod, string currentClass, int parameterCount)
	{
		// A call through a function pointer variable is converted to a call of its 'invoke' method.

		int position = -1;
		while ((position = StringHelper.IndexOfIdentifier(line, variable.Name, position + 1, true)) > -1)
		{
			// On cancellation the method returns false and leaves the line unchanged.
			if (AppCore.IsCancelled)
			{
				return false;
			}

			// Expects a return value unless the function pointer returns void, and uses
			// parameterCount as both the minimum and the maximum argument count.
			CallOptions options = new CallOptions(variable.Name, !functionPointerReturnsVoid, false, false, parameterCount, parameterCount, false, variable.IsMember, false);
			string callText;
			int callStart;
			int callEnd;
			string arguments;
			if (MethodCallParser.TryParseCall(line, variable.Name, position, staticSupport, variable.DeclaringClass, variable.Namespace, null, out callText, out callStart, out callEnd, out arguments, staticSupport == StaticSupport.Global, currentClass, options, inStaticMethod, MemberOrigin.UserCode, null, false, false, false, false) && line[callEnd - 1] == ')')
			{
				// The check above guarantees that line[callEnd - 1] is ')', so this finds that
				// same parenthesis and FindOpening locates its partner.
				int closePos = line.LastIndexOf(')', callEnd - 1);
				int openPos = BracketHelper.FindOpening(line, closePos);

				if (openPos > -1)
				{
					line = line.Insert(openPos, ".invoke");
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Classifies one base type and then recurses into its own bases. Names starting with System.,
	/// std:: or java. and unknown types are not expanded further. A parent with the same source
	/// name and arity as its declaration is skipped, which avoids recursing into itself.
	/// </summary>
	private void ProcessBaseType(BaseTypeReference baseType)
	{
		if (baseType != null)
		{
			ClassifyCollectionType(baseType.FullName);

			DeclaredType baseDeclaration;
			if (!StringOps.StartsWithOrdinal(baseType.FullName, "System.") && !StringOps.StartsWithOrdinal(baseType.FullName, "std::") && !StringOps.StartsWithOrdinal(baseType.FullName, "java.") && ConversionContext.Current.TryGetType(baseType.FullName, baseType.TypeArgumentCount, out baseDeclaration) && baseDeclaration.BaseTypes != null)
			{
				foreach (BaseTypeReference parentType in baseDeclaration.BaseTypes)
				{
					if (baseDeclaration.SourceName != parentType.Name || baseDeclaration.TypeArgumentCount != parentType.TypeArgumentCount)
					{
						if (AppCore.IsCancelled)
						{
							return;
						}
						ProcessBaseType(parentType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only sets flags and never clears them, so classifying several base types can accumulate
	/// flags. The STL kind is checked first, and the Java kind only when the STL kind is None. Java
	/// maps set both isJavaCollection and isJavaMap. Exact readonly list and map names reuse the
	/// vector and map paths, and the helper pair class sets isPair.
	/// </summary>
	private void ClassifyCollectionType(string typeName)
	{
		if (typeName == "RuntimeException")
		{
			isRuntimeException = true;
		}
		else
		{
			CollectionKind stlKind = CollectionTypes.GetStlKind(typeName);

			switch (stlKind)
			{
				case CollectionKind.STLLinkedList:
				case CollectionKind.STLDeque:
					isLinkedList = true;
					break;
				case CollectionKind.STLMap:
				case CollectionKind.STLUnorderedMap:
					isMap = true;
					break;
				case CollectionKind.STLQueue:
					isQueue = true;
					break;
				case CollectionKind.STLSet:
				case CollectionKind.STLUnorderedSet:
					isSet = true;
					break;
				case CollectionKind.STLStack:
					isStack = true;
					break;
				case CollectionKind.STLVector:
					isVector = true;
					break;
				case CollectionKind.None:
				{
					switch (CollectionTypes.GetJavaKind(typeName))
					{
						case CollectionKind.STLVector:
						case CollectionKind.STLLinkedList:
						case CollectionKind.STLStack:
						case CollectionKind.STLQueue:
						case CollectionKind.STLSet:
						case CollectionKind.STLUnorderedSet:
							isJavaCollection = true;
							break;
						case CollectionKind.STLMap:
						case CollectionKind.STLUnorderedMap:
							isJavaCollection = true;
							isJavaMap = true;
							break;
						case CollectionKind.None:
							if (typeName == "java.util.List_readonly")
								isVector = true;
							else if (typeName == "java.util.Map_readonly")
								isMap = true;
							else if (typeName == HelperClasses.PairTupleClassNamePackageQualified)
								isPair = true;
							break;
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// True when the collection element type exists and is an enum.
	/// </summary>
	public bool HasEnumElementType => collectionElementType != null && collectionElementType.IsEnum;

	/// <summary>
	/// end must point just past the current variable text. On a match the method appends the access
	/// text to variableName, moves end past it and returns the element type. It returns null when
	/// nothing matches, and ConvertVariable then stops. Arrays take subscripts, indexable
	/// collections take "[...]" or ".get(...)", and other indexer types take only a non-empty
	/// ".get(...)".
	/// </summary>
	private VariableTypeInfo GetElementTypeAccess(ref string line, ref string variableName, ref int end, out ElementAccess access)
	{
		access = ElementAccess.None;
		if (ArraySuffix.Length > 0)
		{
			if (end < line.Length && StringHelper.NextNonWhitespaceChar(line, end) == '[')
			{
				int openPos = line.IndexOf('[', end);
				char firstChar = StringHelper.NextNonWhitespaceChar(line, openPos + 1);

				// Text such as "[]", "[,", or "[[" directly after the name is not an element
				// access.
				if (firstChar != ']' && firstChar != ',' && firstChar != '[')
				{
					int closePos;
					int matchedCount;
					// matchedCount reports how many closing brackets were matched for the
					// requested rank; only a full match counts as element access.
					closePos = BracketHelper.FindClosingGroup(line, openPos, arrayRank, out matchedCount);

					if (closePos > -1)
					{
						// end moves past the brackets even when the count falls short, but null is
						// still returned in that case.
						end = closePos + 1;

						if (matchedCount == arrayRank) // matched number of closing brackets
						{
							// Appends from the opening bracket, so any whitespace between the name
							// and '[' is left out of the name.
							variableName = variableName + line.Substring(openPos, 1 + closePos - openPos);

							if (ArrayElementType != null)
							{
								access = ElementAccess.ArrayObjectType;
								return ArrayElementType;
							}
							else
								return null;
						}
					}
				}
			}
		}
		else if (IsIndexableCollection)
		{
			if (collectionElementType == null)
			{
				return null;
			}

			if (end < line.Length)
			{
				if (StringHelper.NextNonWhitespaceChar(line, end) == '[')
				{
					int openPos = line.IndexOf('[', end);
					int closePos = BracketHelper.FindClosing(line, openPos);

					if (closePos > -1)
					{
						// Appends from end, so whitespace between the name and '[' is kept in the
						// extended name.
						variableName = variableName + line.Substring(end, 1 + closePos - end);
						end = closePos + 1;

						access = ElementAccess.CollectionElement;

						return collectionElementType;
					}
				}
				else if (StringHelper.StartsWithAt(line, end, ".get(", false, true))
				{
					int openPos = line.IndexOf('(', end);
					int closePos = BracketHelper.FindClosing(line, openPos);

					if (closePos > -1)
					{
						variableName = variableName + line.Substring(end, 1 + closePos - end);
						end = closePos + 1;

						access = ElementAccess.CollectionElement;

						return collectionElementType;
					}
				}
			}
		}
		else if (indexerElementType != null && end < line.Length && StringHelper.StartsWithAt(line, end, ".get(", false, true))
		{
			int openPos = line.IndexOf('(', end);

			// An empty "get()" has no index and is not treated as element access.
			if (StringHelper.NextNonWhitespaceChar(line, openPos + 1) != ')')
			{
				int closePos = BracketHelper.FindClosing(line, openPos);

				if (closePos > -1)
				{
					variableName = variableName + line.Substring(end, 1 + closePos - end);
					end = closePos + 1;

					access = ElementAccess.NonGenericTypeWithIndexer;

					return indexerElementType;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// True when the collection element type exists and is an array.
	/// </summary>
	public bool CollectionElementIsArray => collectionElementType != null && collectionElementType.ArraySuffix.Length > 0;
	/// <summary>
	/// True when the collection element type exists and is a pointer.
	/// </summary>
	public bool CollectionElementIsPointer => collectionElementType != null && collectionElementType.IsPointer;

	/// <summary>
	/// Generic types take their element from the last type argument when the name is indexable.
	/// Non-generic types with indexers take it from the first indexer's return type. Each element
	/// instance runs this same constructor again, so both branches can recurse.
	/// </summary>
	private void InitializeElementTypes()
	{
		if (TypeArguments.Length > 0)
		{
			IsIndexableCollection = ExpressionHelper.IsIndexableCollection(TypeName);

			if (IsIndexableCollection)
			{
				string elementTypeText;

				elementTypeText = TypeArgumentHelper.GetLastTypeArgument(TypeArguments);
				if (elementTypeText.Length == 0)
				{
					IsIndexableCollection = false;
					return;
				}

				HasIndexer = true;

				string elementTypeName;
				string elementTypeArguments;
				string elementArraySuffix;

				// Splits the element text into a name, type arguments and an array suffix so that
				// the nested instance is classified like a declared variable.
				ExpressionHelper.SplitType(elementTypeText, out elementTypeName, out elementTypeArguments, out elementArraySuffix);

				ClassType elementKind = ConversionContext.Current.GetClassType(elementTypeName);

				collectionElementType = new VariableTypeInfo(elementTypeName, false, false, elementKind, false, elementTypeArguments, elementArraySuffix);
			}
		}
		else if (HasIndexer && !creatingIndexerElementType && indexers != null && !indexerElementTypesInProgress.Contains(TypeName))
		{
			string elementTypeName;
			string elementTypeArguments;
			string elementArraySuffix;
			ExpressionHelper.SplitType(indexers[0].TypeName, out elementTypeName, out elementTypeArguments, out elementArraySuffix);

			string simpleName = ExpressionHelper.GetSimpleName(elementTypeName);

			// True when the element's simple name equals this type's name or its last dotted part;
			// for example type "ns.Node" with an indexer returning "Node" matches.
			creatingIndexerElementType = TypeName == simpleName || StringOps.EndsWithOrdinal(TypeName, "." + simpleName);
			indexerElementTypesInProgress.Add(TypeName);

			try
			{
				ClassType elementKind = ConversionContext.Current.GetClassType(elementTypeName);

				indexerElementType = new VariableTypeInfo(elementTypeName, false, false, elementKind, false, elementTypeArguments, elementArraySuffix);
			}
			finally
			{
				creatingIndexerElementType = false;
				indexerElementTypesInProgress.Remove(TypeName);
			}
		}
	}

	/// <summary>
	/// start and end mark one occurrence of the variable. When the occurrence is wrapped in
	/// parentheses, the span is widened to include them for the duration of the call and narrowed
	/// again in finally. Each pass handles one type, first the variable's own type and then, while
	/// it has elements, the element reached through the next subscript or get call. With
	/// convertOperatorsOnly set, only indirection and dereference operators are rewritten.
	/// </summary>
	public static void ConvertVariable(VariableTypeInfo typeInfo, ref string line, bool isDeclaration, List<string> names, ref int position, ref int start, ref int end, bool convertOperatorsOnly)
	{
		bool isParenthesized = ExpressionHelper.IsEnclosedInParentheses(line, start, end);

		if (isParenthesized)
		{
			end++;
			start--;
		}

		try
		{
			string variableName = line.Substring(start, end - start);

			if (!convertOperatorsOnly)
			{
				if (AppCore.IsCancelled)
				{
					return;
				}

				int innerStart;
				int innerEnd;
				// An inner access inside the span is converted first by a recursive call whose end
				// is exclusive, hence innerEnd + 1.
				if (QualifiedAccess.TryGetInnerAccess(line, start, end, out innerStart, out innerEnd))
				{
					int innerEndPosition = innerEnd + 1;
					ConvertVariable(typeInfo, ref line, false, names, ref position, ref innerStart, ref innerEndPosition, false);
					// If the variable text no longer starts at start, the inner conversion changed
					// the line, so the span is moved to the new position when it is found and this
					// call stops.
					int newStart = StringHelper.IndexOfWholeWord(line, variableName, start, true);

					if (newStart != start)
					{
						if (newStart > -1)
						{
							start = newStart;
							end = start + variableName.Length;
						}

						return;
					}
				}
			}

			bool firstPass = true;
			// The first pass always runs. Later passes run only while the current type can yield
			// an element type, and a null from GetElementTypeAccess ends the method.
			while (firstPass || typeInfo.IsIndexableCollection || typeInfo.indexerElementType != null || typeInfo.ArraySuffix.Length > 0)
			{
				if (firstPass)
				{
					firstPass = false;
				}
				else
				{
					ElementAccess access;
					typeInfo = typeInfo.GetElementTypeAccess(ref line, ref variableName, ref end, out access);
					if (typeInfo == null)
					{
						return;
					}
				}

				if (convertOperatorsOnly)
				{
					if (!typeInfo.IsPointer)
					{
						if (typeInfo.HasIndirectionOperator)
						{
							MemberConversions.ConvertIndirection(ref line, variableName, typeInfo.TypeName, typeInfo.indirectionOperator.MethodName, false, ref start, ref end);
						}
						if (typeInfo.HasDereferenceOperator)
						{
							MemberConversions.ConvertDereference(ref line, typeInfo.TypeName, typeInfo.dereferenceOperator.MethodName, end);
						}
					}
				}
				else
				{
					bool pointerConverted = false;
					// Reports whether the pointer access was rewritten; ConvertAssignments uses it
					// for address-of and value-copy handling.
					if (typeInfo.IsPointer)
					{
						OperatorConversions.ConvertPointerAccess(ref line, ref start, ref end, out pointerConverted);
					}
					if (typeInfo.explicitCastOperator != null)
					{
						typeInfo.explicitCastOperator.ConvertExplicitCast(ref line, variableName, ref start, ref end);
					}
					foreach (OperatorOverload assignmentOperator in typeInfo.assignmentOperators)
					{
						if (OperatorConversions.TryConvertOperator(assignmentOperator, ref line, typeInfo.TypeName, variableName, ref start, ref end))
						{
							break;
						}
					}

					// && binds tighter than ||, so this covers single-dimension arrays and char
					// pointers.
					if (typeInfo.ArraySuffix.Length > 0 && !typeInfo.isMultiDimensionalArray || typeInfo.IsCharPointer)
					{
						MemberConversions.ConvertArrayAssignment(ref line, variableName, ref start, ref end);
					}

					ConvertAssignments(ref line, typeInfo, variableName, pointerConverted, ref start, ref end);

					typeInfo.metaTypeConverter.Convert(ref line, ref start, ref end);

					// After an array, a match of array access or array method call ends the
					// conversion. Otherwise the loop continues so that GetElementTypeAccess can
					// try a subscript, and at the end of the line that returns null and stops.
					if (typeInfo.ArraySuffix.Length > 0)
					{
						if (end >= line.Length)
						{
							continue;
						}
						else if (CollectionConversions.TryConvertArrayAccess(ref line, variableName, start, end))
						{
							return;
						}
						else if (!MemberConversions.ConvertArrayMethodCall(ref line, variableName, typeInfo.TypeName, start))
						{
							continue;
						}

						return;
					}
					else
					{
						MemberDescriptor convertedMember;
						if (typeInfo.typeMembers != null && MemberConverter.TryConvertMember(ref line, typeInfo.typeMembers, variableName, ref start, ref end, out convertedMember))
						{
							return;
						}

						// An integral variable gets enum operands on its right converted. An enum
						// variable gets an int cast when used as an index and, outside
						// declarations, its comparisons converted.
						if (typeInfo.isIntegral)
						{
							ConvertEnumOperand(ref line, typeInfo.TypeName, ref start, ref end);
						}
						else if (typeInfo.IsEnum)
						{
							InsertIntCastForEnumIndex(ref line, variableName, ref start, ref end);

							if (!isDeclaration)
							{
								IntegralConversions.ConvertEnumComparison(ref line, variableName, typeInfo.TypeName, start, end);
							}
						}
						else if (typeInfo.isObject)
						{
							CollectionConversions.ConvertObjectMembers(ref line, ref end);
						}
						else if (typeInfo.isClass)
						{
							CollectionConversions.ConvertClassMembers(ref line, ref end);
						}

						if (typeInfo.HasIndexer && typeInfo.indexers != null)
						{
							foreach (IndexerInfo indexer in typeInfo.indexers)
							{
								IndexerConversions.ConvertAccessor(ref line, end, indexer.Name, "get", "set");
							}
						}
						// MaskUnsignedRead runs only for non-pointer integral reads outside
						// declarations; when it changes the line, the integral wrapper conversion
						// is skipped.
						bool masked = typeInfo.isIntegral && !typeInfo.IsPointer && !isDeclaration && IntegralConversions.MaskUnsignedRead(ref line, typeInfo.TypeName, ref start, ref end);
						if (typeInfo.hasIntegralWrapper && !masked)
						{
							IntegralConversions.ConvertWrapper(ref line, typeInfo.integralWrapper, variableName, ref start, ref end);
						}

						// Only the first matching category in this chain is applied, so a type
						// with several flags uses the earliest one.
						if (typeInfo.isString || typeInfo.IsCharPointer)
						{
							ConvertStringUsage(ref line, typeInfo.isString, typeInfo.IsCharPointer, typeInfo.IsPointer, isDeclaration, variableName, ref start, ref end);
						}
						else if (typeInfo.isVector)
						{
							CollectionConversions.ConvertVector(ref line, variableName, typeInfo.TypeArguments, ref start, ref end);
						}
						else if (typeInfo.isLinkedList)
						{
							CollectionConversions.ConvertLinkedList(ref line, variableName, typeInfo.TypeArguments, ref start, ref end);
						}
						else if (typeInfo.isQueue)
						{
							CollectionConversions.ConvertQueue(ref line, typeInfo.TypeArguments, ref start, ref end);
						}
						else if (typeInfo.isStack)
						{
							CollectionConversions.ConvertStack(ref line, typeInfo.TypeArguments, ref start, ref end);
						}
						else if (typeInfo.isMap)
						{
							CollectionConversions.ConvertMap(ref line, variableName, ref start, ref end);
						}
						else if (typeInfo.isSet)
						{
							CollectionConversions.ConvertSet(ref line, variableName, ref start, ref end);
						}
						else if (typeInfo.isJavaCollection || typeInfo.isStringIterator)
						{
							CollectionConversions.ConvertIterable(ref line, variableName, typeInfo.isStringIterator, typeInfo.isJavaMap, ref start, ref end);

							if (typeInfo.iteratedType != null)
							{
								// Converts the same span again using the element type, for example
								// as char for a string iterator.
								ConvertVariable(typeInfo.iteratedType, ref line, isDeclaration, names, ref position, ref start, ref end, convertOperatorsOnly);
							}
						}
						else if (typeInfo.isRuntimeException)
						{
							CollectionConversions.ConvertRuntimeException(ref line, end);
						}
						else if (typeInfo.isPair)
						{
							CollectionConversions.ConvertPair(ref line, variableName, typeInfo.TypeArguments, ref start, ref end);
						}
						else if (typeInfo.isNullableWrapper)
						{
							CollectionConversions.ConvertNullableWrapper(ref line, variableName, typeInfo.wrappedTypeName, ref start, ref end);
						}
						else if (typeInfo.HasCallOperator)
						{
							MemberConversions.ConvertTypeConversion(ref line, end);
						}
					}
				}
			}
		}
		finally
		{
			// Runs on every return path, so callers always get the span without the parentheses.
			if (isParenthesized)
			{
				start++;
				end--;
			}
		}
	}

	/// <summary>
	/// Steps run in this order: normalize the variable text, space "]=" and convert initializers,
	/// address-of and copies for arrays, value-type copy for assignments and returns, and finally a
	/// general copy when the type needs one.
	/// </summary>
	private static void ConvertAssignments(ref string line, VariableTypeInfo typeInfo, string variableName, bool pointerConverted, ref int start, ref int end)
	{
		ExpressionHelper.NormalizeVariable(ref line, variableName);

		if (typeInfo.isArray)
		{
			line = StringHelper.ReplaceWord(line, "]=", "] =", true, true);
		}

		if (typeInfo.isArray)
		{
			ArrayConversions.ConvertInitializer(ref line, variableName, ref start, ref end);
		}

		// Skipped when ConvertPointerAccess already rewrote the access.
		if (!pointerConverted && (typeInfo.IsPointer || typeInfo.isString || typeInfo.isArray))
		{
			ArrayConversions.ConvertAddressOf(ref line, end);
		}

		if (typeInfo.isArray)
		{
			ArrayConversions.ConvertCopy(ref line, variableName, ref start, ref end);
		}

		if (!typeInfo.isString && !typeInfo.isArray && !typeInfo.IsReference && !typeInfo.IsCharPointer)
		{
			// Value-type copy handling applies to non-pointer variables, to this and super, and to
			// a dereferenced pointer assigned as a whole ("*p = v;").
			if (pointerConverted || !typeInfo.IsPointer || variableName == "this" || variableName == "super")
			{
				if (Options.Instance.CopyValueTypes)
				{
					// Applies when only whitespace precedes the variable and the trimmed statement
					// starts with an assignment to it, as in "p = q;".
					if (string.IsNullOrWhiteSpace(line.Substring(0, start)) && StringHelper.StartsWithAt(StringOps.TrimWhitespace(line), 0, variableName + "=", false, true))
					{
						MemberConversions.ConvertValueTypeAssignment(ref line, variableName, typeInfo.Kind, typeInfo.IsPointer, typeInfo.TypeName, typeInfo.TypeArguments, pointerConverted);
					}
					else if (line.Substring(0, start).Trim() == Keywords.Return && StringHelper.NextNonWhitespaceChar(line, end) == ';')
					{
						MemberConversions.ConvertValueTypeReturn(ref line, variableName, typeInfo, ref start, ref end);
					}
				}
			}
		}

		if (typeInfo.needsCopyConversion)
		{
			ArrayConversions.ConvertCopy(ref line, variableName, ref start, ref end);
		}

	}

	/// <summary>
	/// Char-pointer operations run first, then string members. A subscript assignment "s[i] = c" is
	/// rewritten and ends the method. Otherwise character comparisons, then string equality or
	/// ordering, and finally char-pointer arithmetic are tried.
	/// </summary>
	private static void ConvertStringUsage(ref string line, bool isString, bool isCharPointer, bool isPointer, bool isDeclaration, string variableName, ref int start, ref int end)
	{
		if (isCharPointer && !isDeclaration)
		{
			ConvertCharPointerOperations(ref line, variableName, start, end);
		}

		if (isString)
		{
			CollectionConversions.ConvertStringMembers(ref line, variableName, ref start, ref end);
		}

		// Only a single '=' after the closing bracket counts, so "s[i] == c" is not treated as an
		// assignment.
		if (!isPointer && !isDeclaration && StringHelper.NextNonWhitespaceChar(line, end) == '[')
		{
			int position;
			position = line.IndexOf('[', end);

			int closePos = BracketHelper.FindClosing(line, position);

			if (closePos > -1 && closePos + 1 < line.Length && StringHelper.NextNonWhitespaceChar(line, closePos + 1) == '=')
			{
				int equalsPos = line.IndexOf('=', closePos + 1);

				// we need to check for a '=' as opposed to '=='
				if (equalsPos + 1 < line.Length && StringHelper.NextNonWhitespaceChar(line, equalsPos + 1) != '=')
				{
					ConvertCharacterAssignment(ref line, variableName, position, closePos);
					return;
				}
			}
		}

		if (isCharPointer)
		{
			IntegralConversions.ConvertCharComparison(ref line, end);
		}

		if (isString)
		{
			IntegralConversions.ConvertCharComparison(ref line, end);

			if (ConvertStringEquality(ref line, variableName, ref start, ref end))
			{
				return;
			}
			else if (ConvertStringComparison(ref line, variableName, start, end))
			{
				return;
			}
		}

		if (isCharPointer)
		{
			MemberConversions.ConvertCharPointerArithmetic(ref line, ref start, ref end);
		}
	}

	/// <summary>
	/// Has two forms. When the variable is on the left, "s == t" becomes "s.equals(t)" and "s !=
	/// t;" becomes "! s.equals(t);". When the variable is on the right, "x == s" becomes
	/// "s.equals(x)". Comparisons with null on the left form, operands preceded by a ')' or by an
	/// operator in EqualityPrecedingOperators are left alone. start and end are updated to the
	/// moved variable.
	/// </summary>
	private static bool ConvertStringEquality(ref string line, string variableName, ref int start, ref int end)
	{
		bool isEquals;
		bool isNotEquals;
		char nextChar;

		if (end < line.Length)
		{
			if (line.Substring(0, start).EndsWith(')'))
			{
				return false;
			}

			isEquals = StringHelper.StartsWithAt(line, end, "==", true, true);

			if (isEquals)
			{
				isNotEquals = false;
			}
			else
			{
				isNotEquals = StringHelper.StartsWithAt(line, end, "!=", true, true);
			}

			if (isEquals || isNotEquals)
			{
				int operatorPos;
				string argument;
				int argumentEnd;

				string replacement;

				if (start > 0)
				{
					char previousChar = StringHelper.PreviousNonWhitespaceChar(line, start - 1);

					if (EqualityPrecedingOperators.Contains(previousChar))
					{
						return false;
					}
				}

				if (isEquals)
				{
					operatorPos = StringOps.IndexOfOrdinal(line, "==", end);
				}
				else
				{
					operatorPos = StringOps.IndexOfOrdinal(line, "!=", end);
				}

				argument = ExpressionHelper.GetExpressionAfter(line, operatorPos + 1, ArgumentOptions.None).Trim();
				argumentEnd = StringOps.IndexOfOrdinal(line, argument, operatorPos) + argument.Length;

				if (argument == "null")
				{
					return false;
				}

				replacement = ".equals(" + argument + ")";
				line = StringOps.ReplaceRange(line, end, argumentEnd - end, replacement);

				if (isNotEquals) // !=
				{
					line = line.Insert(start, "! ");
					start += "! ".Length;
					end += "! ".Length;

					// Adds a space before the inserted "! " when the character before it is not a
					// space.
					if (start > 2 && line[start - 3] != ' ')
					{
						line = line.Insert(start - 2, " ");
						start++;
						end++;
					}
				}

				return true;
			}
		}

		if (end == line.Length)
		{
			nextChar = '\0';
		}
		else
		{
			nextChar = StringHelper.NextNonWhitespaceChar(line, end);
		}

		// When the variable is followed by a member access, call, subscript or '+', it is not a
		// whole right operand, so the right-hand form is skipped.
		if (nextChar == '.' || nextChar == '(' || nextChar == '[' || nextChar == '+')
		{
			return false;
		}

		isEquals = false;
		isNotEquals = false;
		if (StringHelper.EndsWithAt(line, start - 1, "==", true, true))
		{
			isEquals = true;
		}
		else if (StringHelper.EndsWithAt(line, start - 1, "!=", true, true))
		{
			isNotEquals = true;
		}

		if (isEquals || isNotEquals)
		{
			int operatorPos;
			if (isEquals)
			{
				operatorPos = StringOps.LastIndexOfOrdinal(line, "==", start);
			}
			else
			{
				operatorPos = StringOps.LastIndexOfOrdinal(line, "!=", start);
			}

			string argument = ExpressionHelper.GetExpressionBefore(line, operatorPos, ArgumentOptions.None).Trim();

			if (argument.Length > 0)
			{
				int argumentPos = StringOps.LastIndexOfOrdinal(line, argument, operatorPos);
				string replacement = variableName + ".equals(" + argument + ")";
				// Replaces everything from the left operand through the variable with
				// "variable.equals(left)".
				line = StringOps.ReplaceRange(line, argumentPos, end - argumentPos, replacement);

				// The variable has moved to the front of the replacement, so the span is located
				// again from argumentPos.
				start = StringHelper.IndexOfWholeWord(line, variableName, argumentPos, true);
				end = start + variableName.Length;

				if (isNotEquals) // !=
				{
					line = line.Insert(argumentPos, "! ");
					start += "! ".Length;
					end += "! ".Length;
					if (argumentPos > 0 && line[argumentPos - 1] != ' ')
					{
						line = line.Insert(argumentPos, " ");
						start++;
						end++;
					}
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Rewrites ordering comparisons as compareTo; for example "a &lt; b" becomes "a.compareTo(b)
	/// &lt; 0". Shift operators are excluded, and a '&gt;' preceded by '&lt;' or ',' is left alone.
	/// It returns true whenever an operator was recognized, even if the argument was null and
	/// nothing was replaced.
	/// </summary>
	private static bool ConvertStringComparison(ref string line, string variableName, int start, int end)
	{
		if (end < line.Length)
		{
			if (line.Substring(0, start).EndsWith(')'))
			{
				return false;
			}

			string comparisonOperator = "";

			char operatorChar = StringHelper.NextNonWhitespaceChar(line, end);

			if (operatorChar == '<')
			{
				if (StringHelper.StartsWithAt(line, end, "<<", true, true))
				{
					return false;
				}

				line = StringHelper.ReplaceWord(line, variableName + "<", variableName + " <", false, true);

				if (end < line.Length && StringHelper.StartsWithAt(line, end, "<=", true, true))
				{
					comparisonOperator = "<=";
				}
				else
				{
					comparisonOperator = "<";
				}
			}
			else if (operatorChar == '>')
			{
				if (StringHelper.StartsWithAt(line, end, ">>", true, true))
				{
					return false;
				}

				char previousChar;
				if (start > 0)
				{
					previousChar = StringHelper.PreviousNonWhitespaceChar(line, start - 1);
				}
				else
				{
					previousChar = '\0';
				}

				if (previousChar != '<' && previousChar != ',')
				{
					line = StringHelper.ReplaceWord(line, variableName + ">", variableName + " >", false, true);

					if (end < line.Length && StringHelper.StartsWithAt(line, end, ">=", true, true))
					{
						comparisonOperator = ">=";
					}
					else
					{
						comparisonOperator = ">";
					}
				}
			}

			if (comparisonOperator.Length > 0)
			{
				if (start > 0)
				{
					char previousChar = StringHelper.PreviousNonWhitespaceChar(line, start - 1);

					if (ComparisonPrecedingOperators.Contains(previousChar))
					{
						return false;
					}
				}

				// Offset of the character after the operator, assuming one character between the
				// variable end and the operator; a space is inserted there when missing so that
				// the argument is separated.
				int afterOperator = end + 1 + comparisonOperator.Length;

				if (line[afterOperator] != ' ')
				{
					line = line.Insert(afterOperator, " ");
				}

				int operatorPos = StringOps.IndexOfOrdinal(line, comparisonOperator, end);
				string argument = ExpressionHelper.GetExpressionAfter(line, operatorPos + comparisonOperator.Length - 1, ArgumentOptions.None);

				if (argument.Trim() != "null")
				{
					int argumentEnd = StringOps.IndexOfOrdinal(line, argument, operatorPos) + argument.Length;
					line = StringOps.ReplaceRange(line, end, argumentEnd - end, ".compareTo(" + argument.Trim() + ") " + comparisonOperator + " 0");
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Inserts "(int)" before an enum variable used as an index, as in "a[e]" or the last index in
	/// "a[i, e]"; then it moves the span to the shifted variable.
	/// </summary>
	private static void InsertIntCastForEnumIndex(ref string line, string variableName, ref int start, ref int end)
	{
		bool isIndex = false;
		if (start > 0)
		{
			if (StringHelper.PreviousNonWhitespaceChar(line, start - 1) == '[')
			{
				isIndex = true;
			}
			else if (StringHelper.PreviousNonWhitespaceChar(line, start - 1) == ',' && end < line.Length && StringHelper.NextNonWhitespaceChar(line, end) == ']')
			{
				isIndex = true;
			}
		}

		if (isIndex)
		{
			line = line.Insert(start, "(int)");

			start = StringHelper.IndexOfWholeWord(line, variableName, start, true);
			end = start + variableName.Length;
		}
	}

	/// <summary>
	/// Applies only when the line starts with "name[". It replaces the whole statement, so "s[i] =
	/// 'x';" becomes "s = &lt;helper class&gt;.changeCharacter(s, i, 'x');" with the leading
	/// whitespace kept. It also registers the string helper class as required.
	/// </summary>
	private static void ConvertCharacterAssignment(ref string line, string variableName, int openPos, int closePos)
	{
		if (StringHelper.StartsWithAt(line, 0, variableName + "[", true, true))
		{
			int equalsPos = line.IndexOf('=', closePos);
			string assignedValue = line.Substring(equalsPos + 1).Trim().TrimEnd(';');
			string index = BracketHelper.GetContents(line, openPos);

			string functionName = "changeCharacter";

			line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + HelperClasses.StringFunctionsClassNamePackageQualified + "." + functionName + "(" + variableName + ", " + index + ", " + assignedValue + ");";

			HelperUsage.Require(HelperClass.StringFunctionsHelper);
		}
	}

	/// <summary>
	/// Maps C string idioms onto Java strings. "p[0]=0" becomes an empty string literal assignment
	/// and "p[n]=0" becomes "p = p.substring(0, n);". Both "p++;" and "++p;" become "p = p + 1;",
	/// "p +=" becomes "p = p +", and "p + n" with an integral n becomes "p.substring(n)".
	/// </summary>
	private static void ConvertCharPointerOperations(ref string line, string variableName, int start, int end)
	{
		string trimmedLine = StringOps.TrimWhitespace(line);

		if (StringOps.EndsWithOrdinal(trimmedLine.TrimEnd(';'), "]=0"))
		{
			if (trimmedLine.TrimEnd(';') == variableName + "[0]=0")
			{
				line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + JavaLiterals.EmptyString + ";";
				return;
			}

			int closePos = line.LastIndexOf(']');
			int openPos = BracketHelper.FindOpening(line, closePos);

			// Only a statement that consists of the variable and a single subscript assignment is
			// truncated.
			if (openPos > -1 && trimmedLine == variableName + StringOps.TrimWhitespace(line.Substring(openPos)))
			{
				string index = BracketHelper.GetContents(line, openPos, closePos);

				line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + variableName + ".substring(0, " + index + ");";

				return;
			}
		}

		line = StringHelper.ReplaceAll(line, variableName + "+", variableName + " +", true, true);

		if (StringOps.TrimWhitespace(line) == variableName + "++;")
		{
			line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + variableName + " + 1;";
		}
		else if (StringOps.TrimWhitespace(line) == "++" + variableName + ";")
		{
			line = StringHelper.GetLeadingWhitespace(line) + variableName + " = " + variableName + " + 1;";
		}

		if (StringOps.StartsWithOrdinal(StringOps.TrimWhitespace(line), variableName + "+="))
		{
			line = StringHelper.ReplaceWord(line, "+=", "= " + variableName + " +", false, true);
		}

		if (end < line.Length && StringHelper.NextNonWhitespaceChar(line, end) == '+')
		{
			int plusOpPos = line.IndexOf('+', end) + 1;

			// A following '+' or '=' means increment or compound assignment, which this method
			// does not convert.
			if (line[plusOpPos] == '+' || line[plusOpPos] == '=')
			{
				// pre or post increment operator
				return;
			}

			if (line[plusOpPos] != ' ')
			{
				line = line.Insert(plusOpPos, " ");
			}

			string argument = ExpressionHelper.GetExpressionAfter(line, plusOpPos, ArgumentOptions.None);

			// Only integer literals or integral identifiers are turned into substring offsets;
			// other right operands, such as string concatenation, stay as they are.
			if (NumericLiterals.IsIntegerLiteral(argument) || IdentifierHelper.IsIdentifier(argument) && SafeTypes.IsIntegralType(SafeTypes.GetExpressionType(argument, false)))
			{
				int argEndPos = StringOps.IndexOfOrdinal(line, argument, plusOpPos) + argument.Length;
				string substringCall = variableName + ".substring(" + argument.Trim() + ")";
				line = StringOps.ReplaceRange(line, start, argEndPos - start, substringCall);

				// Removes a String.valueOf wrapper around the new substring call, since it already
				// yields a String.
				line = StringHelper.ReplaceAll(line, "String.valueOf(" + substringCall + ")", substringCall, true, true);
			}
		}
	}

	/// <summary>
	/// For an integral variable followed by an operator character, appends ".getValue()" to a right
	/// operand that is an enum constant, so "x &amp; Flags.A" becomes "x &amp; Flags.A.getValue()".
	/// A compound operand is wrapped first, giving "(a | b).getValue()". Logical "&amp;&amp;" and
	/// "||" are skipped.
	/// </summary>
	private static void ConvertEnumOperand(ref string line, string typeName, ref int start, ref int end)
	{
		if (end < line.Length)
		{
			char operatorChar = StringHelper.NextNonWhitespaceChar(line, end);

			if (TypeClassifier.OperatorCharacters.Contains(operatorChar))
			{
				int operatorPos = line.IndexOf(operatorChar, end);

				if (operatorPos + 1 < line.Length)
				{
					if (operatorChar == '&' && line[operatorPos + 1] == '&')
					{
						return;
					}

					if (operatorChar == '|' && line[operatorPos + 1] == '|')
					{
						return;
					}

					string argument = ExpressionHelper.GetExpressionAfter(line, operatorPos, ArgumentOptions.None).Trim();

					if (ConversionContext.Current.IsEnumConstant(argument))
					{
						int argumentPos = StringOps.IndexOfOrdinal(line, argument, operatorPos + 1);

						// A compound enum operand is parenthesised before getValue is applied.
						if (ExpressionHelper.IsCompoundExpression(argument))
						{
							line = line.Insert(argumentPos, "(");
							// The extra + 1 accounts for the '(' just inserted before the operand.
							line = line.Insert(argumentPos + 1 + argument.Length, ").getValue()");
							return;
						}

						line = line.Insert(argumentPos + argument.Length, ".getValue()");
					}
				}
			}
		}
	}

	/// <summary>
	/// Characters that, when they come just before the variable, make string equality or comparison
	/// conversion skip the occurrence; the equality list also contains '&lt;' and '&gt;'.
	/// </summary>
	private static readonly char[] EqualityPrecedingOperators = {'+', '-', '!', '~', '*', '/', '%', '<', '>'};
	private static readonly char[] ComparisonPrecedingOperators = {'+', '-', '!', '~', '*', '/', '%'};
}
