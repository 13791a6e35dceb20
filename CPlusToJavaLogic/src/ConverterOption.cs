// The messages that the final pass and the enum conversion log, and the notes of the second
// cleanup pass, are the values of the one message enum.
global using ConverterOption = Convert_Program_Status.Conversion_Result_Codes_Enum;
global using CPlusPlusConversionFlags = Convert_Program_Status.Conversion_Result_Codes_Enum;
