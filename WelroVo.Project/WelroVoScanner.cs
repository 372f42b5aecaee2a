using System;
using Microsoft.VisualStudio.Package;
using LORVIVIO.WelroVo.Antlr4Parser;
using WelroVo.Project.Library;
using Antlr4.Runtime;
using System.Collections.Generic;

namespace WelroVo.Project
{
    /// <summary>
    /// This class is used to scan (tokenize) a single line of a source code file
    /// </summary>
    class WelroVoScanner : IScanner
    {
        /// <summary>
        /// These characters trigger tips only when the lexer returns them as single-character
        /// tokens.
        /// </summary>
        private const char parameterListStartChar = '(';
        private const char parameterListEndChar = ')';
        private const char parameterListNextChar = ',';
        private const char memberSelectChar = '.';
        /// <summary>
        /// This is cast to TokenColor below. It lies outside the built-in TokenColor values, so the
        /// language service must provide a colorable item at this index.
        /// </summary>
        private const int specialKeywordColor = 8;
        private string _source, _filePath;

        /// <summary>
        /// A single line parsely, only containing infos about the beginning of tooltips
        /// </summary>
        public List<StartStateContainer> LastLine;

        #region WelroVo Antlr Scanner
        private WelroVoLineScanner _lexer;
        #endregion

        /// <summary>
        /// Creates a new scanner
        /// </summary>
        /// <param name="filePath">Path to the file that contains the source code for the desired tokenization</param>
        public WelroVoScanner(string filePath)
        {
            _filePath = filePath;
            LastLine = new List<StartStateContainer>();
        }

        /// <summary>
        /// Scans a single token
        /// </summary>
        /// <param name="tokenInfo">In parameter, out token info</param>
        /// <param name="text">Next token text, empty if no scanning was done</param>
        /// <param name="state">In, out current scanning state</param>
        /// <returns>true if token was found</returns>
        public bool ScanTokenAndProvideInfoAboutIt(TokenInfo tokenInfo, ref int state, out string text)
        {
            bool returnValue = false;

            text = "";

            // There is no lexer when SetSource got an empty remainder, so nothing is scanned on
            // that line.
            if (_lexer == null)
                return returnValue;

            IToken token = _lexer.NextToken();

            // The end-of-file token ends the current line.
            if (token.Type == ScriptTokenType.EndOfFile)
                return returnValue;

            if (token != null)
            {
                returnValue = true;

                text = token.Text;

                // Columns are relative to the text after the offset given to SetSource. EndIndex
                // is inclusive, so "abc" at column 4 gives 4 to 6.
                tokenInfo.StartIndex = token.Column;
                tokenInfo.EndIndex = token.Column + token.Text.Length - 1;
                // Colour and type use the state from before this token, because the state is
                // updated only at the end. As a result a comment-end token is still coloured as a
                // comment.
                tokenInfo.Color = GetTokenColor(token, state);
                tokenInfo.Type = GetTokenType(token, state);

                // Identifiers are recorded as possible names for a following parameter tip.
                if (tokenInfo.Type == TokenType.Identifier)
                {
                    LastLine.Add(new StartStateContainer(StartState.StartName, token.Text, tokenInfo));
                }

                // Only single-character punctuation tokens can set triggers.
                if (text.Length == 1)
                {
                    char c = token.Text[0];
                    if (char.IsPunctuation(c))
                    {
                        // Member select sets a trigger but is not recorded in LastLine.
                        if (c == memberSelectChar)
                        {
                            tokenInfo.Trigger |= TokenTriggers.MemberSelect;
                        }

                        if (c == parameterListStartChar)
                        {
                            tokenInfo.Trigger |= TokenTriggers.ParameterStart;
                            LastLine.Add(new StartStateContainer(StartState.StartParameters, token.Text, tokenInfo));
                        }
                        else if (c == parameterListNextChar)
                        {
                            tokenInfo.Trigger |= TokenTriggers.ParameterNext;
                            LastLine.Add(new StartStateContainer(StartState.NextParameter, token.Text, tokenInfo));
                        }
                        else if (c == parameterListEndChar)
                        {
                            tokenInfo.Trigger |= TokenTriggers.ParameterEnd;
                            LastLine.Add(new StartStateContainer(StartState.EndParameters, token.Text, tokenInfo));
                        }
                    }
                }

                UpdateState(token.Type, ref state);
            }

            return returnValue;
        }

        /// <summary>
        /// Only the InCode and InComment states change here; any other state value is left as is.
        /// The state carries over to the next line, so a block comment keeps its colouring across
        /// lines.
        /// </summary>
        private void UpdateState(int tokenType, ref int state)
        {
            switch (state)
            {
                case ScannerState.InCode:
                    state = NormalState(tokenType, state);
                    break;
                case ScannerState.InComment:
                    state = MultilineCommentState(tokenType, state);
                    break;
            }
        }

        private int NormalState(int tokenType, int state)
        {
            switch (tokenType)
            {
                case ScriptTokenType.CommentStart:
                    return ScannerState.InComment;
            }
            return state;
        }

