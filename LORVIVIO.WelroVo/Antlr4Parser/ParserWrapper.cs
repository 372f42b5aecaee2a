using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using System.Collections.Generic;
using System.Linq;

namespace LORVIVIO.WelroVo.Antlr4Parser
{
    public class ParserWrapper
    {
        public static IParseTree GetParseTree(string filePath, string text)
        {
            // Null or empty text yields no tree at all, so callers must handle null.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
           
            // The case-insensitive input stream lets keywords match regardless of letter case.
            NoCaseInputStream inputStream = new NoCaseInputStream(text);
            WelroVoLexer lexer = new WelroVoLexer(inputStream);
            CommonTokenStream commonTokenStream = new CommonTokenStream(lexer);
            WelroVoParser parser = new WelroVoParser(commonTokenStream);
            ErrorListener errorListener = new ErrorListener();
            parser.AddErrorListener(errorListener);
            // SLL prediction is faster than full LL but may report errors on some inputs that full
            // LL would accept.
            parser.Interpreter.PredictionMode = Antlr4.Runtime.Atn.PredictionMode.Sll;
            IParseTree tree = parser.program();

            // Errors are only logged; the possibly partial tree is still returned.
            if (errorListener.HasErrors)
            {
                OutputHelper.PrintOutputLine(string.Format("{0} had {1} errors", filePath, errorListener.NumErrors));
            }

            return tree;
        }

        public static Scope GetScopeTree(string filePath, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Empty text gives an empty root scope rather than null, so callers can always
                // walk the result.
                return new Scope(ScopeType.ROOT);
            }

            NoCaseInputStream inputStream = new NoCaseInputStream(text);
            WelroVoLexer lexer = new WelroVoLexer(inputStream);
            CommonTokenStream commonTokenStream = new CommonTokenStream(lexer);
            WelroVoParser parser = new WelroVoParser(commonTokenStream);
            ErrorListener errorListener = new ErrorListener();
            parser.AddErrorListener(errorListener);
            parser.Interpreter.PredictionMode = Antlr4.Runtime.Atn.PredictionMode.Sll;
            // Parse errors are not checked here; the visitor builds scopes from whatever tree the
            // parser recovered.
            IParseTree tree = parser.program();
            WelroVoVisitor visitor = new WelroVoVisitor(commonTokenStream);
            visitor.Visit(tree, filePath);
            return visitor.Root;
        }

        /// <summary>
        /// Gets the collection of tokens specified from the input text. NOTE: because this only has the primitive lexer in its pipe line tokens will never actually have their
        /// channels set. For the most part this can be completely disregarded as the off channel stuff is strictly for the lexer.
        /// </summary>
        public static IList<IToken> GetTokens(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Empty text gives an empty list rather than null.
                return new List<IToken>();
            }

            NoCaseInputStream inputStream = new NoCaseInputStream(text);
            // Only the line scanner runs, with no parser, which is why token channels are never
            // set.
            WelroVoLineScanner lexer = new WelroVoLineScanner(inputStream);
            return lexer.GetAllTokens();
        }
    }
}
