/*
 * Records one constructor's specifiers, type parameters, declaring class and privacy, and uses
 * them to rewrite the argument lists of calls that reach it: this(...) calls, super(...) calls and
 * object creations. Each public convert method first asks ExpressionAnalyzer.MatchesInvocation
 * whether the call at the given index fits this constructor. Only on a match does it hand over to
 * ConvertCallArguments, which finds the parentheses, converts the arguments through
 * ArgumentConverter and writes them back. ProgramText and InsertionIndex are passed by ref, so the
 * caller sees every edit. CanInferClassFromInitialization changes how later calls match, so it
 * only affects calls converted after it.
 */
using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic
{
	/// <summary>
	/// Represents the declaration of a constructor at the class level.</summary>
	internal sealed class ClassConstructorDeclaration
	{
		private readonly string _className;
		/// <summary>
		/// Set only by CanInferClassFromInitialization and never cleared; passed to every
		/// MatchesInvocation call.
		/// </summary>
		private bool _canInferClassFromInitialization;

		public IReadOnlyList<TypeParameterInfo> TypeParameterList { get; }
		public bool _isPrivate { get; }
		public DeclarationSpecifiers _qualifiersAndSpecifiers { get; }

		/// <summary>
		/// Initializes a new instance of the ClassConstructorDeclaration class.</summary>
		/// <param name="EverythingBeforeIdentifier">The declaration text of the constructor.</param>
		/// <param name="ClassName">The qualified name of the class that declares the constructor.</param>
		/// <param name="IsPrivate">A value indicating whether the constructor can only be called from its own class.</param>
		/// <param name="BeforeIdentifierIndex">Index of position immediately before the identifier.</param>
		/// <param name="IdentifierIndex">The index of the identifier's position.</param>
		/// <param name="TypeParameters">The parameters of the constructor.</param>
		public ClassConstructorDeclaration(string EverythingBeforeIdentifier, string ClassName, bool IsPrivate, int BeforeIdentifierIndex, int IdentifierIndex, IReadOnlyList<TypeParameterInfo> TypeParameters)
		{
			TypeParameterList = TypeParameters;
			_qualifiersAndSpecifiers = new DeclarationSpecifiers(EverythingBeforeIdentifier, false, true, false, BeforeIdentifierIndex, IdentifierIndex, false, false, false);
			_isPrivate = IsPrivate;
			_className = ClassName;
		}

		/// <summary>
		/// One-way switch: once called, every later match on this constructor uses the flag.
		/// </summary>
		public void CanInferClassFromInitialization()
		{
			_canInferClassFromInitialization = true;
		}

		public bool ConvertThisCall(ref string ProgramText, int CallIndex, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, ConversionState State)
		{
			string Prefix;
			int StartIndex, EndIndex;
			// The && short-circuits, so when the call at CallIndex does not match this
			// constructor, nothing is converted and false lets the caller try its next
			// constructor.
			return ExpressionAnalyzer.MatchesInvocation(ProgramText, Keywords.This, CallIndex, out Prefix, out StartIndex, out EndIndex, InStaticContext, _qualifiersAndSpecifiers, TypeParameterList, _canInferClassFromInitialization, false) && ConvertCallArguments(ref ProgramText, Keywords.This, Prefix, RequiredImports, ref InsertionIndex, Comments, ref StartIndex, ref CallIndex, ref EndIndex, State);
		}

		public bool ConvertSuperCall(ref string ProgramText, int CallIndex, string BaseClassName, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, ConversionState State)
		{
			string Prefix;
			int StartIndex, EndIndex;
			// The string compare runs first, so a constructor from any class other than the named
			// base is rejected without matching. _className is the qualified name given at
			// construction, and ClassMembers passes the base type's full name here.
			return _className == BaseClassName && (ExpressionAnalyzer.MatchesInvocation(ProgramText, Keywords.Super, CallIndex, out Prefix, out StartIndex, out EndIndex, InStaticContext, _qualifiersAndSpecifiers, TypeParameterList, _canInferClassFromInitialization, false) && ConvertCallArguments(ref ProgramText, Keywords.Super, Prefix, RequiredImports, ref InsertionIndex, Comments, ref StartIndex, ref CallIndex, ref EndIndex, State));
		}

		public bool ConvertObjectCreation(ref string ProgramText, string ClassName, int TypeIndex, StringBuilder Comments, List<string> RequiredImports, ref int InsertionIndex, bool InStaticContext, ConversionState State)
		{
			// TypeIndex points just past the new keyword; the class name is searched from there,
			// so matching and the parenthesis search start at the name rather than at the keyword.
			int NameIndex = StringHelper.IndexOfName(ProgramText, ClassName, TypeIndex);
			string Prefix;
			int StartIndex, EndIndex;
			return ExpressionAnalyzer.MatchesInvocation(ProgramText, ClassName, NameIndex, out Prefix, out StartIndex, out EndIndex, InStaticContext, _qualifiersAndSpecifiers, TypeParameterList, _canInferClassFromInitialization, false) && ConvertCallArguments(ref ProgramText, ClassName, Prefix, RequiredImports, ref InsertionIndex, Comments, ref StartIndex, ref NameIndex, ref EndIndex, State);
		}

		/// <summary>
		/// Returns false only when a parenthesis cannot be found; a call with empty arguments or no
		/// known parameter types still returns true with the text unchanged. StartIndex, NameIndex
		/// and EndIndex are kept in step with the edited text.
		/// </summary>
		private bool ConvertCallArguments(ref string ProgramText, string Name, string Prefix, List<string> RequiredImports, ref int InsertionIndex, StringBuilder Comments, ref int StartIndex, ref int NameIndex, ref int EndIndex, ConversionState State)
		{
			int OpenParenthesisIndex;
			string TypeArguments;
			OpenParenthesisIndex = TypeResolver.FindOpeningParenthesis(ProgramText, NameIndex, Name, out TypeArguments);
			if (OpenParenthesisIndex == -1)
			{
				return false;
			}
			int CloseParenthesisIndex = Parentheses.FindClosing(ProgramText, OpenParenthesisIndex);
			if (CloseParenthesisIndex == -1)
			{
				return false;
			}
			string Arguments = Parentheses.GetContents(ProgramText, OpenParenthesisIndex, CloseParenthesisIndex);
			// Without arguments or parameter types there is nothing to convert.
			if (Arguments.Length > 0 && TypeParameterList != null)
			{
				string ConvertedArguments;
				bool TextShifted;
				ConvertedArguments = ArgumentConverter.ConvertArguments(ref ProgramText, Arguments, TypeParameterList, Prefix, TypeArguments, State, RequiredImports, ref InsertionIndex, Comments, out TextShifted, "");
				// Text shifted by the conversion makes the indices found above stale, so the name,
				// both parentheses and the range of the call are located again before the
				// replacement.
				if (TextShifted)
				{
					// The name is searched again from its old position, as inserted text can only
					// move the call later; an earlier occurrence of Name is not the call.
					NameIndex = CodeSearch.IndexOfCode(ProgramText, Name, NameIndex, true);
					if (NameIndex == -1)
					{
						return false;
					}
					// The start covers the prefix and one character between it and the name; for
					// prefix "obj" and NameIndex 10, StartIndex is 6.
					if (Prefix.Length > 0)
					{
						StartIndex = NameIndex - Prefix.Length - 1;
					}
					else
					{
						StartIndex = NameIndex;
					}
					OpenParenthesisIndex = TypeResolver.FindOpeningParenthesis(ProgramText, NameIndex, Name, out TypeArguments);
					if (OpenParenthesisIndex == -1)
					{
						return false;
					}
					CloseParenthesisIndex = Parentheses.FindClosing(ProgramText, OpenParenthesisIndex);
					if (CloseParenthesisIndex == -1)
					{
						return false;
					}
					// EndIndex is one past the closing parenthesis.
					EndIndex = CloseParenthesisIndex + 1;
				}
				// Only the text strictly between the parentheses is replaced; the parentheses
				// stay.
				ProgramText = StringHelper.ReplaceRange(ProgramText, OpenParenthesisIndex + 1, CloseParenthesisIndex - OpenParenthesisIndex - 1, ConvertedArguments);
				int PreviousCloseParenthesisIndex = CloseParenthesisIndex;
				// Converted arguments can differ in length, so the closing parenthesis is found
				// again and EndIndex moves by the same amount; replacing "a, b" (4 chars) with "a,
				// (int) b" (10 chars) moves it and EndIndex 6 later.
				CloseParenthesisIndex = Parentheses.FindClosing(ProgramText, OpenParenthesisIndex);
				if (CloseParenthesisIndex < PreviousCloseParenthesisIndex)
				{
					EndIndex = EndIndex - (PreviousCloseParenthesisIndex - CloseParenthesisIndex);
				}
				else if (CloseParenthesisIndex > PreviousCloseParenthesisIndex)
				{
					EndIndex = EndIndex + (CloseParenthesisIndex - PreviousCloseParenthesisIndex);
				}
			}
			return true;
		}
	}
}
