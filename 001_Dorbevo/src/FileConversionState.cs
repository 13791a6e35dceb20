// TEMPORARY until issue 8 lands
internal static class FileConversionState { public static void Reset() { } }
