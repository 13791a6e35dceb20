/*
 * Tracks which Java helper classes a conversion has used and turns the used ones into output text.
 * Conversion code calls turnOn as it emits a call to a helper. Afterwards the output stage either
 * appends every flagged helper's source to one string, clearing each flag it uses, or reads
 * outputHelperClassList to get one file entry per flagged helper without clearing anything. The
 * entries live in a static dictionary built once by the static constructor, so a flag stays set
 * across conversions until turnAllFlagsOff or the append step clears it. RefObjectInterface and
 * ArrayHelper are special cases whose text is read from their own types when output is built.
 */
using System.Collections.Generic;

namespace CPlusToJavaLogic
{
    /// <summary>
    /// Keeps one entry for each helper the converter can emit and records which ones the current
    /// conversion needs; the state is static and shared.
    /// </summary>
    public static class HelperFlags
    {
        /// <summary>
        /// Values are mutable reference objects, and outputHelperClassList hands these same objects
        /// to callers, so edits made through that list change the stored entries.
        /// </summary>
        private readonly static Dictionary<HelperFlagWhich, HelperFlagContents> _helperEntries;

        /// <summary>
        /// Runs before any member is first used, so the table is always filled before turnOn or any
        /// output step reads it.
        /// </summary>
        static HelperFlags()
        {
            // add the flag entries:
            _helperEntries = new Dictionary<HelperFlagWhich, HelperFlagContents>();
            initializeHelperFlags();
        }

        /// <summary>
        /// Clearing first lets the table be rebuilt from empty, since Dictionary.Add throws on a
        /// key that is already present.
        /// </summary>
        static void initializeHelperFlags()
        {
            _helperEntries.Clear();

            // RefObjectInterface holds no class text of its own; its output comes from
            // RefObjectInterface.interfaceTexts.
            _helperEntries.Add(HelperFlagWhich.RefObjectInterface, new HelperFlagContents("", "", ""));

            // ArrayHelper's class text is left empty here and read from ArrayHelper.ClassText when
            // output is built.
            _helperEntries.Add(
                HelperFlagWhich.ArrayHelper,
                new HelperFlagContents(
                    ArrayHelper.ClassName,
                    ArrayHelper.ClassName + ".java",
                    ""));

            // Each helper's class text is read once here, so its package line reflects
            // AppCore.HelperClassPackageName as it stood when this ran.
            _helperEntries.Add(
                HelperFlagWhich.VectorHelper,
                new HelperFlagContents(
                    HelperClasses.VectorHelperClassName,
                    HelperClasses.VectorHelperClassName + ".java",
                    HelperClasses.VectorHelperText));

            _helperEntries.Add(
                HelperFlagWhich.RandomNumbersHelper,
                new HelperFlagContents(
                    HelperClasses.RandomNumberClassName,
                    HelperClasses.RandomNumberClassName + ".java",
                    HelperClasses.RandomNumberClassText));

            _helperEntries.Add(
                HelperFlagWhich.RefObject,
                new HelperFlagContents(
                    HelperClasses.RefObjectClassName,
                    HelperClasses.RefObjectClassName + ".java",
                    HelperClasses.RefObjectText));

            _helperEntries.Add(
                HelperFlagWhich.StringFunctionsHelper,
                new HelperFlagContents(
                    HelperClasses.StringFunctionsClassName,
                    HelperClasses.StringFunctionsClassName + ".java",
                    HelperClasses.StringFunctionsClassText));

            _helperEntries.Add(
                HelperFlagWhich.ConsoleInput,
                new HelperFlagContents(
                    HelperClasses.ConsoleInputClassName,
                    HelperClasses.ConsoleInputClassName + ".java",
                    HelperClasses.ConsoleInputClassText));

            _helperEntries.Add(
                HelperFlagWhich.PairTuple,
                new HelperFlagContents(
                    HelperClasses.PairTupleClassName,
                    HelperClasses.PairTupleClassName + ".java",
                    HelperClasses.PairTupleClassText));
        }

        internal static void turnOn(HelperFlagWhich helperFlag)
        {
            // Flags without an entry are ignored, so turning one on never throws.
            if (_helperEntries.ContainsKey(helperFlag))
                _helperEntries[helperFlag].flagOn();
        }

        /// <summary>
        /// A flag without an entry reports false instead of throwing.
        /// </summary>
        internal static bool isFlagOn(HelperFlagWhich helperFlag)
        {
            return (_helperEntries.ContainsKey(helperFlag)
                && _helperEntries[helperFlag].flagIsOn);
        }

        /// <summary>
        /// Only a field on each value object changes, not the dictionary itself, so setting it
        /// while enumerating Keys is allowed.
        /// </summary>
        public static void turnAllFlagsOff()
        {
            foreach (HelperFlagWhich which in _helperEntries.Keys)
            {
                _helperEntries[which].flagIsOn = false;
            }
        }

