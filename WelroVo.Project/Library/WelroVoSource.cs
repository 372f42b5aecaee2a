/*
 * Source subclass that holds off the base idle processing until a first parse has completed,
 * starting parses itself until then, and hands out a WelroVoAuthoringSink for every parse.
 */
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Antlr4.Runtime;
using System.ComponentModel.Design;
using LORVIVIO.WelroVo;

namespace WelroVo.Project.Library
{
    public class WelroVoSource : Source, IWelroVoSource
    {
        public WelroVoSource(LanguageService service, IVsTextLines textLines, Colorizer colorizer)
            : base(service, textLines, colorizer)
        {

        }

        public override void OnIdle(bool periodic)
        {
            // We are done once we have done a first succesful parse.
            if (CompletedFirstParse)
            {
                // After the first parse, idle handling belongs to the base class. Before it,
                // BeginParse runs when the call is not periodic, when there is no language service
                // or active view, when completion is active, when the buffer is not dirty, or when
                // a parse is already running.
                base.OnIdle(periodic);
            }
            else if (!periodic || LanguageService == null || LanguageService.LastActiveTextView == null
                || this.IsCompletorActive || !IsDirty || LanguageService.IsParsing)
            {
                // Force a complete new parse.
                this.BeginParse();
            }
        }

        public override AuthoringSink CreateAuthoringSink(ParseReason reason, int line, int col)
        {
            return new WelroVoAuthoringSink(reason, line, col, 10000);
        }

        /// <summary>
        /// Lets callers that only hold IWelroVoSource recolour a range of lines.
        /// </summary>
        void IWelroVoSource.Recolorize(int startLine, int endLine)
        {
            base.Recolorize(startLine, endLine);
        }

        public override void Completion(IVsTextView textView, TokenInfo info, ParseReason reason)
        {
            base.Completion(textView, info, reason);
        }
    }
}
