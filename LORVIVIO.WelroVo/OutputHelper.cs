/*
 * Writes text as one line to the General pane of the IDE's Output window. It looks up the Output
 * window service on each call and creates the General pane when it is missing. Nothing is written
 * when the service or the pane cannot be had.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace LORVIVIO.WelroVo
{
    public static class OutputHelper
    {
        /// <summary>
        /// Writes a line to the General pane of the IDE's Output window.
        /// </summary>
        public static void PrintOutputLine(string text)
        {
            var outputWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            if (outputWindow == null)
                return;

            Guid paneGuid = VSConstants.GUID_OutWindowGeneralPane;
            IVsOutputWindowPane pane;
            // GetPane fails while the General pane has not been created, so the pane is created
            // and fetched again; a pane that is still null drops the text.
            if (ErrorHandler.Failed(outputWindow.GetPane(ref paneGuid, out pane)))
            {
                outputWindow.CreatePane(ref paneGuid, "General", 1, 0);
                outputWindow.GetPane(ref paneGuid, out pane);
            }
            if (pane != null)
                pane.OutputString(text + Environment.NewLine);
        }
    }
}
