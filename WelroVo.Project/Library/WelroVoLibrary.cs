/*
 * Serves Find All References results to the IDE's object manager as a simple library. The language
 * service stores a prepared result tree in PrecomputedResult. GetList2 hands that tree back only
 * for searches tagged with the view filter's FindReferencesResults marker, and counts each
 * handout. The other IVsSimpleLibrary2 members report fixed flags, a fixed guid and separator,
 * accept state loading and saving without doing anything, or return E_NOTIMPL.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace WelroVo.Project.Library
{
    /// <summary>
    /// The object library registered with the object manager: it answers the Find All References
    /// search of WelroVoViewFilter with the result computed before the search started.
    /// </summary>
    class WelroVoLibrary : IVsSimpleLibrary2
    {
        /// <summary>
        /// Starts at 0, is raised by every successful GetList2 and is reported as is by
        /// UpdateCounter.
        /// </summary>
        private uint _updateCount;

        public LibraryNode PrecomputedResult { get; set; }

        public int GetList2(uint ListType, uint flags, VSOBSEARCHCRITERIA2[] pobSrch, out IVsSimpleObjectList2 ppIVsSimpleObjectList2)
        {
            ppIVsSimpleObjectList2 = null;
            // A search gets an answer only when its first criteria entry carries the
            // FindReferencesResults marker and a result has been set. A null or empty criteria
            // array, or any other search, gets E_FAIL with a null list.
            if (pobSrch == null || pobSrch.Length == 0 || pobSrch[0].dwCustom != WelroVoViewFilter.FindReferencesResults || PrecomputedResult == null)
                return VSConstants.E_FAIL;

            ppIVsSimpleObjectList2 = PrecomputedResult;
            _updateCount++;
            return VSConstants.S_OK;
        }

        public int GetLibFlags2(out uint pgrfFlags)
        {
            // Reports support for listing references and no other library capability.
            pgrfFlags = (uint)_LIB_FLAGS2.LF_SUPPORTSLISTREFERENCES;
            return VSConstants.S_OK;
        }

        public int GetSupportedCategoryFields2(int Category, out uint pgrfCatField)
        {
            pgrfCatField = 0;
            return VSConstants.S_OK;
        }

        public int UpdateCounter(out uint pCurUpdate)
        {
            pCurUpdate = _updateCount;
            return VSConstants.S_OK;
        }

        public int GetGuid(out Guid pguidLib)
        {
            pguidLib = new Guid(GuidList.guidLibraryManagerGuidString);
            return VSConstants.S_OK;
        }

        public int GetSeparatorStringWithOwnership(out string pbstrSeparator)
        {
            pbstrSeparator = ".";
            return VSConstants.S_OK;
        }

        public int LoadState(Microsoft.VisualStudio.OLE.Interop.IStream pIStream, LIB_PERSISTTYPE lptType) => VSConstants.S_OK;
        public int SaveState(Microsoft.VisualStudio.OLE.Interop.IStream pIStream, LIB_PERSISTTYPE lptType) => VSConstants.S_OK;
        public int GetBrowseContainersForHierarchy(IVsHierarchy pHierarchy, uint celt, VSBROWSECONTAINER[] rgBrowseContainers, uint[] pcActual) => VSConstants.E_NOTIMPL;
        public int AddBrowseContainer(VSCOMPONENTSELECTORDATA[] pcdComponent, ref uint pgrfOptions, out string pbstrComponentAdded) { pbstrComponentAdded = null; return VSConstants.E_NOTIMPL; }
        public int RemoveBrowseContainer(uint dwReserved, string pszLibName) => VSConstants.E_NOTIMPL;
        public int CreateNavInfo(SYMBOL_DESCRIPTION_NODE[] rgSymbolNodes, uint ulcNodes, out IVsNavInfo ppNavInfo) { ppNavInfo = null; return VSConstants.E_NOTIMPL; }
    }
}
