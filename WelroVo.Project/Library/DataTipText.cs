/*
 * A plain value type that pairs a line and column with a text span and the tip text to show there;
 * the authoring scope looks tips up by exact line and column.
 */
namespace WelroVo.Project.Library
{
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Data tip text at a given position
    /// </summary>
    internal struct DataTipText
    {
        public int Line;
        public int Col;
        public TextSpan Span;
        public string Text;

        public DataTipText(int line, int col, TextSpan span, string text)
        {
            this.Line = line;
            this.Col = col;
            this.Span = span;
            this.Text = text;
        }
    }
}
