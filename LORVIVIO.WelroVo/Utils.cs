using LORVIVIO.WelroVo.Antlr4Parser.Nodes;

namespace LORVIVIO.WelroVo
{
    public static class Utils
    {
        /// <summary>
        /// Glyph indexes of the IDE's standard image list.
        /// </summary>
        public enum IconImageIndex
        {
            Constant = 6,
            Enum = 18,
            EnumMember = 24,
            Method = 72,
            Struct = 108,
            Variable = 138,
            Reference = 208,
        }

        public static IconImageIndex DeclarationTypeToIconImageIndex(DeclarationType type)
        {
            switch (type)
            {
                case DeclarationType.CONST:
                    return IconImageIndex.Constant;
                case DeclarationType.ENUM:
                    return IconImageIndex.Enum;
                case DeclarationType.ENUMERANT:
                    return IconImageIndex.EnumMember;
                case DeclarationType.FUNC:
                    return IconImageIndex.Method;
                case DeclarationType.STRUCT:
                    return IconImageIndex.Struct;
                default:
                    return IconImageIndex.Variable;
            }
        }

        /// <summary>
        /// 0 when the buffer position lies in the span (both ends included), 1 when it comes before
        /// it, -1 when it comes after it.
        /// </summary>
        public static int InRange(SourceSpan span, int position)
        {
            if (position < span.Position)
                return 1;
            if (position > span.EndPosition)
                return -1;
            return 0;
        }

        /// <summary>
        /// The same for a line and column, against the span's editor coordinates.
        /// </summary>
        public static int InRange(SourceSpan span, int line, int col)
        {
            var textSpan = span.TextSpan;
            if (line < textSpan.iStartLine || (line == textSpan.iStartLine && col < textSpan.iStartIndex))
                return 1;
            if (line > textSpan.iEndLine || (line == textSpan.iEndLine && col > textSpan.iEndIndex))
                return -1;
            return 0;
        }
    }
}
