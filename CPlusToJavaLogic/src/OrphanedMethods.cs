/*
 * Handles method definitions found outside any known class declaration, keeping them in a static
 * map from class key to stored bodies until used or cleared. RecordOrphanedMethod is triggered by
 * a comment carrying OrphanedImplementationMarker. It strips the class qualifier from the header,
 * moves the body lines out of the line list and stores them under the namespace-qualified class
 * name. TryInsertImplementation reads a comment holding ImplementationNotFoundMarker and
 * "class-method", splices a matching stored body back into the lines, and removes it from the map.
 * Bodies still left can be written by AppendMethods, each after a MethodDeclarationNotFound note,
 * or by InsertOrphanedClasses as new classes, which then empties the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class OrphanedMethods
{
    internal const string OrphanedImplementationMarker = "Dorbevo Orphaned Method Implementation";
    internal const string ImplementationNotFoundMarker = "Dorbevo Method Implementation Not Found";

    public static void Clear()
    {
        orphanedMethods.Clear();
    }

    internal static bool HasOrphanedMethods
    {
        get
        {
            return orphanedMethods.Count > 0;
        }
    }

    public static IReadOnlyList<string> ClassNames
    {
        get
        {
            List<string> results = new List<string>();
            foreach (string key in orphanedMethods.Keys)
            {
                results.Add(key);
            }
            return results;
        }
    }

    public static void AppendMethods(ref string code, string className, string indent)
    {
        bool first = true;
        // className must be a current key, for example from ClassNames, or the dictionary indexer
        // throws.
        foreach (OrphanedMethod method in orphanedMethods[className])
        {
            if (!first)
            {
                // Methods are separated by a blank line; none is added before the first.
                code += "\r\n";
            }
            string noteLine = "";
            MessageLogger.AppendNoteLine(ref noteLine, Convert_Program_Status.Conversion_Result_Codes_Enum.MethodDeclarationNotFound);

            code += "\r\n" + noteLine;
            method.AppendBody(ref code, indent);
            first = false;
        }
    }

    internal static bool IsMissingMethodDeclaration(LineType lineType, string line)
    {
        // Pure virtual declarations never count as missing.
        if (CPlusCodeAnalysis.IsPureVirtualDeclaration(line))
            return false;

        switch (lineType)
        {
            case LineType.DeclspecProperty:
            case LineType.StandardMethodHeader:
            case LineType.ConstructorMethodHeader:
                // Only header lines that are out-of-class member definitions, judged against the
                // current open type count, are flagged. Snippet conversions also log the result
                // code here.
                if (CPlusCodeAnalysis.IsOutOfClassMemberDefinition(line, ScopeTracker.Instance.OpenTypeCount))
                {

                    if (AppSettings.IsConvertingSnippet)
                    {
                        MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.MethodDeclarationNotFound);
                    }

                    return true;
                }
                break;
        }
        return false;
    }

    internal static bool TryInsertImplementation(ref string line, List<string> lines, ref int lineIndex, out bool notFound)
    {
        notFound = false;
        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, CommentWriter.OutputLineComment, true, true))
        {
            if (line.Contains(ImplementationNotFoundMarker))
            {
                int index = StringSplicer.OrdinalIndexOf(line, ImplementationNotFoundMarker);
                string payload = line.Substring(index + ImplementationNotFoundMarker.Length);
                string ending;
                CommentWriter.StripComment(ref payload, out ending);
                // The payload is "class-method", split at the first dash; without a dash nothing
                // is looked up.
                int dashIndex = payload.IndexOf('-');
                // The line keeps only the text before the marker; the comment ending is put back
                // below only if no body is inserted.
                line = line.Substring(0, index);
                if (dashIndex > -1)
                {
                    string classKey = payload.Substring(0, dashIndex);
                    string methodName = payload.Substring(dashIndex + 1);
                    if (orphanedMethods.ContainsKey(classKey))
                    {
                        bool found = false;
                        for (int i = 0; i < orphanedMethods[classKey].Count; i++)
                        {
                            // The first stored method with a matching name wins and is removed, so
                            // a second marker for it finds nothing. A class left empty is dropped
                            // so it no longer appears in ClassNames or InsertOrphanedClasses.
                            if (orphanedMethods[classKey][i].TryInsertBody(methodName, lines, ref lineIndex))
                            {
                                orphanedMethods[classKey].RemoveAt(i);
                                if (orphanedMethods[classKey].Count == 0)
                                {
                                    orphanedMethods.Remove(classKey);
                                }
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            // On success the comment ending is discarded along with the marker.
                            return true;
                        }
                    }
                }

                // Also reached when the payload has no dash or the class key is unknown.
                notFound = true;

                if (ending.Length > 0)
                {
                    line = line + " " + CommentWriter.OutputLineComment + ending;
                }
            }
        }
        return false;
    }

    internal static bool RecordOrphanedMethod(ref string methodHeader, ref string comment, List<string> lines, int lineIndex)
    {
        int index = StringSplicer.OrdinalIndexOf(comment, OrphanedImplementationMarker);
        // The payload is "method" or "method:namespace", split at the first colon. The method is
        // trimmed; the namespace is not.
        string markerPayload = comment.Substring(index + OrphanedImplementationMarker.Length);
        string method;
        string namespaceName;

        int colonIndex = markerPayload.IndexOf(':');

        if (colonIndex > -1)
        {
            method = markerPayload.Substring(0, colonIndex).Trim();
            namespaceName = markerPayload.Substring(colonIndex + 1);
        }
        else
        {
            method = markerPayload.Trim();
            namespaceName = "";
        }

        // A marker at the start of the comment removes the whole comment; otherwise the text
        // before it is kept.
        if (index == 0)
        {
            comment = "";
        }
        else
        {
            comment = comment.Substring(0, index);
        }

        // The class name is the qualified identifier ending just before ".method"; if either is
        // missing, nothing is recorded and false is returned.
        int dotIndex = StringSplicer.OrdinalIndexOf(methodHeader, "." + method);

        if (dotIndex > -1)
        {
            string name = Identifiers.GetQualifiedIdentifierAtEnd(methodHeader, dotIndex - 1);
            if (name.Length > 0)
            {
                if (name.IndexOf('.') > -1)
                {
                    // For get or set with a dotted owner, both parts are re-read around the
                    // previous dot, so the last owner segment moves into the method name.
                    if (method == "get" || method == "set")
                    {
                        dotIndex = methodHeader.LastIndexOf('.', dotIndex - 1);
                        name = Identifiers.GetQualifiedIdentifierAtEnd(methodHeader, dotIndex - 1);
                        method = Identifiers.GetQualifiedIdentifierAtStart(methodHeader, dotIndex + 1);
                    }
                }

                // Example: namespace "geo" and name "Point" give the key "geo.Point"; with no
                // namespace the key is just "Point".
                string key = (namespaceName.Length > 0 ? namespaceName + "." : "") + name;

                methodHeader = ConversionHelperMethods.ReplaceOutsideLiterals(methodHeader, name + "." + method, method, false, true);

                // A destructor header is rebuilt from its leading whitespace alone: "public void
                // close()" for Java, or "public [virtual] void Dispose()" for C#. The stored
                // method name keeps its "~".
                if (method.StartsWith('~'))
                {
                    if (TargetCore.IsJava)
                    {
                        methodHeader = ConversionHelperMethods.LeadingWhitespaceOf(methodHeader) + KeywordReplacements.PublicKeyword + " " + KeywordReplacements.VoidKeyword + " close()";
                    }
                    else if (TargetCore.IsCSharp)
                    {
                        bool isVirtual = ConversionHelperMethods.StartsWithAtIndex(methodHeader, 0, KeywordReplacements.VirtualKeyword, true, true);
                        methodHeader = ConversionHelperMethods.LeadingWhitespaceOf(methodHeader) + KeywordReplacements.PublicKeyword + " " + (isVirtual ? KeywordReplacements.VirtualKeyword + " " : "") + KeywordReplacements.VoidKeyword + " Dispose()";
                    }
                }

                List<string> bodyLines = new List<string>();

                // Collects the body lines following lineIndex into bodyLines, which becomes the
                // stored body.
                BlockOperations.MoveFunctionLines(ref methodHeader, lines, lineIndex, bodyLines);
                
                // A class may collect several methods, kept in the order recorded.
                orphanedMethods.TryAdd(key, new List<OrphanedMethod>());
                orphanedMethods[key].Add(new OrphanedMethod(method, bodyLines));

                return true;
            }
        }

        return false;
    }

    internal static void InsertOrphanedClasses(List<string> lines, ref int lineIndex)
    {
        // For each class, a blank line, "public class key", "{", the bodies and "}" are inserted
        // after lineIndex, with the key written as is, dots included. lineIndex ends on the last
        // inserted brace.
        foreach (string key in orphanedMethods.Keys)
        {
            lineIndex++;
            lines.Insert(lineIndex, "");

            lineIndex++;
            lines.Insert(lineIndex, KeywordReplacements.PublicKeyword + " " + KeywordReplacements.ClassKeyword + " " + key);
            lineIndex++;
            lines.Insert(lineIndex, "{");

            foreach (OrphanedMethod method in orphanedMethods[key])
            {
                method.InsertBody("", lines, ref lineIndex);
            }

            lineIndex++;
            lines.Insert(lineIndex, "}");
        }

        // Emptied so the same bodies are never emitted twice.
        orphanedMethods.Clear();
    }

    private static readonly Dictionary<string, List<OrphanedMethod>> orphanedMethods = new Dictionary<string, List<OrphanedMethod>>();

    /// <summary>
    /// One stored method name with the body lines moved out of the source.
    /// </summary>
    private sealed class OrphanedMethod
    {
        private readonly string methodName;
        private readonly List<string> bodyLines = new List<string>();

        public OrphanedMethod(string name, List<string> body)
        {
            methodName = name;
            bodyLines = body;
        }

        public bool TryInsertBody(string name, List<string> lines, ref int lineIndex)
        {
            if (methodName == name)
            {
                // bodyLines must be non-empty. When the first line does not start with a space,
                // every line gets one IndentUnit.
                bool isNotIndented = !bodyLines[0].StartsWith(' ');

                foreach (string bodyLine in bodyLines)
                {
                    lineIndex++;
                    lines.Insert(lineIndex, (isNotIndented ? FirstPassHelpers.IndentUnit : "") + bodyLine);
                }

                return true;
            }

            return false;
        }

        public void InsertBody(string indent, List<string> lines, ref int lineIndex)
        {
            // Same indent rule as TryInsertBody, with the caller's indent placed before it.
            bool isNotIndented = !bodyLines[0].StartsWith(' ');

            foreach (string bodyLine in bodyLines)
            {
                lineIndex++;
                lines.Insert(lineIndex, indent + (isNotIndented ? FirstPassHelpers.IndentUnit : "") + bodyLine);
            }
        }

        public void AppendBody(ref string code, string indent)
        {
            foreach (string bodyLine in bodyLines)
            {
                // Unlike the insert methods, every line always gets indent plus one IndentUnit,
                // whatever the first line looks like.
                code = code + "\r\n" + indent + FirstPassHelpers.IndentUnit + bodyLine;
            }
        }
    }
}
