// Stand-in for the project factory base class of MPF for projects (not served). The IDE calls
// IVsProjectFactory when it opens a project file of the type the package registers: the factory
// has its subclass create the project node and hands that node back.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectFactory : IVsProjectFactory
    {
        /// <summary>
        /// The package that owns the factory; nothing here needs its services.
        /// </summary>
        protected ProjectFactory(Package package)
        {
        }

        protected abstract ProjectNode CreateProject();

        public int CanCreateProject(string pszFilename, uint grfCreateFlags, out int pfCanCreate)
        {
            pfCanCreate = File.Exists(pszFilename) ? 1 : 0;
            return VSConstants.S_OK;
        }

        public int CreateProject(string pszFilename, string pszLocation, string pszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppvProject, out int pfCanceled)
        {
            pfCanceled = 0;
            ppvProject = Marshal.GetIUnknownForObject(CreateProject());
            return VSConstants.S_OK;
        }

        public int SetSite(OLE.Interop.IServiceProvider psp) => VSConstants.S_OK;

        public int Close() => VSConstants.S_OK;
    }
}
