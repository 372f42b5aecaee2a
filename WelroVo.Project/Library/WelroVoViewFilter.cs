/*
 * Adds a Find All References command to the code editor view. QueryCommandStatus shows and enables
 * it only when the project reports the caret on an identifier. HandlePreExec collects the
 * references, wraps them in library nodes under one root, stores that tree with the library
 * manager as a precomputed result, and then starts an object search. Every other command falls
 * through to the base ViewFilter. The running document table cookie is taken from the constructor
 * or looked up lazily by file path.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using LORVIVIO.WelroVo;

namespace WelroVo.Project.Library
{
    class WelroVoViewFilter : ViewFilter
    {
        /// <summary>
        /// Carried in the dwCustom field of the search criteria built in HandlePreExec.
        /// </summary>
        public const int FindReferencesResults = 100;

        private const uint FindReferencesSearchOptions = 0x1000;

        WelroVoLibraryManager libManager;

        IServiceProvider provider;
        CodeWindowManager mgr;
        IVsTextView view;
        uint docCookie;

        #region Constructor

        public WelroVoViewFilter(IServiceProvider provider, CodeWindowManager mgr, IVsTextView view, uint docCookie, WelroVoLibraryManager libManager)
            : base(mgr, view)
        {
            this.provider = provider;
            this.mgr = mgr;
            this.view = view;
            this.docCookie = docCookie;
            this.libManager = libManager;
        }

        /// <summary>
        /// Gets the doc cookie saved from the constructor. If it was 0, then we need
        /// to calculate it from the current view.
        /// </summary>
        /// <returns>The DocCookie</returns>
        private uint DocCookie()
        {
            // Zero counts as unknown, so a lookup that also returns zero is repeated on the next
            // call.
            if (docCookie == 0)
            {
                docCookie = libManager.GetDocCookie(this.Source.GetFilePath());
            }

            return docCookie;
        }

        #endregion

        protected override int QueryCommandStatus(ref Guid guidCmdGroup, uint nCmdId)
        {
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 &&
                    nCmdId == (uint)VSConstants.VSStd97CmdID.FindReferences)
            {
                // our custom command
                QueryStatusResult result = QueryStatusResult.INVISIBLE;

                // Anywhere else, the command stays invisible rather than disabled.
                if (libManager.Project.CurrentIsIdentifier())
                {
                    // if the caret is on an identifier, then supported and enabled
                    result = QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                }

                return (int)result;
            }

            // if not us, the base
            return base.QueryCommandStatus(ref guidCmdGroup, nCmdId);
        }

        void AddLibraryNodes(IVsRunningDocumentTable rdt, List<IdentifierContainer> identifiers, LibraryNode rootNode)
        {
            IVsUIShellOpenDocument uiShellOpenDocument = Package.GetGlobalService(typeof(IVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

            // Without the shell service no nodes are added, and the root stays empty.
            if (uiShellOpenDocument == null) return;

            foreach (IdentifierContainer identifier in identifiers)
            {
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp;
                IVsUIHierarchy uiHierarchy;
                uint itemId;
                int attempts;

                // A failing HRESULT throws here and stops the loop, leaving the nodes added so far
                // on the root.
                ErrorHandler.ThrowOnFailure(uiShellOpenDocument.IsDocumentInAProject(identifier.File, out uiHierarchy, out itemId, out psp, out attempts));

                // Each usage keeps its span, file, identifier, owning hierarchy and item id; the
                // icon value is narrowed to ushort.
                WelroVoLibraryNode usage = new WelroVoLibraryNode(identifier.Span, identifier.File, identifier.Identifier, uiHierarchy, itemId, (ushort)identifier.Icon, this.provider);
                rootNode.AddNode(usage);
            }
        }

        public override bool HandlePreExec(ref Guid guidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 &&
                nCmdId == (uint)VSConstants.VSStd97CmdID.FindReferences)
            {
                IVsSolution solution = (IVsSolution)provider.GetService(typeof(SVsSolution));

                IVsFindSymbol findSymbol = provider.GetService(typeof(SVsObjectSearch)) as IVsFindSymbol;

                // Returning false leaves the command unhandled when the object search service is
                // missing.
                if (findSymbol == null) return false;


                IVsRunningDocumentTable rdt = provider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

                // When the running document table is missing, no result is precomputed, but the
                // search below still runs.
                if (rdt != null)
                {
                    uint itemid;
                    uint readLocks;
                    uint editLocks;
                    uint flags;
                    IVsHierarchy hier;
                    IntPtr docData = IntPtr.Zero;
                    string docPath;

                    rdt.GetDocumentInfo(DocCookie(), out flags, out readLocks, out editLocks, out docPath, out hier, out itemid, out docData);
                    // The document data comes with a reference of its own, which is not kept.
                    if (docData != IntPtr.Zero)
                        Marshal.Release(docData);

                    // The root is named after the document path returned for the cookie and is
                    // typed as a package node.
                    LibraryNode rootNode = new LibraryNode(docPath, LibraryNodeTypes.Package);

                    List<IdentifierContainer> usages = this.libManager.Project.FindAllReferences(docPath);

                    AddLibraryNodes(rdt, usages, rootNode);

                    // The tree is handed over before the search starts below.
                    libManager.SetPrecomputedResult(rootNode);
                }

                

                // Builds a substring search with the FindReferencesResults value in dwCustom, no
                // navigation info, and the command name as the search text.
                VSOBSEARCHCRITERIA2 searchCriteria = new VSOBSEARCHCRITERIA2()
                {
                    dwCustom = FindReferencesResults,
                    eSrchType = VSOBSEARCHTYPE.SO_SUBSTRING,
                    grfOptions = FindReferencesSearchOptions,
                    pIVsNavInfo = null,
                    szName = "Find All References"
                };

                // Special command, call DoSearch
                IVsFindSymbolExtensions.DoSearch(findSymbol, new Guid(SymbolScopeGuids80.All), searchCriteria);

                // True marks the command as handled, so the base handler does not run.
                return true;
            }
            else
            {
                return base.HandlePreExec(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
            }
        }
    }

    public static class IVsFindSymbolExtensions
    {
        public static void DoSearch(this IVsFindSymbol findSymbol, Guid symbolScope, VSOBSEARCHCRITERIA2 criteria)
        {
            if (findSymbol == null)
            {
                throw new ArgumentNullException("findSymbol");
            }

            // IVsFindSymbol.DoSearch takes an array of criteria, so the single value is wrapped in
            // a one-element array; a failing HRESULT becomes an exception.
            VSOBSEARCHCRITERIA2[] o = new VSOBSEARCHCRITERIA2[1];
            o[0] = criteria;
            ErrorHandler.ThrowOnFailure(findSymbol.DoSearch(ref symbolScope, o));
        }
    }
}
