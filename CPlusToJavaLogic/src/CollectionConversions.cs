/*
 * Rewrites, in place, the text that follows one occurrence of a variable in a converted line, with
 * one public method for each type family: arrays, Class and Object members, iterators, lists,
 * maps, optionals, pairs, queues, exceptions, sets, stacks, strings and vectors. Most of them go
 * through RenameMembers, which asks StatementScan.TryGetMember for the member access right after
 * end and splices in whatever the type's lambda returns; null means no change. The container
 * methods first run ConvertIndexing or ConvertMembershipTest and then RenameMembers, and each step
 * re-reads line from end, so an earlier rewrite changes what the later step sees. RenameMembers
 * rewrites at most one member access per call. Methods that delete text before the variable move
 * start and end so they still delimit the name.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Rewrites the uses of one variable of a C++ standard library type (or of a Java library type)
/// into the Java collection and string API: "v.push_back(x)" becomes "v.add(x)", "m[k] = x"
/// becomes "m.put(k, x)", "s.substr(1, 2)" becomes "s.substring(1, 1 + 2)". start and end delimit
/// the variable name in line; text after end is rewritten, so they stay valid.
/// </summary>
internal static class CollectionConversions
{
    /// <summary>
    /// Java arrays know their length: "a.size()" and "a.length()" become "a.length", and the C
    /// idiom "sizeof(a) / sizeof(a[0])" becomes "a.length". Returns true when a rewrite was made.
    /// </summary>
    public static bool TryConvertArrayAccess(ref string line, string variableName, int start, int end)
    {
        // The member after end must be a call with no arguments. That is why "a.size()" is
        // rewritten but a bare "a.size" is left alone. openParen is -1 when there is no call.
        if (StatementScan.TryGetMember(line, end, out string member, out int memberStart, out int memberEnd, out int openParen, out _, out List<string> arguments)
            && openParen > -1 && arguments.Count == 0 && (member == "size" || member == "length" || member == "Length"))
        {
            // This turns "a.size()" into "a.length". The replaced span therefore covers the dot,
            // the name and the empty parentheses.
            line = StatementScan.Replace(line, memberStart, memberEnd - memberStart, ".length");
            return true;
        }

        // sizeof(a) / sizeof(a[0]) or sizeof(a) / sizeof(*a)
        int before = StatementScan.PreviousNonSpace(line, start - 1);
        // Checks whether the array name is the argument of a sizeof. For "n = sizeof(a) /
        // sizeof(a[0]);" the '(' sits just before "a", and the text before it trims to "n =
        // sizeof".
        if (before > -1 && line[before] == '(' && line.Substring(0, before).TrimEnd().EndsWith("sizeof"))
        {
            // This is where the sizeof keyword starts. In the example the trimmed prefix is 10
            // characters long, minus 6 gives 4, the index of its 's'.
            int sizeofStart = line.Substring(0, before).TrimEnd().Length - "sizeof".Length;
            int close = Brackets.FindClosing(line, before);
            int slash = close == -1 ? -1 : StatementScan.NextNonSpace(line, close + 1);
            if (slash > -1 && line[slash] == '/' && StatementScan.IsAt(line, slash + 1, "sizeof"))
            {
                // This is the first '(' after the slash, which is the second sizeof's parenthesis.
                int secondOpen = line.IndexOf('(', slash);
                int secondClose = secondOpen == -1 ? -1 : Brackets.FindClosing(line, secondOpen);
                if (secondClose > -1)
                {
                    // Spaces are removed before comparing, so "a [ 0 ]" and "* a" also match.
                    string divisor = line.Substring(secondOpen + 1, secondClose - secondOpen - 1).Replace(" ", "");
                    if (divisor == variableName + "[0]" || divisor == "*" + variableName)
                    {
                        // Replaces the whole expression, from the first sizeof through the second
                        // closing parenthesis, leaving "n = a.length;".
                        line = StatementScan.Replace(line, sizeofStart, secondClose + 1 - sizeofStart, variableName + ".length");
                        return true;
                    }
                }
            }
        }
        // False means nothing was rewritten, so the caller can try other conversions on the line.
        return false;
    }

    /// <summary>java.lang.Class members written C#-style: "t.Name" → "t.getSimpleName()", "t.FullName" → "t.getName()".</summary>
    public static void ConvertClassMembers(ref string line, ref int end)
    {
        // args is null for a plain property access, so "t.Name" is rewritten but a call "t.Name()"
        // is not. The empty variable name means no lambda here relies on it.
        RenameMembers(ref line, end, "", (name, args) =>
        {
            switch (name)
            {
                case "Name": return args == null ? ".getSimpleName()" : null;
                case "FullName": return args == null ? ".getName()" : null;
                case "Namespace": return args == null ? ".getPackageName()" : null;
                case "IsInstanceOfType": return args != null && args.Count == 1 ? ".isInstance(" + args[0] + ")" : null;
                default: return null;
            }
        });
    }

    /// <summary>Object members written C#-style: ToString, Equals, GetHashCode and GetType.</summary>
    public static void ConvertObjectMembers(ref string line, ref int end)
    {
        RenameMembers(ref line, end, "", (name, args) =>
        {
            // Only calls are rewritten. A bare "x.ToString" without parentheses stays as it is.
            if (args == null)
                return null;
            switch (name)
            {
                case "ToString": return args.Count == 0 ? ".toString()" : null;
                case "Equals": return args.Count == 1 ? ".equals(" + args[0] + ")" : null;
                case "GetHashCode": return args.Count == 0 ? ".hashCode()" : null;
                case "GetType": return args.Count == 0 ? ".getClass()" : null;
                default: return null;
            }
        });
    }

    /// <summary>
    /// Iterators and entries: over a map, "it->first" and "it->second" become "it.getKey()" and
    /// "it.getValue()"; over a string, the character iterator's "*it" stays a char.
    /// </summary>
    public static void ConvertIterable(ref string line, string variableName, bool isStringIterator, bool isJavaMap, ref int start, ref int end)
    {
        // For map entries, only non-call accesses are rewritten: "it.first" becomes "it.getKey()",
        // while "it.first()" is left alone.
        if (isJavaMap)
        {
            RenameMembers(ref line, end, variableName, (name, args) =>
            {
                if (args != null)
                    return null;
                if (name == "first")
                    return ".getKey()";
                if (name == "second")
                    return ".getValue()";
                return null;
            });
        }
        else if (isStringIterator)
        {
            // "*it" on a string iterator: the iterator already holds the character.
            int before = StatementScan.PreviousNonSpace(line, start - 1);
            // Removes the '*' and any spaces up to the name. start and end then shift left by the
            // removed count. For "c = *it;" the name starts at 5, one character is removed, and
            // start and end become 4 and 6.
            if (before > -1 && line[before] == '*' && TypeNames.IsDereferenceAt(line, before))
            {
                line = line.Remove(before, start - before);
                int removed = start - before;
                start -= removed;
                end -= removed;
            }
        }
    }

    /// <summary>std::list and std::deque as java.util.LinkedList (ArrayDeque-style names).</summary>
    public static void ConvertLinkedList(ref string line, string variableName, string typeArguments, ref int start, ref int end)
    {
        // Indexing runs before member renaming, so "l[i]" becomes a get or set call before any
        // member after end is considered.
        ConvertIndexing(ref line, end, "get", "set");
        RenameMembers(ref line, end, variableName, (name, args) =>
        {
            if (args == null)
                return null;
            switch (name)
            {
                case "push_back":
                case "emplace_back": return args.Count == 1 ? ".addLast(" + args[0] + ")" : null;
                case "push_front":
                case "emplace_front": return args.Count == 1 ? ".addFirst(" + args[0] + ")" : null;
                case "pop_back": return args.Count == 0 ? ".removeLast()" : null;
                case "pop_front": return args.Count == 0 ? ".removeFirst()" : null;
                case "front": return args.Count == 0 ? ".getFirst()" : null;
                case "back": return args.Count == 0 ? ".getLast()" : null;
                case "at": return args.Count == 1 ? ".get(" + args[0] + ")" : null;
                // This removes every equal element, just as std::list::remove does. Objects.equals
                // also copes with null elements.
                case "remove": return args.Count == 1 ? ".removeIf(item -> java.util.Objects.equals(item, " + args[0] + "))" : null;
                default: return CommonMember(name, args);
            }
        });
    }

    /// <summary>std::map and std::unordered_map as java.util.Map.</summary>
    public static void ConvertMap(ref string line, string variableName, ref int start, ref int end)
    {
        // The steps run in order. "m[k]" goes to get or put first, then "m.count(k) > 0" style
        // comparisons go to containsKey, and finally the remaining members are renamed.
        ConvertIndexing(ref line, end, "get", "put");
        ConvertMembershipTest(ref line, end, "containsKey");
        RenameMembers(ref line, end, variableName, (name, args) =>
        {
            if (args == null)
                return null;
            switch (name)
            {
                case "insert":
                case "emplace":
                case "insert_or_assign":
                    if (args.Count == 2)
                        return ".put(" + args[0] + ", " + args[1] + ")";
                    // The single-argument forms "insert(std::make_pair(k, v))" and "insert({k,
                    // v})" are split into key and value through TryGetPairArguments.
                    if (args.Count == 1 && TryGetPairArguments(args[0], out string key, out string value))
                        return ".put(" + key + ", " + value + ")";
                    return null;
                // putIfAbsent keeps an existing value, as try_emplace does in C++.
                case "try_emplace": return args.Count == 2 ? ".putIfAbsent(" + args[0] + ", " + args[1] + ")" : null;
                case "at": return args.Count == 1 ? ".get(" + args[0] + ")" : null;
                case "erase": return args.Count == 1 ? ".remove(" + args[0] + ")" : null;
                case "count":
                case "contains": return args.Count == 1 ? ".containsKey(" + args[0] + ")" : null;
                default: return CommonMember(name, args);
            }
        });
    }

    /// <summary>
    /// std::optional as java.util.Optional: has_value() → isPresent(), value() → get(),
    /// value_or(x) → orElse(x); assignments wrap the value: "o = x;" → "o = Optional.of(x);",
    /// "o = std::nullopt;" and "o.reset();" → "o = Optional.empty();"; "*o" → "o.get()". A wrapper
    /// type (TypeConversion.IsOptionalWrapper: "Integer o") holds the value itself, or null.
    /// </summary>
    public static void ConvertNullableWrapper(ref string line, string variableName, string wrappedTypeName, ref int start, ref int end)
    {
        // With a wrapper type the variable itself holds the value or null. Empty is then "null",
        // and values are stored without Optional.of.
        bool wrapper = TypeConversion.IsOptionalWrapper(wrappedTypeName);
        string empty = wrapper ? "null" : "java.util.Optional.empty()";
        int next = StatementScan.NextNonSpace(line, end);
        // The assignment branch returns without renaming any members. It also returns with the
        // line unchanged when no value expression is found after '='.
        if (next > -1 && StatementScan.IsPlainAssignment(line, next))
        {
            int valueStart = StatementScan.NextNonSpace(line, next + 1);
            int valueEnd = valueStart == -1 ? -1 : StatementScan.ExpressionEnd(line, valueStart);
            if (valueStart > -1 && valueEnd > valueStart)
            {
                string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
                string replacement;
                // For example, "o = 5;" becomes "o = java.util.Optional.of(5);" and "o =
                // std::nullopt;" becomes "o = java.util.Optional.empty();", or "o = null;" for a
                // wrapper. Values that already start with Optional. are kept as they are, so they
                // are not wrapped twice.
                if (value == "std::nullopt" || value == "nullopt" || value == "{}")
                    replacement = empty;
                else if (wrapper || value.StartsWith("java.util.Optional.") || value.StartsWith("Optional."))
                    replacement = value;
                else
                    replacement = "java.util.Optional.of(" + value + ")";
                line = StatementScan.Replace(line, valueStart, valueEnd - valueStart, replacement);
            }
            return;
        }

        int before = StatementScan.PreviousNonSpace(line, start - 1);
        // "*o" becomes "o.get()", or just "o" for a wrapper. For "x = *o;", the span from the '*'
        // at 4 through end 6 is replaced. Then start becomes 4 and end becomes 5, so ".get()" lies
        // after end.
        if (before > -1 && line[before] == '*' && TypeNames.IsDereferenceAt(line, before))
        {
            line = StatementScan.Replace(line, before, end - before, variableName + (wrapper ? "" : ".get()"));
            start = before;
            end = start + variableName.Length;
            return;
        }

        RenameMembers(ref line, end, variableName, (member, args) =>
        {
            if (args == null)
                return null;
            switch (member)
            {
                // The replacement stands in for the whole ".member()" text. So "o.has_value()" on
                // a wrapper reads "o != null", "o.value()" reads "o", and "o.reset();" reads "o =
                // null;". value_or is not rewritten for wrappers.
                case "has_value": return args.Count == 0 ? (wrapper ? " != null" : ".isPresent()") : null;
                case "value": return args.Count == 0 ? (wrapper ? "" : ".get()") : null;
                case "value_or": return args.Count == 1 && !wrapper ? ".orElse(" + args[0] + ")" : null;
                case "reset": return args.Count == 0 ? " = " + empty : null;
                case "emplace": return args.Count == 1 ? (wrapper ? " = " + args[0] : " = java.util.Optional.of(" + args[0] + ")") : null;
                default: return null;
            }
        });
    }

    /// <summary>
    /// std::pair as the Pair helper class: "p = std::make_pair(a, b)" and "p = {a, b}" become
    /// "p = new Pair&lt;A, B&gt;(a, b)" (with diamond syntax "new Pair&lt;&gt;(a, b)"); the members
    /// first and second keep their names.
    /// </summary>
    public static void ConvertPair(ref string line, string variableName, string typeArguments, ref int start, ref int end)
    {
        // Only a plain assignment right after the variable is handled. Any other use of a pair
        // leaves the line unchanged, because first and second keep their names in Java.
        int next = StatementScan.NextNonSpace(line, end);
        if (next == -1 || !StatementScan.IsPlainAssignment(line, next))
            return;
        int valueStart = StatementScan.NextNonSpace(line, next + 1);
        if (valueStart == -1)
            return;
        int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
        string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
        if (TryGetPairArguments(value, out string first, out string second))
        {
            // Explicit type arguments are written only when they are known and diamond syntax is
            // off. For "<Integer, String>", "p = {1, s};" gets "new " plus the pair class, then
            // "<Integer, String>(1, s)". Otherwise the type arguments become "<>".
            string replacement = "new " + HelperClasses.PairTupleClassNamePackageQualified + (typeArguments.Length > 0 && !Options.JavaOutput.Use_Diamond_Syntax ? typeArguments : "<>") + "(" + first + ", " + second + ")";
            line = StatementScan.Replace(line, valueStart, valueEnd - valueStart, replacement);
            // The pair helper is flagged through HelperClasses.Require only when a rewrite
            // actually happened.
            HelperClasses.Require(HelperFlagWhich.PairTuple);
        }
    }

    /// <summary>std::queue as java.util.Queue: push → add, pop → poll, front → peek.</summary>
    public static void ConvertQueue(ref string line, string typeArguments, ref int start, ref int end)
    {
        // The empty variable name means no lambda here uses it. In Java, poll removes the head and
        // peek reads it without removing it.
        RenameMembers(ref line, end, "", (name, args) =>
        {
            if (args == null)
                return null;
            switch (name)
            {
                case "push":
                case "emplace": return args.Count == 1 ? ".add(" + args[0] + ")" : null;
                case "pop": return args.Count == 0 ? ".poll()" : null;
                case "front": return args.Count == 0 ? ".peek()" : null;
                default: return CommonMember(name, args);
            }
        });
    }

    /// <summary>std::exception members: "e.what()" becomes "e.getMessage()".</summary>
    public static void ConvertRuntimeException(ref string line, int end)
    {
        // Only the call form with no arguments, "e.what()", is rewritten.
        RenameMembers(ref line, end, "", (name, args) => name == "what" && args != null && args.Count == 0 ? ".getMessage()" : null);
    }

    /// <summary>std::set and std::unordered_set as java.util.Set.</summary>
    public static void ConvertSet(ref string line, string variableName, ref int start, ref int end)
    {
        // Comparisons on count run first, so "s.count(x) == 0" becomes "!s.contains(x)". A count
        // that is not compared becomes contains in the step below.
        ConvertMembershipTest(ref line, end, "contains");
        RenameMembers(ref line, end, variableName, (name, args) =>
        {
            if (args == null)
                return null;
            switch (name)
            {
                case "insert":
                case "emplace": return args.Count == 1 ? ".add(" + args[0] + ")" : null;
                case "erase": return args.Count == 1 ? ".remove(" + args[0] + ")" : null;
                case "count":
                case "contains": return args.Count == 1 ? ".contains(" + args[0] + ")" : null;
                default: return CommonMember(name, args);
            }
        });
    }

    /// <summary>std::stack as java.util.Stack: top → peek; push, pop, size keep their names.</summary>
    public static void ConvertStack(ref string line, string typeArguments, ref int start, ref int end)
    {
        // push and pop already match java.util.Stack, so they return null and skip CommonMember.
        RenameMembers(ref line, end, "", (name, args) =>
        {
            if (args == null)
                return null;
            switch (name)
            {
                case "top": return args.Count == 0 ? ".peek()" : null;
                case "emplace": return args.Count == 1 ? ".push(" + args[0] + ")" : null;
                case "push":
                case "pop": return null;
                default: return CommonMember(name, args);
            }
        });
    }

    /// <summary>
    /// std::string as java.lang.String: size()/length() → length(), empty() → isEmpty(),
    /// c_str() and data() are dropped, at(i) and s[i] (when read) → charAt(i), substr → substring,
    /// find/rfind → indexOf/lastIndexOf, compare → compareTo; statements "s.append(x);",
    /// "s.push_back(c);" and "s.clear();" become assignments.
    /// </summary>
    public static void ConvertStringMembers(ref string line, string variableName, ref int start, ref int end)
    {
        int next = StatementScan.NextNonSpace(line, end);
        // The indexing form is handled here, and the method then returns, so no member of the same
        // access is renamed afterwards. An unmatched '[' leaves the line unchanged.
        if (next > -1 && line[next] == '[')
        {
            int close = Brackets.FindClosing(line, next);
            int afterClose = close == -1 ? -1 : StatementScan.NextNonSpace(line, close + 1);
            // An indexed assignment is left for the character-assignment rewrite.
            if (close > -1 && !(afterClose > -1 && StatementScan.IsPlainAssignment(line, afterClose)))
            {
                // For "c = s[i + 1];" the bracket span becomes ".charAt(i + 1)".
                string index = line.Substring(next + 1, close - next - 1).Trim();
                line = StatementScan.Replace(line, next, close + 1 - next, ".charAt(" + index + ")");
            }
            return;
        }

        string name = variableName;
        // This is true when only whitespace comes before the variable. Only then can append,
        // push_back and clear turn into assignments, which cannot appear inside a larger
        // expression.
        bool isStatement = line.Substring(0, start).Trim().Length == 0;
        RenameMembers(ref line, end, variableName, (member, args) =>
        {
            if (args == null)
                return null;
            switch (member)
            {
                case "size":
                case "length": return args.Count == 0 ? ".length()" : null;
                case "empty": return args.Count == 0 ? ".isEmpty()" : null;
                case "c_str":
                // An empty replacement drops ".c_str()" and leaves the bare string. substr() with
                // no arguments does the same.
                case "data": return args.Count == 0 ? "" : null;
                case "at": return args.Count == 1 ? ".charAt(" + args[0] + ")" : null;
                case "front": return args.Count == 0 ? ".charAt(0)" : null;
                // "s.back()" becomes "s.charAt(s.length() - 1)". name is copied from variableName
                // so the lambda can use it.
                case "back": return args.Count == 0 ? ".charAt(" + name + ".length() - 1)" : null;
                case "substr":
                    if (args.Count == 0)
                        return "";
                    if (args.Count == 1)
                        return ".substring(" + args[0] + ")";
                    // C++ takes (pos, len), while Java takes (begin, end). So "s.substr(i + 1, n)"
                    // becomes "s.substring(i + 1, (i + 1) + n)", and Parenthesize keeps operator
                    // precedence intact.
                    return args.Count == 2 ? ".substring(" + args[0] + ", " + Parenthesize(args[0]) + " + " + Parenthesize(args[1]) + ")" : null;
                // The optional second argument, the start position, keeps its place, because
                // indexOf(x, from) uses the same order.
                case "find": return args.Count == 1 || args.Count == 2 ? ".indexOf(" + string.Join(", ", args) + ")" : null;
                case "rfind": return args.Count == 1 || args.Count == 2 ? ".lastIndexOf(" + string.Join(", ", args) + ")" : null;
                case "compare": return args.Count == 1 ? ".compareTo(" + args[0] + ")" : null;
                case "starts_with": return args.Count == 1 ? ".startsWith(" + args[0] + ")" : null;
                case "ends_with": return args.Count == 1 ? ".endsWith(" + args[0] + ")" : null;
                case "contains": return args.Count == 1 ? ".contains(" + args[0] + ")" : null;
                case "append":
                case "push_back": return isStatement && args.Count == 1 ? " += " + args[0] : null;
                case "clear": return isStatement && args.Count == 0 ? " = \"\"" : null;
                default: return null;
            }
        });
    }

    /// <summary>std::vector as java.util.ArrayList.</summary>
    public static void ConvertVector(ref string line, string variableName, string typeArguments, ref int start, ref int end)
    {
        // Indexing runs first: "v[i]" becomes "v.get(i)", and "v[i] = x" becomes "v.set(i, x)".
        ConvertIndexing(ref line, end, "get", "set");
        string name = variableName;
        RenameMembers(ref line, end, variableName, (member, args) =>
        {
            if (args == null)
                return null;
            switch (member)
            {
                case "push_back":
                case "emplace_back": return args.Count == 1 ? ".add(" + args[0] + ")" : null;
                // "v.pop_back()" becomes "v.remove(v.size() - 1)", which removes the last element
                // by index.
                case "pop_back": return args.Count == 0 ? ".remove(" + name + ".size() - 1)" : null;
                case "at": return args.Count == 1 ? ".get(" + args[0] + ")" : null;
                case "front": return args.Count == 0 ? ".get(0)" : null;
                case "back": return args.Count == 0 ? ".get(" + name + ".size() - 1)" : null;
                case "reserve": return args.Count == 1 ? ".ensureCapacity(" + args[0] + ")" : null;
                case "shrink_to_fit": return args.Count == 0 ? ".trimToSize()" : null;
                // ArrayList has no way to ask for its capacity, so the current size stands in for
                // it.
                case "capacity": return args.Count == 0 ? ".size()" : null;
                default: return CommonMember(member, args);
            }
        });
    }

    /// <summary>The members all containers share: size, empty, clear.</summary>
    private static string CommonMember(string name, List<string> args)
    {
        // This is the fallback for the container lambdas. A wrong argument count returns null,
        // which leaves the call unchanged.
        switch (name)
        {
            case "size": return args.Count == 0 ? ".size()" : null;
            case "empty": return args.Count == 0 ? ".isEmpty()" : null;
            case "clear": return args.Count == 0 ? ".clear()" : null;
            default: return null;
        }
    }

    /// <summary>
    /// Rewrites the member access right after end. map receives the member name and its
    /// arguments (null when it is not a call) and returns the replacement for ".name(...)", or
    /// null to leave it.
    /// </summary>
    private static void RenameMembers(ref string line, int end, string variableName, Func<string, List<string>, string> map)
    {
        // When nothing follows end as a member access, the line is left alone.
        if (!StatementScan.TryGetMember(line, end, out string member, out int memberStart, out int memberEnd, out int openParen, out _, out List<string> arguments))
            return;
        // Passing null instead of the argument list tells the lambda that this is a property
        // access rather than a call.
        string replacement = map(member, openParen > -1 ? arguments : null);
        if (replacement != null)
            line = StatementScan.Replace(line, memberStart, memberEnd - memberStart, replacement);
    }

    /// <summary>
    /// "x[i]" after end becomes "x.get(i)", and a whole assignment "x[i] = v" becomes
    /// "x.set(i, v)" (or put for maps).
    /// </summary>
    private static void ConvertIndexing(ref string line, int end, string getter, string setter) =>
        IndexerConversions.ConvertAccessor(ref line, end, "", getter, setter);

    /// <summary>
    /// "x.count(k) > 0", "!= 0" and "== 0" comparisons become the boolean test (negated for
    /// "== 0"), since Java's test returns boolean.
    /// </summary>
    private static void ConvertMembershipTest(ref string line, int end, string javaMethod)
    {
        // Only "count(k)" with exactly one argument is handled.
        if (!StatementScan.TryGetMember(line, end, out string member, out int memberStart, out int memberEnd, out int openParen, out _, out List<string> arguments)
            || member != "count" || openParen == -1 || arguments.Count != 1)
            return;
        int op = StatementScan.NextNonSpace(line, memberEnd);
        if (op == -1)
            return;
        // Spaces are removed before the prefix test, so "> 0", ">0" and ">  0" all match.
        string rest = line.Substring(op);
        string compact = rest.Replace(" ", "");
        bool negate;
        string comparison;
        if (compact.StartsWith(">0"))
        {
            negate = false;
            comparison = ">0";
        }
        else if (compact.StartsWith("!=0"))
        {
            negate = false;
            comparison = "!=0";
        }
        else if (compact.StartsWith("==0"))
        {
            negate = true;
            comparison = "==0";
        }
        else
            return;

        // Remove the comparison text (with its spaces) and rewrite the call.
        int consumed = 0;
        int matched = 0;
        // Counts the characters of rest, spaces included, until as many non-space characters as
        // the comparison has were passed. For "== 0)" and "==0", consumed is 4.
        while (matched < comparison.Length && consumed < rest.Length)
        {
            if (rest[consumed] != ' ')
                matched++;
            consumed++;
        }
        // The variable's start is taken before the line is edited. The edits lie after it, so the
        // "!" is inserted at the right place.
        int variableStart = StatementScan.IdentifierStart(line, end);
        string call = "." + javaMethod + "(" + arguments[0] + ")";
        // For "if (m.count(k) == 0)" this gives "if (m.containsKey(k))", and the negation below
        // then gives "if (!m.containsKey(k))".
        line = line.Substring(0, memberStart) + call + line.Substring(op + consumed);
        if (negate)
            line = line.Insert(variableStart, "!");
    }

    /// <summary>"std::make_pair(a, b)", "make_pair(a, b)", "std::pair&lt;A, B&gt;(a, b)" or "{a, b}".</summary>
    private static bool TryGetPairArguments(string text, out string first, out string second)
    {
        first = "";
        second = "";
        string value = text.Trim();
        string inner = null;
        // The brace form counts only when its first brace closes at the very end, so "{a}, {b}" is
        // rejected.
        if (value.StartsWith("{") && value.EndsWith("}") && Brackets.FindClosing(value, 0) == value.Length - 1)
            inner = value.Substring(1, value.Length - 2);
        else
        {
            int open = value.IndexOf('(');
            // open > 0 requires a callee before the parenthesis. The call must also close at the
            // very end, so "make_pair(a, b).first" is rejected.
            if (open > 0 && value.EndsWith(")") && Brackets.FindClosing(value, open) == value.Length - 1)
            {
                string callee = value.Substring(0, open).Trim();
                if (callee == "std::make_pair" || callee == "make_pair" || callee.StartsWith("std::pair<") || callee.StartsWith("pair<"))
                    inner = value.Substring(open + 1, value.Length - open - 2);
            }
        }
        if (inner == null)
            return false;
        List<string> arguments = StatementScan.SplitArguments(inner);
        // Exactly two arguments are needed. On failure, first and second stay "".
        if (arguments.Count != 2)
            return false;
        first = arguments[0];
        second = arguments[1];
        return true;
    }

    /// <summary>
    /// Identifiers and dotted chains such as "n" or "a.b" stay bare. Anything else is wrapped in
    /// parentheses, for example "i + 1" becomes "(i + 1)" and "f()" becomes "(f())".
    /// </summary>
    private static string Parenthesize(string expression)
    {
        foreach (char c in expression)
        {
            if (!(StatementScan.IsIdentifierChar(c) || c == '.'))
                return "(" + expression + ")";
        }
        return expression;
    }
}