        private int LineCommentState(int tokenType, int state)
        {
            switch (tokenType)
            {
                case ScriptTokenType.NewLine:
                    return ScannerState.InCode;
            }
            return state;
        }

        private int MultilineCommentState(int tokenType, int state)
        {
            switch (tokenType)
            {
                case ScriptTokenType.CommentEnd:
                    return ScannerState.InCode;
            }
            return state;
        }

        /// <summary>
        /// Gets the color of the specified token
        /// </summary>
        /// <param name="token">Token to get color light</param>
        /// <param name="state">Current scanner state</param>
        /// <returns>Color code for this token</returns>
        private TokenColor GetTokenColor(IToken token, int state)
        {
            // Negative token types, end of file included, are plain text.
            if (token.Type < 0)
                return TokenColor.Text;

            // Inside a block comment every token counts as a comment, whatever its type.
            if (state == ScannerState.InComment)
                return TokenColor.Comment;

            if (token.Type == ScriptTokenType.Identifier)
                return TokenColor.Identifier;

            // The comment-start token is checked explicitly, because the state still says InCode
            // while it is coloured.
            if (token.Type == ScriptTokenType.LineComment ||
                token.Type == ScriptTokenType.CommentStart)
                return TokenColor.Comment;

            if (token.Type == ScriptTokenType.IntegerLiteral || 
                token.Type == ScriptTokenType.FloatLiteral)
                return TokenColor.Number;

            if (token.Type == ScriptTokenType.StringLiteral)
                return TokenColor.String;

            if (token.Type == ScriptTokenType.Keyword)
                return TokenColor.Keyword;

            if (token.Type == ScriptTokenType.SpecialKeyword)
                return (TokenColor)specialKeywordColor;

            return TokenColor.Text;
        }

        /// <summary>
        /// Gets the type of the specified token
        /// </summary>
        /// <param name="token">Token tio get type for</param>
        /// <param name="state">Current scanner state</param>
        /// <returns>Type information of the token</returns>
        private TokenType GetTokenType(IToken token, int state)
        {
            if (token.Type < 0)
                return TokenType.Text;

            if (state == ScannerState.InComment)
                return TokenType.Comment;

            if (token.Type == ScriptTokenType.Identifier)
                return TokenType.Identifier;

            if (token.Type == ScriptTokenType.LineComment || token.Type == ScriptTokenType.CommentStart)
                return TokenType.Comment;

            if (token.Type == ScriptTokenType.IntegerLiteral ||
                token.Type == ScriptTokenType.FloatLiteral)
                return TokenType.Literal;

            if (token.Type == ScriptTokenType.StringLiteral)
                return TokenType.String;

            if (token.Type == ScriptTokenType.Keyword)
                return TokenType.Keyword;

            // Special keywords are typed as keywords but keep their own colour.
            if (token.Type == ScriptTokenType.SpecialKeyword)
                return TokenType.Keyword;

            return TokenType.Text;
        }

        /// <summary>
        /// The scanner informations states.
        /// </summary>
        private static class ScannerState
        {
            /// <summary>
            /// The code state.
            /// </summary>
            public const int InCode = 0
                ;
            /// <summary>
            /// The comment state.
            /// </summary>
            public const int InComment = 1;
        }

        /// <summary>
        /// The token types produced by the line scanner.
        /// </summary>
        private static class ScriptTokenType
        {
            /// <summary>
            /// These values must match the token type numbers the line scanner produces. Token
            /// types not listed here fall through to plain text.
            /// </summary>
            public const int EndOfFile = -1;
            public const int Keyword = 1;
            public const int IntegerLiteral = 2;
            public const int FloatLiteral = 3;
            public const int StringLiteral = 4;
            public const int Identifier = 5;
            public const int NewLine = 8;
            public const int LineComment = 10;
            public const int CommentStart = 11;
            public const int CommentEnd = 12;
            public const int SpecialKeyword = 13;
        }

        /// <summary>
        /// The interface version throws away the token text.
        /// </summary>
        bool IScanner.ScanTokenAndProvideInfoAboutIt(TokenInfo tokenInfo, ref int state)
        {
            string text;
            return ScanTokenAndProvideInfoAboutIt(tokenInfo, ref state, out text);
        }

        #region IScanner Members

        /// <summary>
        /// The source to scan and tokenize from.
        /// </summary>
        /// <param name="source">Soruce code line to scan and tokenize.</param>
        /// <param name="offset">Offset into source code file.</param>
        void IScanner.SetSource(string source, int offset)
        {
            // LastLine only ever holds entries for the line being scanned.
            LastLine.Clear();

            // Substring throws if offset is past the end of source.
            _source = source.Substring(offset);

            if (!string.IsNullOrEmpty(_source))
            {
                NoCaseInputStream input = new NoCaseInputStream(_source);
                _lexer = new WelroVoLineScanner(input);
            }
            else
            {
                _lexer = null;
            }
        }

        #endregion
    }
}
