/*
 * Gives the converter the names and Java source text of six helper classes. Each has a name
 * property, and five also have a package-qualified name that joins AppCore.HelperClassPackageName
 * and the name with a dot. Each text property puts PackageLine first and splices the name
 * properties into the Java source, so the declared class, its constructors and the names the
 * converter emits stay in step. Every property builds its string anew on each read, so a change to
 * the package name applies to every later read.
 */
using System;

namespace CPlusToJavaLogic
{
    /// <summary>
    /// Supplies the class names and full Java source of the helper classes that converted code may
    /// call; every source text begins with a package line built from
    /// AppCore.HelperClassPackageName, or none when that name is empty.
    /// </summary>
    static partial class HelperClasses
    {
        /// <summary>
        /// The package line and a blank line, or nothing for the default package (an empty name).
        /// </summary>
        private static string PackageLine
        {
            get
            {
                // Reading Length needs AppCore.HelperClassPackageName to be non-null; an empty
                // name means the default package. The line breaks inside the verbatim literal
                // below are this source file's own.
                if (AppCore.HelperClassPackageName.Length > 0)
                    return @"package " + AppCore.HelperClassPackageName + @";

";
                else
                    return "";
            }
        }

        public static string RefObjectClassName
        {
            get
            {
                // RefObjectText uses this name for the class and its constructor, and
                // RefObjectClassNamePackageQualified builds on it, so changing it changes every
                // one of them.
                return "RefObject";
            }
        }

        public static string RefObjectClassNamePackageQualified
        {
            get
            {
                // The package name is read once into a local so that the test and the join use the
                // same value; for a package "a.b" the result is "a.b.RefObject".
                string packageName = AppCore.HelperClassPackageName;
                if (packageName.Length > 0)
                    return packageName + "." + RefObjectClassName;
                else
                    return RefObjectClassName;
            }
        }

        public static string RefArgValueFieldName
        {
            get
            {
                // The same name is spliced into both the Java field declaration and the
                // constructor's assignment, so code that refers to this name reaches that one
                // public field.
                return "argValue";
            }
        }

        public static string RefObjectText
        {
            get
            {
                // The Java wrapper holds one public, non-final field of type T that the
                // constructor sets to its argument. A callee that is given the wrapper can assign
                // the field, and the caller sees the new value through the same wrapper object.
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class is used to replicate the ability to pass arguments by reference in Java.
// ----------------------------------------------------------------------------------------
public final class " + RefObjectClassName + @"<T>
{
	public T " + RefArgValueFieldName + @";
	public " + RefObjectClassName + @"(T refArg)
	{
		" + RefArgValueFieldName + @" = refArg;
	}
}";
            }
        }

        public static string StringFunctionsClassName
        {
            get
            {
                // Used as the Java class name in StringFunctionsClassText and as the last part of
                // the package-qualified name.
                return "StringFunctions";
            }
        }

        public static string StringFunctionsClassNamePackageQualified
        {
            get
            {
                // With an empty package name the bare class name is returned, matching the text,
                // which then has no package line.
                string packageName = AppCore.HelperClassPackageName;
                if (packageName.Length > 0)
                    return packageName + "." + StringFunctionsClassName;
                else
                    return StringFunctionsClassName;
            }
        }

