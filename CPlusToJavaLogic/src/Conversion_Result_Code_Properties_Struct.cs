/// <summary>
/// One entry of the conversion message table: the text, its category, and the flag each table
/// entry carries.
/// </summary>
internal readonly struct Conversion_Result_Code_Properties_Struct
{
    public string Message { get; }
    public Convert_Program_Status.Conversion_Result_Categories_Enum Category { get; }
    public bool Flag { get; }

    public Conversion_Result_Code_Properties_Struct(string message, Convert_Program_Status.Conversion_Result_Categories_Enum category, bool flag)
    {
        Message = message;
        Category = category;
        Flag = flag;
    }
}
