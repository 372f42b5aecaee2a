// Stand-in for the command status flags of MPF for projects (not served); the values are the
// OLECMDF flags the shell reads.
using System;

namespace Microsoft.VisualStudio.Project
{
    [Flags]
    public enum QueryStatusResult
    {
        NOTSUPPORTED = 0,
        SUPPORTED = 1,
        ENABLED = 2,
        LATCHED = 4,
        NINCHED = 8,
        INVISIBLE = 16,
    }
}
