// Stand-in for the WelroVo script compiler, which no registry serves. It takes the command line the
// build tasks give it ("<source>" [flags] -output "<file>.sco" [rem pairs]), checks the source with
// the project's own lexer and parser, prints each lexer and syntax error in the compiler's form
// "Error: <source>(<line>) : <message>" and exits 1; otherwise it writes the parse tree to the
// output file and exits 0. Other flags are accepted and ignored.
using System;
using System.IO;
using Antlr4.Runtime;
using LORVIVIO.WelroVo.Antlr4Parser;

namespace WelroVo.CompilerStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: welrovoc <source> [-output <file>]");
                return 2;
            }

            string source = args[0];
            int outputIndex = Array.IndexOf(args, "-output");
            string output = outputIndex >= 0 && outputIndex + 1 < args.Length
                ? args[outputIndex + 1]
                : Path.ChangeExtension(source, ".sco");

            if (!File.Exists(source))
            {
                Console.WriteLine("Error: {0}(0) : source file not found", source);
                return 1;
            }

            var lexer = new WelroVoLexer(new NoCaseInputStream(File.ReadAllText(source)));
            var errors = new ErrorListener();
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(new LexerErrorListener(errors));
            var parser = new WelroVoParser(new CommonTokenStream(lexer));
            parser.RemoveErrorListeners();
            parser.AddErrorListener(errors);
            var tree = parser.program();

            foreach (var error in errors.Errors)
            {
                Console.WriteLine("Error: {0}({1}) : {2}", source, error.Line + 1, error.Message);
            }
            if (errors.HasErrors)
            {
                return 1;
            }

            File.WriteAllText(output, tree.ToStringTree(parser));
            Console.WriteLine("Compiled {0}", Path.GetFileName(source));
            return 0;
        }
    }

    /// <summary>
    /// Adds the lexer's errors (characters no token matches) to the parser's, in the order the
    /// parser reads the tokens.
    /// </summary>
    sealed class LexerErrorListener : IAntlrErrorListener<int>
    {
        private readonly ErrorListener _errors;

        public LexerErrorListener(ErrorListener errors)
        {
            _errors = errors;
        }

        public void SyntaxError(IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            _errors.Errors.Add(new ErrorListener.Error { Message = msg, Line = line - 1, Col = charPositionInLine });
        }
    }
}
