// StringBuilderCleaner is the string class StringSplicer = StringSplicer; RemoveLineMarkersAndTrailingSpaces is one of its member ids.
global using StringBuilderCleaner = StringSplicer;
