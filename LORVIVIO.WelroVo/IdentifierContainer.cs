/*
 * Records one occurrence of an identifier in a file, with its span; Icon starts as the variable
 * icon and can be changed afterwards.
 */
namespace LORVIVIO.WelroVo {
    using System;
    using Microsoft.VisualStudio.TextManager.Interop;

    public class IdentifierContainer
    {
        public string File;
        public string Identifier;
        public TextSpan Span;
        public Utils.IconImageIndex Icon;

        public IdentifierContainer(string file, string identifier, TextSpan span)
        {
            File       = file;
            Identifier = identifier;
            Span       = span;
            Icon       = Utils.IconImageIndex.Variable;
        }
    }
}
