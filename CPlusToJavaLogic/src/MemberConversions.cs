using System.Collections.Generic;

/// <summary>
/// VariableTypeInfo's names for the variable-usage rewrites in VariableConversionHelper, plus
/// the member tables of library types (GetMembers).
/// </summary>
internal static class MemberConversions
{
	/// <summary>"p = malloc(n * sizeof(T))" on an array variable becomes "p = new T[n]".</summary>
	public static bool ConvertArrayMethodCall(ref string line, string variableName, string typeName, int start)
		=> VariableConversionHelper.ConvertAllocationToArray(ref line, variableName, typeName, start);

	/// <summary>"*p" on a type with an overloaded unary '*' becomes "p.method()".</summary>
	public static void ConvertIndirection(ref string line, string variableName, string typeName, string methodName, bool isStatic, ref int start, ref int end)
		=> VariableConversionHelper.ConvertPointerCast(ref line, variableName, typeName, methodName, isStatic, ref start, ref end);

	/// <summary>"p->x" on a type with an overloaded '->' becomes "p.method().x".</summary>
	public static void ConvertDereference(ref string line, string typeName, string methodName, int end)
		=> VariableConversionHelper.ConvertArrowAfterGetter(ref line, typeName, methodName, end);

	/// <summary>"*p" and "*(p + 1)" on an array or char pointer become "p[0]" and "p[1]".</summary>
	public static void ConvertArrayAssignment(ref string line, string variableName, ref int start, ref int end)
		=> VariableConversionHelper.ConvertPointerDereference(ref line, variableName, ref start, ref end);

	/// <summary>A char pointer given "new char[n]" or a char list becomes a String.</summary>
	public static void ConvertCharPointerArithmetic(ref string line, ref int start, ref int end)
		=> VariableConversionHelper.ConvertCharArrayToString(ref line, ref start, ref end);

	/// <summary>A call through an object with operator() gets the functor method name.</summary>
	public static void ConvertTypeConversion(ref string line, int end)
		=> VariableConversionHelper.InsertFunctorMethodCall(ref line, end);

	/// <summary>"a = b;" on a value type becomes "a = new T(b);" or "a.copyFrom(b);".</summary>
	public static void ConvertValueTypeAssignment(ref string line, string variableName, ClassType kind, bool isPointer, string typeName, string typeArguments, bool isCopyTarget)
		=> VariableConversionHelper.ConvertCopyAssignment(ref line, variableName, kind, isPointer, typeName, typeArguments, isCopyTarget);

	/// <summary>"return a;" on a value type returns a copy made with the copy constructor.</summary>
	public static void ConvertValueTypeReturn(ref string line, string variableName, VariableTypeInfo typeInfo, ref int start, ref int end)
		=> VariableConversionHelper.ConvertCopyConstructor(ref line, variableName, typeInfo, ref start, ref end);

	/// <summary>
	/// The members of a library type whose Java names differ, for the type itself or, failing
	/// that, for its first library base type; null when there are none. For example
	/// std::atomic's load() is get(), std::stringstream's str() is toString().
	/// </summary>
	public static IReadOnlyList<MemberDescriptor> GetMembers(string typeName, string typeArguments, List<BaseTypeReference> baseTypes)
	{
		IReadOnlyList<MemberDescriptor> members = MembersOf(typeName);
		if (members == null && baseTypes != null)
		{
			foreach (BaseTypeReference baseType in baseTypes)
			{
				members = MembersOf(baseType.FullName) ?? MembersOf(baseType.SourceName);
				if (members != null)
					break;
			}
		}
		return members;
	}

	private static IReadOnlyList<MemberDescriptor> MembersOf(string typeName)
	{
		string name = (typeName ?? "").Trim();
		if (name.StartsWith("std::"))
			name = name.Substring("std::".Length);
		TemplateArgs.RemoveIndexingTemplate(ref name);

		switch (name)
		{
			case "atomic":
			case "atomic_int":
			case "atomic_long":
			case "atomic_bool":
			case "java.util.concurrent.atomic.AtomicInteger":
			case "java.util.concurrent.atomic.AtomicLong":
			case "java.util.concurrent.atomic.AtomicBoolean":
				return AtomicMembers;
			case "stringstream":
			case "ostringstream":
			case "wstringstream":
			case "wostringstream":
				return StringStreamMembers;
			case "unique_ptr":
			case "shared_ptr":
			case "weak_ptr":
				return SmartPointerMembers;
			case "thread":
			case "jthread":
			case "Thread":
			case "java.lang.Thread":
				return ThreadMembers;
			case "mutex":
			case "recursive_mutex":
			case "timed_mutex":
			case "java.util.concurrent.locks.ReentrantLock":
				return MutexMembers;
			case "bitset":
			case "java.util.BitSet":
				return BitSetMembers;
			default:
				return null;
		}
	}

	private static readonly MemberDescriptor[] AtomicMembers =
	{
		new MemberDescriptor("load", "get", 0), new MemberDescriptor("store", "set", 1), new MemberDescriptor("exchange", "getAndSet", 1),
		new MemberDescriptor("fetch_add", "getAndAdd", 1), new MemberDescriptor("fetch_sub", "getAndAdd", 1, "-"),
		new MemberDescriptor("compare_exchange_strong", "compareAndSet", 2), new MemberDescriptor("compare_exchange_weak", "weakCompareAndSetPlain", 2)
	};

	private static readonly MemberDescriptor[] StringStreamMembers =
	{
		new MemberDescriptor("str", "toString", 0)
	};

	private static readonly MemberDescriptor[] SmartPointerMembers =
	{
		// p.get() is the object itself in Java.
		new MemberDescriptor("get", "", 0), new MemberDescriptor("lock", "", 0)
	};

	private static readonly MemberDescriptor[] ThreadMembers =
	{
		new MemberDescriptor("joinable", "isAlive", 0), new MemberDescriptor("get_id", "getId", 0)
	};

	private static readonly MemberDescriptor[] MutexMembers =
	{
		new MemberDescriptor("try_lock", "tryLock", 0)
	};

	private static readonly MemberDescriptor[] BitSetMembers =
	{
		new MemberDescriptor("test", "get", 1), new MemberDescriptor("reset", "clear", -1), new MemberDescriptor("count", "cardinality", 0),
		new MemberDescriptor("flip", "flip", 1), new MemberDescriptor("none", "isEmpty", 0)
	};
}
