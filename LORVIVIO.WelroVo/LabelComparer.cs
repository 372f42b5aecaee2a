/*
 * Orders drop-down members by their Label text, so non-generic sorts that take an IComparer can
 * list them alphabetically.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LORVIVIO.WelroVo
{
    public class LabelComparer : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            Microsoft.VisualStudio.Package.DropDownMember a = (Microsoft.VisualStudio.Package.DropDownMember)x;
            Microsoft.VisualStudio.Package.DropDownMember b = (Microsoft.VisualStudio.Package.DropDownMember)y;
            // String.CompareTo compares using the current culture. An argument that is not a
            // DropDownMember makes the casts above throw InvalidCastException.
            return a.Label.CompareTo(b.Label);
        }

    }
}