        /// <summary>
        /// Each helper is added after a comment header and its flag is cleared, so calling this
        /// again for the same conversion adds nothing unless the flag is turned on again.
        /// </summary>
        public static void appendActiveHelperFilesToOutput(ref string textToAppendTo)
        {
            foreach (HelperFlagWhich which in _helperEntries.Keys)
            {
                if (_helperEntries[which].flagIsOn)
                {
                    // Reset first so the text from an earlier append is not carried into this one.
                    _helperEntries[which].outputContents = "";

                    if (which == HelperFlagWhich.RefObjectInterface)
                    {
                        foreach (string refObjectInterface in RefObjectInterface.interfaceTexts)
                        {
                            // Each interface text gets its own header, so three interface texts
                            // give three header-and-text blocks joined in sequence.
                            _helperEntries[which].outputContents = _helperEntries[which].outputContents + "\r\n\r\n"
                                + CodeComments.beginComment + " Helper class added by " + AppCore.CurrentProductName + ":"
                                + "\r\n\r\n" + refObjectInterface;
                        }
                    }
                    else
                    {
                        _helperEntries[which].outputContents = _helperEntries[which].outputContents + "\r\n\r\n"
                            + CodeComments.beginComment + " Helper class added by " + AppCore.CurrentProductName + ":"
                            + "\r\n\r\n" + (which == HelperFlagWhich.ArrayHelper ? ArrayHelper.ClassText : _helperEntries[which].helperClassText);
                    }
                    // The caller's string is replaced by a new one through ref, because strings
                    // are immutable.
                    textToAppendTo = textToAppendTo + _helperEntries[which].outputContents;

                    // Clearing here is the step that makes a repeated call for the same conversion
                    // add nothing.
                    _helperEntries[which].flagIsOn = false;
                }
            }
        }

        public static List<HelperFlagContents> outputHelperClassList
        {
            get
            {
                List<HelperFlagContents> list = new List<HelperFlagContents>();

                foreach (HelperFlagWhich which in _helperEntries.Keys)
                {
                    if (_helperEntries[which].flagIsOn)
                    {
                        if (which == HelperFlagWhich.RefObjectInterface)
                        {
                            foreach (string refObjectInterface in RefObjectInterface.interfaceTexts)
                            {
                                // The file name is the interface name, the word after " interface ",
                                // which ends at white space, a type parameter list or the body.
                                int interfacePos = refObjectInterface.IndexOf(" interface ");

                                if (interfacePos > -1)
                                {
                                    // For a text containing "public interface RefInt<T> {", the
                                    // part after " interface " is "RefInt<T> {", and splitting at
                                    // '<' leaves "RefInt" as the first piece.
                                    string interfaceName = refObjectInterface.Substring(interfacePos + " interface ".Length).Split(' ', '\t', '\r', '\n', '<', '{')[0];
                                    // An empty first piece, as when " interface " is followed by
                                    // another space, means no name was found, and that interface
                                    // is skipped.
                                    if (interfaceName.Length > 0)
                                    {
                                        // Each interface gets a new entry that is never stored in
                                        // the table, with its full text placed directly in
                                        // outputContents.
                                        HelperFlagContents contents = new HelperFlagContents(interfaceName, interfaceName + ".java", "");
                                        contents.outputContents = refObjectInterface;
                                        list.Add(contents);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (which == HelperFlagWhich.ArrayHelper)
                                _helperEntries[which].outputContents = ArrayHelper.ClassText;
                            else
                                _helperEntries[which].outputContents = _helperEntries[which].helperClassText;
                            // Each separate helper file ends with a CRLF line break; unlike the
                            // inline output, this does not clear the flags.
                            if (!_helperEntries[which].outputContents.EndsWith("\r\n"))
                                _helperEntries[which].outputContents += "\r\n";
                            // This is the stored entry itself, not a copy, carrying the
                            // outputContents just set.
                            list.Add(_helperEntries[which]);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Stops at the first entry that is on; with every flag off, or with an empty table, it
        /// returns false.
        /// </summary>
        internal static bool isAnyFlagOn
        {
            get
            {
                foreach (HelperFlagWhich which in _helperEntries.Keys)
                {
                    if (_helperEntries[which].flagIsOn)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One row of the helper table: the helper's file name and source, its on/off state, and
        /// the text last built for output.
        /// </summary>
        public sealed class HelperFlagContents
        {
            private readonly string _helperClassName;
            /// <summary>
            /// A public field, so HelperFlags sets and clears it directly, and flagOn is only a
            /// shortcut for setting it.
            /// </summary>
            public bool flagIsOn;
            public string javaFilename { get; }
            public string helperClassText { get; }
            /// <summary>
            /// Starts empty and is filled by either output step; the inline step resets it before
            /// building, while the file-list step overwrites it.
            /// </summary>
            public string outputContents = "";

            public HelperFlagContents(string className, string filename, string classText)
            {
                _helperClassName = className;
                javaFilename = filename;
                helperClassText = classText;
            }

            public void flagOn()
            {
                flagIsOn = true;
            }
        }
    }
}
