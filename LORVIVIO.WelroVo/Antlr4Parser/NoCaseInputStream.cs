using Antlr4.Runtime;

namespace LORVIVIO.WelroVo.Antlr4Parser
{
    /// <summary>
    /// An input stream whose lookahead is upper case, so the grammars, written in upper case, match
    /// any letter case. Token text is taken from the input as written.
    /// </summary>
    public class NoCaseInputStream : AntlrInputStream
    {
        public NoCaseInputStream(string input)
            : base(input)
        {
        }

        public override int La(int i)
        {
            int c = base.La(i);
            if (c <= 0)
                return c;
            return char.ToUpperInvariant((char)c);
        }
    }
}
