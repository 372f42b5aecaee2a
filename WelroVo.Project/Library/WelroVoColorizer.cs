/*
 * Colors one editor line per call. The line's text is copied from the native pointer and scanned
 * token by token, and each token's color is written into the per-character attribute array.
 * Identifier tokens are recolored by asking the project for a color at the token's absolute buffer
 * position. The scanner state is passed in, updated by reference and returned, so the next line
 * can resume from it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace WelroVo.Project.Library
{
    internal class WelroVoColorizer : Colorizer
    {
        private IVsTextLines _buffer;
        private string _filePath;
        private WelroVoScanner _scanner;
        private WelroVoLibraryManager _languageService;

        public WelroVoColorizer(WelroVoLibraryManager svc, IVsTextLines buffer, IScanner scanner) : base(svc, buffer, scanner)
        {
            _languageService = svc;
            _buffer = buffer;
            _filePath = FilePathUtilities.GetFilePath(buffer);
            // This stays null when the scanner is not a WelroVoScanner, and ColorizeLine then
            // leaves attrs untouched and returns the incoming state.
            _scanner = scanner as WelroVoScanner;
        }

        public override int ColorizeLine(int line, int length, IntPtr ptr, int state, uint[] attrs)
        {
            if (_scanner != null && attrs != null)
            {
                try
                {
                    int lineStart;
                    // lineStart is the buffer offset of the line's first character; adding a
                    // token's StartIndex to it gives the position passed to GetTokenColor.
                    if (_buffer.GetPositionOfLine(line, out lineStart) == VSConstants.S_OK)
                    {
                        string text = Marshal.PtrToStringUni(ptr, length);
                        Scanner.SetSource(text, 0);
                        
                        TokenInfo currentInfo = new TokenInfo();

                        string tokenText;
                        while (_scanner.ScanTokenAndProvideInfoAboutIt(currentInfo, ref state, out tokenText))
                        {
                            uint tokenColor = (uint)currentInfo.Color;

                            if (currentInfo.Color == TokenColor.Identifier)
                            {
                                tokenColor = (uint)_languageService.Project.GetTokenColor(this._filePath, lineStart + currentInfo.StartIndex, tokenText);
                            }

                            // EndIndex is inclusive, so a token spanning 3 to 5 sets attrs[3],
                            // attrs[4] and attrs[5].
                            for (int i = currentInfo.StartIndex; i <= currentInfo.EndIndex; i++)
                            {
                                attrs[i] = tokenColor;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // If an exception occurs partway through the line, the colors already written stay in
            // place and the state as last updated by the scanner is returned.
            return state;
        }
    }
}
