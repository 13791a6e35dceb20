namespace CPlusToJavaLogic;

using System.Collections.Generic;

/// <summary>
/// The numbered names CppToJavaConverter uses for LambdaUtilities (class id 593).
/// </summary>
static partial class LambdaUtilities
{
}
