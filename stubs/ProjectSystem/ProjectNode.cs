// Stand-in for the project node of MPF for projects (not served): the hierarchy that the project
// factory creates for an opened project. Of the hierarchy's properties it answers the one the IDE's
// project properties frame asks for, the configuration pages of the project; the other members
// answer E_NOTIMPL.
using System;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectNode : IVsHierarchy
    {
        /// <summary>
        /// The CLSIDs of the property pages shown for each configuration.
        /// </summary>
        protected abstract Guid[] GetConfigurationDependentPropertyPages();

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            pvar = null;
            if (itemid != VSConstants.VSITEMID_ROOT || propid != (int)__VSHPROPID2.VSHPROPID_CfgPropertyPagesCLSIDList)
                return VSConstants.DISP_E_MEMBERNOTFOUND;
            pvar = string.Join(";", GetConfigurationDependentPropertyPages().Select(page => page.ToString("B")));
            return VSConstants.S_OK;
        }

        public int SetSite(OLE.Interop.IServiceProvider psp) => VSConstants.E_NOTIMPL;
        public int GetSite(out OLE.Interop.IServiceProvider ppSP) { ppSP = null; return VSConstants.E_NOTIMPL; }
        public int QueryClose(out int pfCanClose) { pfCanClose = 0; return VSConstants.E_NOTIMPL; }
        public int Close() => VSConstants.E_NOTIMPL;
        public int GetGuidProperty(uint itemid, int propid, out Guid pguid) { pguid = Guid.Empty; return VSConstants.E_NOTIMPL; }
        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) => VSConstants.E_NOTIMPL;
        public int SetProperty(uint itemid, int propid, object var) => VSConstants.E_NOTIMPL;
        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { ppHierarchyNested = IntPtr.Zero; pitemidNested = 0; return VSConstants.E_NOTIMPL; }
        public int GetCanonicalName(uint itemid, out string pbstrName) { pbstrName = null; return VSConstants.E_NOTIMPL; }
        public int ParseCanonicalName(string pszName, out uint pitemid) { pitemid = 0; return VSConstants.E_NOTIMPL; }
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { pdwCookie = 0; return VSConstants.E_NOTIMPL; }
        public int UnadviseHierarchyEvents(uint dwCookie) => VSConstants.E_NOTIMPL;
        public int Unused0() => VSConstants.E_NOTIMPL;
        public int Unused1() => VSConstants.E_NOTIMPL;
        public int Unused2() => VSConstants.E_NOTIMPL;
        public int Unused3() => VSConstants.E_NOTIMPL;
        public int Unused4() => VSConstants.E_NOTIMPL;
    }
}
