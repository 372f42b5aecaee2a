/*
 * Finds a tool window by its persistence slot through the shell service and returns that window's
 * document view as an IVsUIHierarchyWindow.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    [CLSCompliant(false)]
    public static class UIHierarchyUtilities
    {
        public static IVsUIHierarchyWindow GetUIHierarchyWindow(IServiceProvider serviceProvider, Guid persistenceSlot)
        {
            if(serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            // Throws when the service provider offers no shell service.
            if(shell == null) throw new InvalidOperationException();

            object var = null;
            IVsWindowFrame windowFrame = null;
            IVsUIHierarchyWindow uiHierarchy = null;
            try
            {
                // A failing HRESULT from either call throws; the finally block still runs, but the
                // exception propagates to the caller.
                ErrorHandler.ThrowOnFailure(shell.FindToolWindow(0,
                                                         ref persistenceSlot, out windowFrame));
                ErrorHandler.ThrowOnFailure(windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out var));
            }
            finally
            {
                if(var != null)
                {
                    // This direct cast throws if the document view object does not implement
                    // IVsUIHierarchyWindow.
                    uiHierarchy = (IVsUIHierarchyWindow)var;
                }
            }
            // The result is null when the frame returned no document view.
            return uiHierarchy;
        }
    }
}
