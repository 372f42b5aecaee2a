/*
 * Registers and starts the WelroVo tooling; the package loads automatically even when no solution
 * is open. Initialize creates the object library and the language service that holds it. It sites
 * the service and subscribes it to solution events before publishing it as a service, then
 * registers the project factory. Finally it registers the library with the object manager. Dispose
 * unregisters the library and disposes the language service.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using WelroVo.Project.Library;

namespace WelroVo.Project
{
    /// <summary>
    /// The package: it creates and registers the WelroVo language service (for .sc and .sch), the
    /// project factory of .scproj files, whose nodes list the two project property pages, those
    /// pages and the object library that shows Find All References results.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid(GuidList.guidWelroVoProjectPkgString)]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
    [ProvideService(typeof(WelroVoLibraryManager), ServiceName = WelroVoLibraryManager.LanguageName)]
    [ProvideLanguageService(typeof(WelroVoLibraryManager), WelroVoLibraryManager.LanguageName, 0,
        ShowDropDownOptions = true, RequestStockColors = false, EnableCommenting = true, CodeSense = true, MatchBraces = true)]
    [ProvideLanguageExtension(typeof(WelroVoLibraryManager), ".sc")]
    [ProvideLanguageExtension(typeof(WelroVoLibraryManager), ".sch")]
    [ProvideProjectFactory(typeof(WelroVoProjectFactory), "WelroVo", "WelroVo Project Files (*.scproj);*.scproj", "scproj", "scproj", null)]
    [ProvideObject(typeof(WelroVoBuildPropertyPage))]
    [ProvideObject(typeof(BuildEventPropertyPage))]
    public sealed class WelroVoProjectPackage : Package
    {
        private WelroVoLibraryManager _languageService;
        private uint _libraryCookie;

        protected override void Initialize()
        {
            base.Initialize();

            var library = new WelroVoLibrary();
            _languageService = new WelroVoLibraryManager(library);
            // SetSite must come before AdviseSolutionEvents, which finds the solution service
            // through the site.
            _languageService.SetSite(this);
            _languageService.AdviseSolutionEvents();
            ((IServiceContainer)this).AddService(typeof(WelroVoLibraryManager), _languageService, true);
            RegisterProjectFactory(new WelroVoProjectFactory(this));

            var objectManager = GetService(typeof(SVsObjectManager)) as IVsObjectManager2;
            // The cookie stays 0 when the object manager is unavailable, and Dispose then skips
            // unregistering; a failed registration throws.
            if (objectManager != null)
                ErrorHandler.ThrowOnFailure(objectManager.RegisterSimpleLibrary(library, out _libraryCookie));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var objectManager = GetService(typeof(SVsObjectManager)) as IVsObjectManager2;
                if (objectManager != null && _libraryCookie != 0)
                    objectManager.UnregisterLibrary(_libraryCookie);
                // Disposing the language service unadvises its solution events and closes the
                // database.
                if (_languageService != null)
                    _languageService.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
