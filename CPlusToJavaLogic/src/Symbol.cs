/*
 * Rewrites C++ operator usages in one line of source text into method calls, with each Symbol
 * describing one operator: its kind, mapped method name, arity and associativity, plus the target
 * type for explicit casts. Callers pass the line by reference with the operand text and the
 * indexes of the operator and of the text after it. The Convert methods edit the line in place,
 * and the two that return bool report whether they did. ConvertUnaryUsage can also queue a call
 * statement into a caller-owned list and advance the caller's statement index.
 */
#pragma warning disable 0219 // warning CS0219: The variable is assigned but its value is never used
#pragma warning disable 0162 // warning CS0162: Unreachable code detected

using System.Collections.Generic;
using System;



internal sealed partial class Symbol
{
  /// <summary>
  /// Raw cast type text, set only by the cast constructor; wrapped in parentheses, it is the text
  /// searched for in the source.
  /// </summary>
  private readonly string OpExplicitCastTypeName;

  private OperatorKind InternalValue;
  public OperatorKind Operator
  {
    get
    {
      return InternalValue;
    }
  }

  public CppTypeName CastTypeName { get; }
  private string InternalName;
  public string Name
  {
    get
    {
      return InternalName;
    }
  }

  public bool IsUnary { get; }
  public OperatorAssociativity Associativity { get; }

  public Symbol(OperatorKind Value)
  {
    InternalValue = Value;
    InternalName = OperatorMethods.GetMethodName(InternalValue);
    IsUnary = OperatorMethods.IsUnary(Value);
    Associativity = OperatorMethods.GetAssociativity(Value);
  }

  /// <summary>
  /// IsUnary and Associativity are not set here, so they keep their default values.
  /// </summary>
  public Symbol(string TypeName)
  {
    InternalValue = OperatorKind.OpExplicitCast;
    InternalName = OperatorMethods.GetCastMethodName(TypeName);
    OpExplicitCastTypeName = TypeName;
    CastTypeName = Common.ParseTypeName(TypeName);
  }

  public Symbol(OperatorKind Value, string Name)
  {
    InternalValue = Value;
    InternalName = Name;
    IsUnary = OperatorMethods.IsUnary(Value);
    Associativity = OperatorMethods.GetAssociativity(Value);
  }

  /// <summary>
  /// Acts only for explicit casts, and only when the text ending just before OperatorIndex is "(" +
  /// type + ")". The span from that parenthesis up to RightIndex becomes the operand, a dot and the
  /// cast method call. The ref indexes are not updated.
  /// </summary>
  public void ConvertExplicitCast(ref string Source, string Operand, ref int OperatorIndex, ref int RightIndex)
  {
    switch (InternalValue)
    {
    case OperatorKind.OpExplicitCast:
      {
        if (OperatorIndex > 0)
        {
          string oldValue = "(" + OpExplicitCastTypeName + ")";
          if (Source.EndRegionEquals(OperatorIndex - 1, oldValue, true, true))
          {
            int leftIndex = StringSearch.IndexOfEndingAt(Source, oldValue, OperatorIndex - 1);
            Source = StringSearch.ReplaceRange(Source, leftIndex, RightIndex - leftIndex, Operand + "." + InternalName + "()");
          }
        }
        return;
      }
    }
  }

