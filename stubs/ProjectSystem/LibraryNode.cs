// Stand-in for the object library node of the Visual Studio SDK samples (not served): a node with
// children that the Find Symbol results list shows through IVsSimpleObjectList2 (count, text, glyph,
// go to source). The members that list does not need answer E_NOTIMPL.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    [Flags]
    public enum LibraryNodeTypes
    {
        None = 0,
        Members = 8,
        Package = 16,
    }

    public class LibraryNode : IVsSimpleObjectList2
    {
        private readonly List<LibraryNode> _children = new List<LibraryNode>();
        private VSTREEDISPLAYDATA _displayData;

        /// <summary>
        /// The type argument is ignored and not kept. The SDK sample's LibraryNode stores it as the
        /// node's type.
        /// </summary>
        public LibraryNode(string name, LibraryNodeTypes type)
        {
            Name = name;
        }

        public string Name { get; }

        public VSTREEDISPLAYDATA DisplayData
        {
            get { return _displayData; }
            set { _displayData = value; }
        }

        public void AddNode(LibraryNode node)
        {
            _children.Add(node);
        }

        public virtual bool IsSourceReference => false;

        protected virtual void GotoSource(VSOBJGOTOSRCTYPE gotoType) { }

        public int GetFlags(out uint pFlags)
        {
            pFlags = 0;
            return VSConstants.S_OK;
        }

        public int GetCapabilities2(out uint pgrfCapabilities)
        {
            pgrfCapabilities = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The counter is always 0. In the SDK sample it grows as children are added, which lets
        /// the object list notice changes.
        /// </summary>
        public int UpdateCounter(out uint pCurUpdate)
        {
            pCurUpdate = 0;
            return VSConstants.S_OK;
        }

        public int GetItemCount(out uint pCount)
        {
            pCount = (uint)_children.Count;
            return VSConstants.S_OK;
        }

        public int GetDisplayData(uint Index, VSTREEDISPLAYDATA[] pData)
        {
            pData[0] = _children[(int)Index].DisplayData;
            return VSConstants.S_OK;
        }

        public int GetTextWithOwnership(uint Index, VSTREETEXTOPTIONS tto, out string pbstrText)
        {
            pbstrText = _children[(int)Index].Name;
            return VSConstants.S_OK;
        }

        public int GetTipTextWithOwnership(uint Index, VSTREETOOLTIPTYPE eTipType, out string pbstrText)
        {
            pbstrText = _children[(int)Index].Name;
            return VSConstants.S_OK;
        }

        public int GetExpandable3(uint Index, uint ListTypeExcluded, out int pfExpandable)
        {
            pfExpandable = _children[(int)Index]._children.Count > 0 ? 1 : 0;
            return VSConstants.S_OK;
        }

        public int GetList2(uint Index, uint ListType, uint flags, VSOBSEARCHCRITERIA2[] pobSrch, out IVsSimpleObjectList2 ppIVsSimpleObjectList2)
        {
            ppIVsSimpleObjectList2 = _children[(int)Index];
            return VSConstants.S_OK;
        }

        public int CanGoToSource(uint Index, VSOBJGOTOSRCTYPE SrcType, out int pfOK)
        {
            pfOK = _children[(int)Index].IsSourceReference ? 1 : 0;
            return VSConstants.S_OK;
        }

        public int GoToSource(uint Index, VSOBJGOTOSRCTYPE SrcType)
        {
            _children[(int)Index].GotoSource(SrcType);
            return VSConstants.S_OK;
        }

        public int GetCategoryField2(uint Index, int Category, out uint pfCatField)
        {
            pfCatField = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetBrowseObject(uint Index, out object ppdispBrowseObj) { ppdispBrowseObj = null; return VSConstants.E_NOTIMPL; }
        public int GetUserContext(uint Index, out object ppunkUserCtx) { ppunkUserCtx = null; return VSConstants.E_NOTIMPL; }
        public int ShowHelp(uint Index) => VSConstants.E_NOTIMPL;
        public int GetSourceContextWithOwnership(uint Index, out string pbstrFilename, out uint pulLineNum) { pbstrFilename = null; pulLineNum = 0; return VSConstants.E_NOTIMPL; }
        public int CountSourceItems(uint Index, out IVsHierarchy ppHier, out uint pItemid, out uint pcItems) { ppHier = null; pItemid = 0; pcItems = 0; return VSConstants.E_NOTIMPL; }
        public int GetMultipleSourceItems(uint Index, uint grfGSI, uint cItems, VSITEMSELECTION[] rgItemSel) => VSConstants.E_NOTIMPL;
        public int GetContextMenu(uint Index, out Guid pclsidActive, out int pnMenuId, out IOleCommandTarget ppCmdTrgtActive) { pclsidActive = Guid.Empty; pnMenuId = 0; ppCmdTrgtActive = null; return VSConstants.E_NOTIMPL; }
        public int QueryDragDrop(uint Index, IDataObject pDataObject, uint grfKeyState, ref uint pdwEffect) => VSConstants.E_NOTIMPL;
        public int DoDragDrop(uint Index, IDataObject pDataObject, uint grfKeyState, ref uint pdwEffect) => VSConstants.E_NOTIMPL;
        public int CanRename(uint Index, string pszNewName, out int pfOK) { pfOK = 0; return VSConstants.S_OK; }
        public int DoRename(uint Index, string pszNewName, uint grfFlags) => VSConstants.E_NOTIMPL;
        public int CanDelete(uint Index, out int pfOK) { pfOK = 0; return VSConstants.S_OK; }
        public int DoDelete(uint Index, uint grfFlags) => VSConstants.E_NOTIMPL;
        public int FillDescription2(uint Index, uint grfOptions, IVsObjectBrowserDescription3 pobDesc) => VSConstants.E_NOTIMPL;
        public int EnumClipboardFormats(uint Index, uint grfFlags, uint celt, VSOBJCLIPFORMAT[] rgcfFormats, uint[] pcActual) => VSConstants.E_NOTIMPL;
        public int GetClipboardFormat(uint Index, uint grfFlags, FORMATETC[] pFormatetc, STGMEDIUM[] pMedium) => VSConstants.E_NOTIMPL;
        public int GetExtendedClipboardVariant(uint Index, uint grfFlags, VSOBJCLIPFORMAT[] pcfFormat, out object pvarFormat) { pvarFormat = null; return VSConstants.E_NOTIMPL; }
        public int GetProperty(uint Index, int propid, out object pvar) { pvar = null; return VSConstants.E_NOTIMPL; }
        public int GetNavInfo(uint Index, out IVsNavInfo ppNavInfo) { ppNavInfo = null; return VSConstants.E_NOTIMPL; }
        public int GetNavInfoNode(uint Index, out IVsNavInfoNode ppNavInfoNode) { ppNavInfoNode = null; return VSConstants.E_NOTIMPL; }
        public int LocateNavInfoNode(IVsNavInfoNode pNavInfoNode, out uint pulIndex) { pulIndex = 0; return VSConstants.E_NOTIMPL; }
        public int OnClose(VSTREECLOSEACTIONS[] ptca) => VSConstants.S_OK;
    }
}
