/*
 * Holds per-construct conversion state (a role, a variable conversion state and a recorded
 * function-macro name) and writes the original C++ text into the output. LookForDefineMacroName
 * must run before HasDefineMacroPrefix, because it is the only place that sets the name the latter
 * checks.
 */
using System.Text;

internal sealed class Conversion_State_Struct
{
    public Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum ConversionRole { get; private set; }
    
    public VariableConversionStates_Enum VariableConversionState { get; private set; }
    
    private string _macroName = "";

    public string MacroName { get; } = "";
    
    public Conversion_State_Struct(Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum conversionRole)
    {
        ConversionRole = conversionRole;
        VariableConversionState = VariableConversionStates_Enum.HeaderState;
    }
    
    public Conversion_State_Struct(Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum conversionRole, string macroName)
    {
        ConversionRole = conversionRole;
        VariableConversionState = VariableConversionStates_Enum.HeaderState;
        MacroName = macroName;
    }
    
    public Conversion_State_Struct(Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum conversionRole, VariableConversionStates_Enum variableConversionState)
    {
        ConversionRole = conversionRole;
        VariableConversionState = variableConversionState;
    }
    
    /// <summary>
    /// MemberwiseClone copies every field, including the recorded macro name, into a new instance,
    /// so later changes to either one do not affect the other.
    /// </summary>
    public Conversion_State_Struct Copy => (Conversion_State_Struct)MemberwiseClone();
    
    public void SetToWaitingForClosingBrace()
    {
        VariableConversionState = VariableConversionStates_Enum.WaitingForClosingBrace;
    }

    /// <summary>
    /// Only an ElseIfBlock role changes, becoming ElseBlock; every other role is left as it is.
    /// </summary>
    public void OverrideDefineToFieldIfElseIf()
    {
        if (ConversionRole == Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum.ElseIfBlock)
            ConversionRole = Convert_Program_Status.Field_Or_Variable_Or_Local_Var_Or_Method_Or_Type_Role_Enum.ElseBlock;
    }

    /// <summary>
    /// Unless noSemiColon is set, TrimEnd removes all trailing semicolons, so 'x = 1;;' becomes 'x
    /// = 1'. Trailing content is appended once after the comment start marker and then cleared
    /// through the ref parameter, so a later call does not repeat it.
    /// </summary>
    public void AddBeginningCPlusComment(string code, StringBuilder convertedCode, ref string trailingContentAfterExpression, bool noSemiColon)
    {
        if (noSemiColon)
            convertedCode.Append("\r\n" + code);
        else
            convertedCode.Append("\r\n" + code.TrimEnd(';'));

        if (trailingContentAfterExpression.Length > 0)
        {
            convertedCode.Append(" " + CPlusToCSharpOptions.PossibleFollowingCommentStart + trailingContentAfterExpression);
            trailingContentAfterExpression = "";
        }
    }
    
    /// <summary>
    /// Once a macro name is recorded, restCodeHasDefine is set even when there is no '::'. With
    /// '::', the text after it has trailing colons and spaces stripped and any template specializer
    /// made generic. It is then rebuilt as the original indentation, EscapePrefix, a space, that
    /// text and ':'.
    /// </summary>
    public void HasDefineMacroPrefix(ref string restCode, out bool restCodeHasDefine)
    {
        restCodeHasDefine = false;

        if (_macroName.Length > 0)
        {
            // If it has 'namespace::', remove it.
            int wherePossibleNamespaceOperator = String_Utilities.ConverterIndexOf(restCode, "::");
            if (wherePossibleNamespaceOperator > -1)
            {
                string afterNamespaceOperator = restCode.Substring(wherePossibleNamespaceOperator + "::".Length).TrimEnd(':', ' ');

                if (Template_Conversion.FindTemplateSpecializerAndReplaceWithGenericSpecifier(afterNamespaceOperator, out string streamlined))
                    afterNamespaceOperator = streamlined;
                
                restCode = General_Utilities.GetLeadingWhitespace(restCode) + Code_Markers.EscapePrefix + " " + afterNamespaceOperator + ":";
            }
            
            restCodeHasDefine = true;
        }
    }

    public void LookForDefineMacroName(ref string code)
    {
        int whereOpenParenthesis = code.IndexOf('(');

        // Only a call-style macro that DefinedMacros lists as a function macro is recorded. A
        // failed match leaves any earlier name in place.
        if (Macro_Parser.IsMacroCall(Text_Helpers.SafeLeft(code, whereOpenParenthesis), out string macroName, out string _, out string _,
            false, false) && Conversion_Session.DefinedMacros.IsFunctionMacro(macroName))
        {
            _macroName = macroName;
        }
    }
}
