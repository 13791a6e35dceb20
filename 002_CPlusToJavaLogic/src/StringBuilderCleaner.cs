// StringBuilderCleaner is the string class StringSplicer (RemoveLineMarkersAndTrailingSpaces is one of its members).
global using StringBuilderCleaner = StringSplicer;
