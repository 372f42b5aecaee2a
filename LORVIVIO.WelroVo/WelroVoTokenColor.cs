namespace LORVIVIO.WelroVo
{
    using System;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Classification;
    using Microsoft.VisualStudio.Package;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Shell;

    // Tell the language service how to colorize various tokens we have defined
    // in our scanner (ANTLR).
    // Each token will have this color.
    public enum WelroVoTokenColor
    {
        /// <summary>
        /// Text is zero, so an unset colour means plain text. Later values count up in declaration
        /// order, so inserting or reordering members renumbers every colour after it.
        /// </summary>
        Text = 0,
        Keyword,
        Comment,
        Identifier,
        String,
        Number,
        GlobalIdentifier,
        NativeIdentifier,
        PreprocessorKeyword,
    }

    public interface IWelroVoSource
    {
        string GetFilePath();
        /// <summary>
        /// Asks for the given range of lines to be coloured again.
        /// </summary>
        void Recolorize(int startLine, int endLine);
    }

}
