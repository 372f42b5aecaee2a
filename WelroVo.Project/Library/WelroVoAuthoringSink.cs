/*
 * Subclasses AuthoringSink and passes the reason, position and error limit unchanged to the base.
 */
using Microsoft.VisualStudio.Package;

namespace WelroVo.Project.Library
{
    public class WelroVoAuthoringSink : AuthoringSink
    {
        public WelroVoAuthoringSink(ParseReason reason, int line, int col, int maxErrors) : base(reason,line,col,maxErrors)
        {

        }
    }
}
