using System.Collections.Generic;
using Antlr4.Runtime;

namespace LORVIVIO.WelroVo.Antlr4Parser
{
    /// <summary>
    /// Collects the parser's syntax errors. Line and Col are 0-based, as the editor counts them;
    /// Position is the offset of the offending token in the text.
    /// </summary>
    public class ErrorListener : BaseErrorListener
    {
        public class Error
        {
            public string Message;
            public int Position;
            public int Line;
            public int Col;
        }

        public List<Error> Errors { get; } = new List<Error>();

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }

        public int NumErrors
        {
            get { return Errors.Count; }
        }

        public override void SyntaxError(IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            Errors.Add(new Error
            {
                Message = msg,
                Position = offendingSymbol != null ? offendingSymbol.StartIndex : 0,
                Line = line - 1,
                Col = charPositionInLine,
            });
        }
    }
}
