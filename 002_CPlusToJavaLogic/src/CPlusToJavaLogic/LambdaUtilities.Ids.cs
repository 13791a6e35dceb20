global using _g593 = CPlusToJavaLogic.LambdaUtilities;

namespace CPlusToJavaLogic;

using System.Collections.Generic;

/// <summary>
/// The numbered names CppToJavaConverter uses for LambdaUtilities (class id 593).
/// </summary>
static partial class LambdaUtilities
{
    public static int _g594(string text, int start, List<string> lines, int index, out bool opPushType) => hasLambda(text, start, lines, index, out opPushType);
}
