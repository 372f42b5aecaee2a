namespace WelroVo.Project.Library
{
    using System;
    using System.Collections.Generic;

    using SC = LORVIVIO.WelroVo;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Package;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Authoring scope
    /// </summary>
    internal class WelroVoAuthoringScope : AuthoringScope
    {
        /// <summary>
        /// Supplies the source for a text view and the project that resolves go-to-definition.
        /// </summary>
        private  WelroVoLibraryManager languageService;

        /// <summary>
        /// Declarations list
        /// </summary>
        private WelroVoDeclarations declarationsList;

        /// <summary>
        /// Method list
        /// </summary>
        private WelroVoMethods methodList;
        private List<DataTipText> dataTipText;

        /// <summary>
        /// Constructor
        /// </summary>
        public WelroVoAuthoringScope(WelroVoLibraryManager languageService)
        {
            this.languageService = languageService;
            this.declarationsList = new WelroVoDeclarations();
            this.methodList = new WelroVoMethods();
            this.dataTipText = new List<DataTipText>();
        }

        /// <summary>
        /// Add declaration to list
        /// </summary>
        /// <param name="declaration">Declaration to add</param>
        public void AddDeclaration(WelroVoDeclaration declaration)
        {
            this.declarationsList.AddDeclaration(declaration);
        }

        /// <summary>
        /// Add method
        /// </summary>
        /// <param name="func">Function declaration</param>
        public void AddMethod(SC.FunctionDeclarationContainer func)
        {
            this.methodList.AddMethod(func);
        }

        /// <summary>
        /// Entries are appended unsorted; for a repeated position the first one added wins, since
        /// lookup returns the first match.
        /// </summary>
        public void AddDataTipText(int line, int col, TextSpan span, string text)
        {
            this.dataTipText.Add(new DataTipText(line, col, span, text));
        }


        public override string GetDataTipText(int line, int col, out TextSpan span)
        {
            // Linear scan; only an exact line and column match gives a tip, not any position
            // inside Span.
            foreach (DataTipText item in this.dataTipText)
            {
                if (item.Line == line && item.Col == col)
                {
                    span = item.Span;
                    return item.Text;
                }
            }

            // No match returns null with an empty span, so no tip is shown.
            span = new TextSpan();
            return null;
        }

        /// <summary>
        /// Get list of declarations (this will be displayed in intellisense)
        /// </summary>
        /// <param name="view">Textview</param>
        /// <param name="line">Line where we seek declarations</param>
        /// <param name="col">Column where we seek declarations</param>
        /// <param name="info">Parameters for the parser</param>
        /// <param name="reason">Why we are asking for the declarations</param>
        /// <returns>List of currently visible declarations</returns>
        public override Declarations GetDeclarations(
            IVsTextView view, 
            int line, 
            int col, 
            TokenInfo info, 
            ParseReason reason)
        {
            // Sorted on every request so the list is ordered however declarations were added; the
            // same list instance is returned each time.
            this.declarationsList.Sort();
            return this.declarationsList;
        }

        /// <summary>
        /// Go to the declaration for a given token
        /// </summary>
        /// <param name="cmd">ID of command performing the goto. If Goto can handle it then it should return true.</param>
        /// <param name="textView">handle to the view that holds the buffer</param>
        /// <param name="line">line of selection</param>
        /// <param name="col">column of selection</param>
        /// <param name="span">token span</param>
        /// <returns>String with name of node</returns>
        public override string Goto(VSConstants.VSStd97CmdID cmd, IVsTextView textView, int line, int col, out TextSpan span)
        {
            string declName = null;
            span = new TextSpan();
            // Any other goto command returns null with an empty span.
            if (cmd ==  VSConstants.VSStd97CmdID.GotoDefn)
            {
                Source source = this.languageService.GetSource(textView);
                // The file path and position select the symbol; the project fills in the target
                // span and the name.
                this.languageService.Project.GoToDefinition(source.GetFilePath(), line, col, out span, out declName);
            }

            return declName;
        }

        /// <summary>
        /// Get list of methods
        /// </summary>
        /// <param name="line">Line to get methods</param>
        public override Methods GetMethods(int line, int col, string name)
        {
            // Line and column are ignored; signatures are chosen by name alone.
            return this.methodList.GetMethods(name);
        }

    }
}
