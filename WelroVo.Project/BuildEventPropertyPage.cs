/*
 * Exposes the pre-build and post-build event settings of the project configuration as a property
 * page, with each event having a command line and a use-in-build flag. The attributes on the four
 * properties group them into categories for the property grid. BindProperties loads the values
 * into the backing fields. Edits made through the setters mark the page dirty. ApplyChanges writes
 * all four values back and then clears the dirty flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System.Runtime.InteropServices;

namespace WelroVo.Project
{
    [ComVisible(true)]
    [Guid("2F67AB50-1A78-403F-8A4E-48F757C26B50")]
    public class BuildEventPropertyPage : SettingsPage
    {        
        private string _preCommandLine;
        private bool _usePreInBuild;
        private string _postCommandLine;
        private bool _usePostInBuild;

		public BuildEventPropertyPage() 
        {
            Name = "Build Event";
        }

        [DisplayName("Command Line")]
        [Description("Specifies a command line for the pre-build event tool to run.")]
        [Category("Pre-Build Event")]
        public string PreCommandLine 
        {
            get
            {
                return _preCommandLine;
            }
            set 
            {
                _preCommandLine = value;
                // Each setter sets IsDirty even when the value is unchanged, so any assignment
                // from the grid leaves the page needing to be applied.
                IsDirty = true;
            }
        }

        [DisplayName("Use In Build")]
        [Description("Specifies whether this build event is excluded from the build for the current configuration.")]
        [Category("Pre-Build Event")]
        public bool UsePreInBuild 
        {
            get
            {
                return _usePreInBuild;
            }
            set 
            {
                _usePreInBuild = value;
                IsDirty = true;
            }
        }
        
        [DisplayName("Command Line")]
        [Description("Specifies a command line for the post-build event tool to run.")]
        [Category("Post-Build Event")]
        public string PostCommandLine
        {
            get
            {
                return _postCommandLine;
            }
            set
            {
                _postCommandLine = value;
                IsDirty = true;
            }
        }

        [Category("Post-Build Event")]
        [DisplayName("Use In Build")]
        [Description("Specifies whether this build event is excluded from the build for the current configuration.")]
        public bool UsePostInBuild
        {
            get
            {
                return _usePostInBuild;
            }
            set 
            {
                _usePostInBuild = value;
                IsDirty = true;
            }
        }


        protected override void BindProperties()
        {
            // This runs before the GetConfigProperty reads below.
            this.GetProjectConfigurations();
            // The fields are assigned directly rather than through the setters, so loading the
            // values does not mark the page dirty.
            this._preCommandLine = GetConfigProperty("PreBuildCommandLine");
            // If the stored value is missing or is not a valid boolean, TryParse leaves the flag
            // false, so that step reads as off.
            bool.TryParse(GetConfigProperty("UsePreBuildStep"), out this._usePreInBuild);
            this._postCommandLine = GetConfigProperty("PostBuildCommandLine");
            bool.TryParse(GetConfigProperty("UsePostBuildStep"), out this._usePostInBuild);
        }

        protected override int ApplyChanges()
        {
            SetConfigProperty("PreBuildCommandLine", this._preCommandLine);
            // bool.ToString writes "True" or "False", and the TryParse calls in BindProperties
            // read those values back.
            SetConfigProperty("UsePreBuildStep", this._usePreInBuild.ToString());
            SetConfigProperty("PostBuildCommandLine", this._postCommandLine);
            SetConfigProperty("UsePostBuildStep", this._usePostInBuild.ToString());

            // The flag is cleared only after all four writes, so if any SetConfigProperty call
            // throws, the page stays dirty.
            IsDirty = false;

            return VSConstants.S_OK;
        }
    }
}