  /// <summary>
  /// Handles an operand written right before the operator, or ++/-- written right before the
  /// operand. True means Source was rewritten or a follow-up call was queued.
  /// </summary>
  public bool ConvertUnaryUsage(ref string Source, string Operand, bool IsBinary, string MethodName, string FirstName, List<string> StatementsToInsert, ref int StatementIndex, int OperatorIndex, int RightIndex)
  {
    string methodNamePart = MethodNames.GetMethodName(InternalName, MethodName);
    if (IsBinary && Source.EndRegionEquals(OperatorIndex - 1, Operand, true, true))
    {
      var followingChar = Source.GetCharAtCompare(RightIndex);
      // A following '.', '[' or "->" means the result is used further, so the expression is left
      // alone and false is returned.
      if (followingChar != '.' && followingChar != '[' && !(followingChar == '-' && Source.RegionEquals(RightIndex, "->", true, true)))
      {
        int leftIndex = StringSearch.IndexOfEndingAt(Source, Operand, OperatorIndex - 1);
        Source = StringSearch.ReplaceRange(Source, leftIndex, RightIndex - leftIndex, FirstName + "." + methodNamePart + "()");
        return true;
      }
      return false;
    }
    else if ((InternalValue == OperatorKind.OpDecrement || InternalValue == OperatorKind.OpIncrement) && Source.RegionEquals(RightIndex, Operand, true, true) && StatementsToInsert != null)
    {
      int operandStart = StringSearch.IndexOfStartingAt(Source, Operand, RightIndex);

      var frontText = Source.Remove(operandStart, Operand.Length);
      var frontTextTrimmed = frontText.Trim().TrimEnd(';');

      // If the line minus the operand, trimmed and without its trailing semicolon, equals
      // FirstName, the whole line becomes its indentation plus one call statement.
      if (frontTextTrimmed == FirstName)
      {
        Source = Source.GetIndentation() + FirstName + "." + methodNamePart + "();";
        return true;
      }
      else if (Source.RegionEquals(0, "for", true, true) && StringSearch.PreviousNonSpaceChar(Source, OperatorIndex - 1) == ';')
      {
        // The step clause of a for header, after a semicolon, is rewritten in place from the
        // operator through the end of the operand.
        int operandEnd = operandStart + Operand.Length;
        Source = StringSearch.ReplaceRange(Source, OperatorIndex, operandEnd - OperatorIndex, FirstName + "." + methodNamePart + "()");
        return true;
      }
      else
      {
        var sourceTrimStart = Source.TrimStart();
        // No extra statement can be placed for these control statements, so a note is recorded
        // instead.
        if (sourceTrimStart.RegionEquals(0, "if", false, true) || sourceTrimStart.RegionEquals(0, "else if", false, true) || sourceTrimStart.RegionEquals(0, "while", false, true) || sourceTrimStart.RegionEquals(0, "for", false, true))
        {
        // can't create the extra statement above the 'if', 'while' or 'for'
        ConversionNotes.Add(NoteKind.CallsToPostIncrementAndPostIncrementInControlStatements);
        return false;
        }
        // The call is queued one past the incoming index, the caller's index moves to it, and the
        // operand text is removed from this line.
        StatementIndex++;
        int insertIndex = StatementIndex;
        Source = Source.Remove(operandStart, Operand.Length);
          
        var callStatement = StringExtensions.StatementSeparator + FirstName + "." + methodNamePart + "();";
        StatementsToInsert.Insert(insertIndex, callStatement);
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// When the text after RightIndex starts with Operand, the span from OperatorIndex through the
  /// end of the right operand becomes FirstName.method(rightOperand). Text before OperatorIndex is
  /// kept.
  /// </summary>
  public bool ConvertBinaryOperator(ref string Source, string Operand, string MethodName, string FirstName, int OperatorIndex, int RightIndex)
  {
    string methodNamePart = MethodNames.GetMethodName(InternalName, MethodName);
    string afterRight = Source.Substring(RightIndex).TrimStart();
    if (StringSearch.StartsWithText(afterRight, Operand))
    {
      int operandIndex = StringSearch.IndexOfStartingAt(Source, Operand, RightIndex);
      int continueIndex = operandIndex + Operand.Length;

      bool isPointer;
      // A '*' after the operand is a dereference; it is deleted from Source and remembered for the
      // parenthesis check below.
      if (continueIndex < Source.Length && Source.GetCharAtCompare(continueIndex) == '*')
      {
        int index = Source.IndexOf('*', continueIndex);
        Source = Source.Remove(index, 1);
        isPointer = true;
      }
      else
      {
        isPointer = false;
      }

      string operandValue = ExpressionParser.GetRightOperand(Source, continueIndex - 1, Associativity);
      if (InternalValue == OperatorKind.OpAddition && Common.IsStringExpression(operandValue.Trim()))
        return false;

      if (operandValue.Length > 0)
      {
        // A dereferenced operand such as "(p)" loses its parentheses in both operandValue and
        // Source, but only when the matching pair in Source spans the whole trimmed operand.
        if (isPointer && operandValue.RegionEquals(0, '(', true) && operandValue.EndRegionEquals(operandValue.Length - 1, ')', true))
        {
          int leftParenthesesIndex = Source.IndexOf('(', continueIndex - 1);
          int rightParenthesesIndex = Brackets.FindClosing(Source, leftParenthesesIndex);
          int parenthesizedLength = 1 + rightParenthesesIndex - leftParenthesesIndex;

          if (parenthesizedLength == operandValue.Trim().Length)
          {
            int openParenIndex = operandValue.IndexOf('(');
            int closeParenIndex = operandValue.LastIndexOf(')');

            operandValue = operandValue.Remove(closeParenIndex, 1);
            operandValue = operandValue.Remove(openParenIndex, 1);

            // The right parenthesis is removed first so that leftParenthesesIndex still points at
            // the left one.
            Source = Source.Remove(rightParenthesesIndex, 1);
            Source = Source.Remove(leftParenthesesIndex, 1);
          }
        }

        if (InternalValue == OperatorKind.OpEquality || InternalValue == OperatorKind.OpInequality)
        {
          if (operandValue.Trim() == "null")
          {
              // can't translate these comparisons
              return false;
          }
        }

        // Position of the operand's last character in Source, searched from continueIndex, so the
        // replacement ends there.
        int operandEnd = StringSearch.IndexOfStartingAt(Source, operandValue, continueIndex) + operandValue.Length - 1;

        string replace = FirstName + "." + methodNamePart + "(" + operandValue.Trim() + ")";
        Source = StringSearch.ReplaceRange(Source, OperatorIndex, 1 + operandEnd - OperatorIndex, replace);

        return true;
      }
    }

    return false;
  }
}
