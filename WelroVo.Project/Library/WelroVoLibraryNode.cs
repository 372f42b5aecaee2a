/*
 * Builds one Find All References result node for the object library. Its name shows the file, the
 * 1-based line and column, and the identifier. Navigating to it opens the file at the stored start
 * of the span.
 */
using System;
using LORVIVIO.WelroVo;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace WelroVo.Project.Library
{
    /// <summary>
    /// One reference found by Find All References; going to it opens its file at its span.
    /// </summary>
    class WelroVoLibraryNode : LibraryNode
    {
        private readonly TextSpan _span;
        private readonly string _file;

        public WelroVoLibraryNode(TextSpan span, string file, string identifier, IVsUIHierarchy hierarchy, uint itemId, ushort icon, IServiceProvider provider)
            : base(string.Format("{0}({1},{2}): {3}", file, span.iStartLine + 1, span.iStartIndex + 1, identifier), LibraryNodeTypes.Members)
        {
            _span = span;
            _file = file;
            DisplayData = new VSTREEDISPLAYDATA { Image = icon, SelectedImage = icon };
        }

        public override bool IsSourceReference => true;

        protected override void GotoSource(VSOBJGOTOSRCTYPE gotoType)
        {
            // The span's 0-based start is passed unchanged; only the display name adds one to the
            // line and column.
            ErrorHelper.OpenDocumentAndNavigateTo(_file, _span.iStartLine, _span.iStartIndex);
        }
    }
}
