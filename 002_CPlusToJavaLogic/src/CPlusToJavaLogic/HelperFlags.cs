using System.Collections.Generic;

namespace CPlusToJavaLogic
{
    /// <summary>
    /// Keeps one entry for each helper the converter can emit and records which ones the current
    /// conversion needs; the state is static and shared.
    /// </summary>
    public static class HelperFlags
    {
        private readonly static Dictionary<HelperFlagWhich, HelperFlagContents> _helperFlagKeys;

        static HelperFlags()
        {
            // add the flag entries:
            _helperFlagKeys = new Dictionary<HelperFlagWhich, HelperFlagContents>();
            initializeHelperFlags();
        }

        static void initializeHelperFlags()
        {
            _helperFlagKeys.Clear();

            // RefObjectInterface holds no class text of its own; its output comes from
            // RefObjectInterface.interfaceTexts.
            _helperFlagKeys.Add(HelperFlagWhich.RefObjectInterface, new HelperFlagContents("", "", ""));

            // ArrayHelper's class text is left empty here and read from ArrayHelper.ClassText when
            // output is built.
            _helperFlagKeys.Add(
                HelperFlagWhich.ArrayHelper,
                new HelperFlagContents(
                    ArrayHelper.ClassName,
                    ArrayHelper.ClassName + ".java",
                    ""));

            _helperFlagKeys.Add(
                HelperFlagWhich.VectorHelper,
                new HelperFlagContents(
                    HelperClasses.VectorHelperClassName,
                    HelperClasses.VectorHelperClassName + ".java",
                    HelperClasses.VectorHelperText));

            _helperFlagKeys.Add(
                HelperFlagWhich.RandomNumbersHelper,
                new HelperFlagContents(
                    HelperClasses.RandomNumberClassName,
                    HelperClasses.RandomNumberClassName + ".java",
                    HelperClasses.RandomNumberClassText));

            _helperFlagKeys.Add(
                HelperFlagWhich.RefObject,
                new HelperFlagContents(
                    HelperClasses.RefObjectClassName,
                    HelperClasses.RefObjectClassName + ".java",
                    HelperClasses.RefObjectText));

            _helperFlagKeys.Add(
                HelperFlagWhich.StringFunctionsHelper,
                new HelperFlagContents(
                    HelperClasses.StringFunctionsClassName,
                    HelperClasses.StringFunctionsClassName + ".java",
                    HelperClasses.StringFunctionsClassText));

            _helperFlagKeys.Add(
                HelperFlagWhich.ConsoleInput,
                new HelperFlagContents(
                    HelperClasses.ConsoleInputClassName,
                    HelperClasses.ConsoleInputClassName + ".java",
                    HelperClasses.ConsoleInputClassText));

            _helperFlagKeys.Add(
                HelperFlagWhich.PairTuple,
                new HelperFlagContents(
                    HelperClasses.PairTupleClassName,
                    HelperClasses.PairTupleClassName + ".java",
                    HelperClasses.PairTupleClassText));
        }

        internal static void turnOn(HelperFlagWhich helperFlag)
        {
            // Flags without an entry are ignored, so turning one on never throws.
            if (_helperFlagKeys.ContainsKey(helperFlag))
                _helperFlagKeys[helperFlag].flagOn();
        }

        internal static bool validFlag(HelperFlagWhich helperFlag)
        {
            return (_helperFlagKeys.ContainsKey(helperFlag)
                && _helperFlagKeys[helperFlag].flagIsOn);
        }

        public static void turnAllFlagsOff()
        {
            foreach (HelperFlagWhich which in _helperFlagKeys.Keys)
            {
                _helperFlagKeys[which].flagIsOn = false;
            }
        }

        /// <summary>
        /// Each helper is added after a comment header and its flag is cleared, so calling this
        /// again for the same conversion adds nothing unless the flag is turned on again.
        /// </summary>
        public static void appendActiveHelperFilesToOutput(ref string textToAppendTo)
        {
            foreach (HelperFlagWhich which in _helperFlagKeys.Keys)
            {
                if (_helperFlagKeys[which].flagIsOn)
                {
                    _helperFlagKeys[which].outputContents = "";

                    if (which == HelperFlagWhich.RefObjectInterface)
                    {
                        foreach (string refObjectInterface in RefObjectInterface.interfaceTexts)
                        {
                            _helperFlagKeys[which].outputContents = _helperFlagKeys[which].outputContents + "\r\n\r\n"
                                + CodeComments.beginComment + " Helper class added by " + AppCore.CurrentProductName + ":"
                                + "\r\n\r\n" + refObjectInterface;
                        }
                    }
                    else
                    {
                        _helperFlagKeys[which].outputContents = _helperFlagKeys[which].outputContents + "\r\n\r\n"
                            + CodeComments.beginComment + " Helper class added by " + AppCore.CurrentProductName + ":"
                            + "\r\n\r\n" + (which == HelperFlagWhich.ArrayHelper ? ArrayHelper.ClassText : _helperFlagKeys[which].helperClassText);
                    }
                    textToAppendTo = textToAppendTo + _helperFlagKeys[which].outputContents;

                    _helperFlagKeys[which].flagIsOn = false;
                }
            }
        }

        public static List<HelperFlagContents> outputHelperClassList
        {
            get
            {
                List<HelperFlagContents> list = new List<HelperFlagContents>();

                foreach (HelperFlagWhich which in _helperFlagKeys.Keys)
                {
                    if (_helperFlagKeys[which].flagIsOn)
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
                                    string interfaceName = refObjectInterface.Substring(interfacePos + " interface ".Length).Split(' ', '\t', '\r', '\n', '<', '{')[0];
                                    if (interfaceName.Length > 0)
                                    {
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
                                _helperFlagKeys[which].outputContents = ArrayHelper.ClassText;
                            else
                                _helperFlagKeys[which].outputContents = _helperFlagKeys[which].helperClassText;
                            // Each separate helper file ends with a CRLF line break; unlike the
                            // inline output, this does not clear the flags.
                            if (!_helperFlagKeys[which].outputContents.EndsWith("\r\n"))
                                _helperFlagKeys[which].outputContents += "\r\n";
                            list.Add(_helperFlagKeys[which]);
                        }
                    }
                }
                return list;
            }
        }

        internal static bool isAnyFlagOn
        {
            get
            {
                foreach (HelperFlagWhich which in _helperFlagKeys.Keys)
                {
                    if (_helperFlagKeys[which].flagIsOn)
                        return true;
                }
                return false;
            }
        }

        public sealed class HelperFlagContents
        {
            private readonly string _helperClassName;
            public bool flagIsOn;
            public string javaFilename { get; }
            public string helperClassText { get; }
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
