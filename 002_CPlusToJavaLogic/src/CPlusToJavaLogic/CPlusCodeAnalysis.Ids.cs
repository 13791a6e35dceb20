namespace CPlusToJavaLogic;

using System.Collections.Generic;

/// <summary>
/// The id names of the line classifier's members (class CPlusCodeAnalysis; its members follow in order, so
/// each id below is the readable member at that position).
/// </summary>
internal static partial class CPlusCodeAnalysis
{
}