        public static string StringFunctionsClassText
        {
            get
            {
                // In the Java text, changeCharacter rebuilds the string around the index: "cat"
                // with index 1 and 'u' gives "c" + "u" + "t", which is "cut". strChr, strRChr and
                // strStr return the tail that starts at the first or last match, or null when
                // nothing is found. strTok keeps its string and position in static fields that
                // every call shares. A non-null string resets the position to -1, and a null
                // string continues the last one. Tracing " a,b" with delimiters " ," gives "a",
                // then "b" on a null call, then null once the position reaches the length.
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class provides the ability to replicate various classic C string functions
// which don't have exact equivalents in the Java framework.
// ----------------------------------------------------------------------------------------
public final class " + StringFunctionsClassName + @"
{
	// ------------------------------------------------------------------------------------
	// This method allows replacing a single character in a string, to help convert
	// C++ code where a single character in a character array is replaced.
	// ------------------------------------------------------------------------------------
	public static String changeCharacter(String sourceString, int charIndex, char newChar)
	{
		return (charIndex > 0 ? sourceString.substring(0, charIndex) : """")
			+ Character.toString(newChar) + (charIndex < sourceString.length() - 1 ? sourceString.substring(charIndex + 1) : """");
	}

	// ------------------------------------------------------------------------------------
	// This method replicates the classic C string function 'isxdigit' (and 'iswxdigit').
	// ------------------------------------------------------------------------------------
	public static boolean isXDigit(char character)
	{
		if (Character.isDigit(character))
			return true;
		else if (""ABCDEFabcdef"".indexOf(character) > -1)
			return true;
		else
			return false;
	}

	// ------------------------------------------------------------------------------------
	// This method replicates the classic C string function 'strchr' (and 'wcschr').
	// ------------------------------------------------------------------------------------
	public static String strChr(String stringToSearch, char charToFind)
	{
		int index = stringToSearch.indexOf(charToFind);
		if (index > -1)
			return stringToSearch.substring(index);
		else
			return null;
	}

	// ------------------------------------------------------------------------------------
	// This method replicates the classic C string function 'strrchr' (and 'wcsrchr').
	// ------------------------------------------------------------------------------------
	public static String strRChr(String stringToSearch, char charToFind)
	{
		int index = stringToSearch.lastIndexOf(charToFind);
		if (index > -1)
			return stringToSearch.substring(index);
		else
			return null;
	}

	// ------------------------------------------------------------------------------------
	// This method replicates the classic C string function 'strstr' (and 'wcsstr').
	// ------------------------------------------------------------------------------------
	public static String strStr(String stringToSearch, String stringToFind)
	{
		int index = stringToSearch.indexOf(stringToFind);
		if (index > -1)
			return stringToSearch.substring(index);
		else
			return null;
	}

	// ------------------------------------------------------------------------------------
	// This method replicates the classic C string function 'strtok' (and 'wcstok').
	// ------------------------------------------------------------------------------------
	private static String activeString;
	private static int activePosition;
	public static String strTok(String stringToTokenize, String delimiters)
	{
		if (stringToTokenize != null)
		{
			activeString = stringToTokenize;
			activePosition = -1;
		}

		// the stringToTokenize was never set:
		if (activeString == null)
			return null;

		// all tokens have already been extracted:
		if (activePosition == activeString.length())
			return null;

		// bypass delimiters:
		activePosition++;
		while (activePosition < activeString.length() && delimiters.indexOf(activeString.charAt(activePosition)) > -1)
		{
			activePosition++;
		}

		// only delimiters were left, so return null:
		if (activePosition == activeString.length())
			return null;

		// get starting position of string to return:
		int startingPosition = activePosition;

		// read until next delimiter:
		do
		{
			activePosition++;
		} while (activePosition < activeString.length() && delimiters.indexOf(activeString.charAt(activePosition)) == -1);

		return activeString.substring(startingPosition, activePosition);
	}
}";
            }
        }

        public static string ConsoleInputClassName
        {
            get
            {
                // The name is spliced into ConsoleInputClassText; no package-qualified form is
                // supplied for this class.
                return "ConsoleInput";
            }
        }

        /// <summary>
        /// readToWhiteSpace skips leading white space when asked, or keeps it when not, then reads
        /// until the next white space, which it consumes and does not return, or the end of the input.
        /// </summary>
        public static string ConsoleInputClassText
        {
            get
            {
                // In the Java text, read returns each byte of System.in as a char, and end of
                // input becomes (char)-1. Input "  42 x" with skipping on yields "42" and consumes
                // the space after it. lastReadWasGood reports whether the last readToWhiteSpace
                // call returned any characters. scanfRead first reads the unwanted sequence: a
                // white space character in it skips any run of white space, and each other
                // character must match the next one read, or null is returned with the read
                // characters already consumed. A maxFieldLength of -1 never equals a length, so
                // the field has no limit. For ", abcd" with ", " and 3, the result is "abc".
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class provides the ability to convert basic C++ 'cin' behavior.
// ----------------------------------------------------------------------------------------
public final class " + ConsoleInputClassName + @"
{
	private static boolean goodLastRead = false;

	public static boolean lastReadWasGood()
	{
		return goodLastRead;
	}

	// reads one character; the end of the input gives (char)-1:
	private static char read()
	{
		try
		{
			return (char)System.in.read();
		}
		catch (java.io.IOException e)
		{
			throw new java.io.UncheckedIOException(e);
		}
	}

	public static String readToWhiteSpace(boolean skipLeadingWhiteSpace)
	{
		String input = """";
		char nextChar;
		while (Character.isWhitespace(nextChar = read()))
		{
			// accumulate leading white space if skipLeadingWhiteSpace is false:
			if (!skipLeadingWhiteSpace)
			{
				input += nextChar;
			}
		}
		// the first non white space character, unless the input has ended:
		if (nextChar != (char)-1)
			input += nextChar;

		// accumulate characters until white space or the end of the input is reached:
		while (nextChar != (char)-1 && (nextChar = read()) != (char)-1 && !Character.isWhitespace(nextChar))
		{
			input += nextChar;
		}

		goodLastRead = input.length() > 0;
		return input;
	}

	public static String scanfRead()
	{
		return scanfRead(null, -1);
	}

	public static String scanfRead(String unwantedSequence)
	{
		return scanfRead(unwantedSequence, -1);
	}

	public static String scanfRead(String unwantedSequence, int maxFieldLength)
	{
		String input = """";

		char nextChar;
		if (unwantedSequence != null)
		{
			nextChar = '\0';
			for (int charIndex = 0; charIndex < unwantedSequence.length(); charIndex++)
			{
				if (Character.isWhitespace(unwantedSequence.charAt(charIndex)))
				{
					// ignore all subsequent white space:
					while (Character.isWhitespace(nextChar = read()))
					{
					}
				}
				else
				{
					// ensure each character matches the expected character in the sequence:
					nextChar = read();
					if (nextChar != unwantedSequence.charAt(charIndex))
						return null;
				}
			}

			// only white space at the end of the sequence leaves the field's first character read:
			if (unwantedSequence.length() > 0 && Character.isWhitespace(unwantedSequence.charAt(unwantedSequence.length() - 1)) && nextChar != (char)-1)
			{
				input = (new Character(nextChar)).toString();
				if (maxFieldLength == 1)
					return input;
			}
		}

		while ((nextChar = read()) != (char)-1 && !Character.isWhitespace(nextChar))
		{
			input += nextChar;
			if (maxFieldLength == input.length())
				return input;
		}

		return input;
	}
}";
            }
        }

        public static string RandomNumberClassName
        {
            get
            {
                // Used as the Java class name in RandomNumberClassText and in the
                // package-qualified form.
                return "RandomNumbers";
            }
        }

        public static string RandomNumberClassNamePackageQualified
        {
            get
            {
                // Same joining rule as the other qualified names: the package, a dot, then
                // RandomNumbers, or the bare name for the default package.
                string packageName = AppCore.HelperClassPackageName;
                if (packageName.Length > 0)
                    return packageName + "." + RandomNumberClassName;
                else
                    return RandomNumberClassName;
            }
        }

        public static string RandomNumberClassText
        {
            get
            {
                // In the Java text, both nextNumber overloads create an unseeded java.util.Random
                // on first use if seed was never called. seed(int) makes the sequence repeat for
                // the same seed, and seed() replaces the generator with a new one.
                // nextNumber(ceiling) returns a value from 0 to ceiling - 1, and java.util.Random
                // requires ceiling to be positive.
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class provides the ability to replicate the behavior of the C/C++ functions for 
// generating random numbers.
// 'rand' converts to the parameterless overload of NextNumber
// 'random' converts to the single-parameter overload of NextNumber
// 'randomize' converts to the parameterless overload of Seed
// 'srand' converts to the single-parameter overload of Seed
// ----------------------------------------------------------------------------------------
public final class " + RandomNumberClassName + @"
{
	private static java.util.Random r;

	public static int nextNumber()
	{
		if (r == null)
			seed();

		return r.nextInt();
	}

	public static int nextNumber(int ceiling)
	{
		if (r == null)
			seed();

		return r.nextInt(ceiling);
	}

	public static void seed()
	{
		r = new java.util.Random();
	}

	public static void seed(int seed)
	{
		r = new java.util.Random(seed);
	}
}";
            }
        }

        public static string PairTupleClassName
        {
            get
            {
                // The name appears four times in the Java text: in the class declaration, in both
                // constructors and in the copy constructor's parameter type.
                return "Pair";
            }
        }

        public static string PairTupleClassNamePackageQualified
        {
            get
            {
                // For a package "a.b" this gives "a.b.Pair"; with an empty package name it gives
                // "Pair".
                string packageName = AppCore.HelperClassPackageName;
                if (packageName.Length > 0)
                    return packageName + "." + PairTupleClassName;
                else
                    return PairTupleClassName;
            }
        }

        public static string PairTupleClassText
        {
            get
            {
                // In the Java text, the parameterless constructor leaves both fields null. The
                // copy constructor copies the two references, so the new pair and the source share
                // the same first and second objects. The fields are public and mutable, like the
                // members of the C++ pair.
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class replaces the C++ std::pair type.
// ----------------------------------------------------------------------------------------
public final class " + PairTupleClassName + @"<T1, T2>
{
	public T1 first;
	public T2 second;

	public " + PairTupleClassName + @"()
	{
		first = null;
		second = null;
	}

	public " + PairTupleClassName + @"(T1 firstValue, T2 secondValue)
	{
		first = firstValue;
		second = secondValue;
	}

	public " + PairTupleClassName + @"(" + PairTupleClassName + @"<T1, T2> pairToCopy)
	{
		first = pairToCopy.first;
		second = pairToCopy.second;
	}
}";
            }
        }

        public static string VectorHelperClassName
        {
            get
            {
                // The name is spliced into the class declaration in VectorHelperText and into the
                // package-qualified form.
                return "VectorHelper";
            }
        }

        public static string VectorHelperClassNamePackageQualified
        {
            get
            {
                // The local keeps the test and the join on one read of
                // AppCore.HelperClassPackageName.
                string packageName = AppCore.HelperClassPackageName;
                if (packageName.Length > 0)
                    return packageName + "." + VectorHelperClassName;
                else
                    return VectorHelperClassName;
            }
        }

        public static string VectorHelperText
        {
            get
            {
                // The import follows the package line and comment, which Java allows because only
                // the package line must come first. resize removes items from the end down to the
                // new size, or appends the same value reference until the size is reached. For
                // example, a list of 5 resized to 3 loses indices 4 and then 3. swap copies list1
                // before clearing it, so the two lists exchange contents while each keeps its own
                // object. nestedArrayList(outer, inner) creates outer empty lists whose capacity
                // is inner. With a value, each inner list instead holds inner references to that
                // one value.
                return
                PackageLine + @"// ----------------------------------------------------------------------------------------
// This class is used to convert some of the C++ std::vector methods to Java.
// ----------------------------------------------------------------------------------------
import java.util.*;

public final class " + VectorHelperClassName + @"
{
	public static <T> void resize(ArrayList<T> list, int newSize)
	{
		resize(list, newSize, null);
	}

	public static <T> void resize(ArrayList<T> list, int newSize, T value)
	{
		if (list.size() > newSize)
		{
			for (int i = list.size() - 1; i >= newSize; i--)
			{
				list.remove(i);
			}
		}
		else if (list.size() < newSize)
		{
			for (int i = list.size(); i < newSize; i++)
			{
				list.add(value);
			}
		}
	}

	public static <T> void swap(ArrayList<T> list1, ArrayList<T> list2)
	{
		ArrayList<T> temp = new ArrayList<T>(list1);
		list1.clear();
		list1.addAll(list2);
		list2.clear();
		list2.addAll(temp);
	}

	public static <T> ArrayList<T> initializedArrayList(int size, T value)
	{
		ArrayList<T> temp = new ArrayList<T>();
		for (int count = 1; count <= size; count++)
		{
			temp.add(value);
		}

		return temp;
	}

	public static <T> ArrayList<ArrayList<T>> nestedArrayList(int outerSize, int innerSize)
	{
		ArrayList<ArrayList<T>> temp = new ArrayList<ArrayList<T>>();
		for (int count = 1; count <= outerSize; count++)
		{
			temp.add(new ArrayList<T>(innerSize));
		}

		return temp;
	}

	public static <T> ArrayList<ArrayList<T>> nestedArrayList(int outerSize, int innerSize, T value)
	{
		ArrayList<ArrayList<T>> temp = new ArrayList<ArrayList<T>>();
		for (int count = 1; count <= outerSize; count++)
		{
			temp.add(initializedArrayList(innerSize, value));
		}

		return temp;
	}
}";
            }
        }
    }
}
