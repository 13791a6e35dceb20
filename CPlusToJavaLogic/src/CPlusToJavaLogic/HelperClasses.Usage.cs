global using CPlusToJavaLogic;
global using HelperUsage = CPlusToJavaLogic.HelperClasses;
global using HelperClassUsage = CPlusToJavaLogic.HelperClasses;

using System.Collections.Generic;

namespace CPlusToJavaLogic
{
    /// <summary>
    /// Records which helper classes the converted code calls. HelperFlags holds the one record;
    /// Require and MarkUsed, also reached through the aliases HelperUsage and HelperClassUsage,
    /// both end in HelperFlags.turnOn.
    /// </summary>
    static partial class HelperClasses
    {
        public static void Require(HelperFlagWhich helper) => HelperFlags.turnOn(helper);

        public static void MarkUsed(HelperFlagWhich helper) => HelperFlags.turnOn(helper);

        /// <summary>
        /// The helper files the last conversion needs, as separate Java files (one per helper).
        /// </summary>
        public static IEnumerable<HelperClass> Generated
        {
            get
            {
                foreach (HelperFlags.HelperFlagContents contents in HelperFlags.outputHelperClassList)
                    yield return new HelperClass(contents.javaFilename, contents.outputContents);
            }
        }

        /// <summary>One generated helper file: its file name (e.g. "RefObject.java") and text.</summary>
        public sealed class HelperClass
        {
            public string FileName { get; }
            public string Text { get; }

            public HelperClass(string fileName, string text)
            {
                FileName = fileName;
                Text = text;
            }
        }
    }
}
