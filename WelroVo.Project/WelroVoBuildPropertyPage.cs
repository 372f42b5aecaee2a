/*
 * Backs the Build settings page, shown as a property grid, with per-configuration project
 * properties. BindProperties loads the project configurations and then reads each property as a
 * string: text settings are taken as they are, flags go through bool.TryParse, and the include
 * path is split on semicolons. Every property setter stores the value and marks the page dirty.
 * ApplyChanges writes all values back under the same property names, joining the include path with
 * semicolons and writing flags as "True" or "False", and then clears the dirty flag.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WelroVo.Project
{
    /// <summary>
    /// Build settings page of the script project.
    /// </summary>
    [ComVisible(true)]
    [Guid("A2F59A82-C68A-40FF-92A0-9B2FEA92AFF8")]
    public class WelroVoBuildPropertyPage : SettingsPage
    {
        /// <summary>
        /// Backing fields hold the values being edited: BindProperties fills them from the project,
        /// and ApplyChanges writes them back.
        /// </summary>
        private string _outputPath;
        private string _previewFolderPath;
        private string _includeFile;
        /// <summary>
        /// Must be non-null when ApplyChanges runs, since it is joined there; BindProperties always
        /// leaves an array here, possibly an empty one.
        /// </summary>
        private string[] _includeDirectories;
        private string _compilerExecutable;
        private bool _debugParser;
        private bool _dumpThreadState;
        private bool _displayDisassembly;
        private bool _enableHsm;
        private bool _treatWarningsAsErrors;
        private bool _compileToConfigurationFolder;
        private string _customArguments;
        private bool _createDependencyFile;
        private bool _createNativeFile;
        private string[] _testing;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WelroVoBuildPropertyPage"/> class.
        /// </summary>
        public WelroVoBuildPropertyPage()
        {
            // Set the proper Property Name
            this.Name = "Build";
        }

        #region Properties
        
        /// <summary>
        /// Gets or sets additional custom arguments for the script compiler.
        /// </summary>
        [CategoryAttribute("Build")]
        [DefaultValue("")]
        [DisplayName("Custom Arguments")]
        [Description("Additional custom arguments to add to the commandline for the script compilier.")]
        public string CustomArguments
        {
            get { return _customArguments; }
            set
            {
                _customArguments = value;
                // Set on every assignment, even when the value is unchanged, so the page counts as
                // modified until ApplyChanges clears it.
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// DefaultValue only tells the property grid which value counts as the default, shown in
        /// regular rather than bold type and restored by Reset. It does not set the field, which
        /// starts as false and gets its value in BindProperties.
        /// </summary>
        [DefaultValue(false)]
        [CategoryAttribute("Build")]
        [DisplayName("Create Dependency File")]
        [Description("Determines whether a .d dependency file is also created.")]
        public bool CreateDependencyFile
        {
            get { return _createDependencyFile; }
            set
            {
                _createDependencyFile = value;
                this.IsDirty = true;
            }
        }

        [CategoryAttribute("Build")]
        [DefaultValue(false)]
        [DisplayName("Create Native File")]
        [Description("Determines whether a .native.txt native file is also created.")]
        public bool CreateNativeFile
        {
            get { return _createNativeFile; }
            set
            {
                _createNativeFile = value;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Output Directory
        /// </summary>
        [DisplayName("Output Directory")]
        [DefaultValue("")]
        [Description("The path to the primary output.")]
        [CategoryAttribute("Build")]
        public string OutputPath
        {
            get { return _outputPath; }
            set
            {
                // Stored as entered; no path is checked or normalised here.
                _outputPath = value;
                this.IsDirty = true;
            }
        }

        [Description("The path to the preview directory.")]
        [DisplayName("Preview Directory")]
        [DefaultValue("")]
        [CategoryAttribute("Build")]
        public string PreviewFolderPath
        {
            get { return _previewFolderPath; }
            set
            {
                _previewFolderPath = value;
                this.IsDirty = true;
            }
        }

        [CategoryAttribute("Build")]
        [Description("One or more forced include files.")]
        [DefaultValue("")]
        [DisplayName("Include File")]
        public string IncludeFile
        {
            get { return _includeFile; }
            set
            {
                _includeFile = value;
                this.IsDirty = true;
            }
        }

        [DisplayName("Compiler Executable")]
        [Description("The full path to the compiler executable.")]
        [DefaultValue("")]
        [CategoryAttribute("Build")]
        public string CompilerExecutable
        {
            get { return _compilerExecutable; }
            set {
                _compilerExecutable = value;
                this.IsDirty = true;
            }
        }

        [DefaultValue(false)]
        [Description("Determines whether the build also creates debug symbol files.")]
        [CategoryAttribute("Build")]
        [DisplayName("Debug Parser")]
        public bool DebugParser
        {
            get { return _debugParser; }
            set
            {
                _debugParser = value;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// An empty Description leaves the grid's help pane blank for this setting.
        /// </summary>
        [DisplayName("Dump Thread State")]
        [CategoryAttribute("Build")]
        [DefaultValue(false)]
        [Description("")]
        public bool DumpThreadState
        {
            get { return _dumpThreadState; }
            set
            {
                _dumpThreadState = value;
                this.IsDirty = true;
            }
        }

        
        [DefaultValue(false)]
        [DisplayName("Display Disassembly")]
        [Description("")]
        [CategoryAttribute("Build")]
        public bool DisplayDisassembly
        {
            get {  return _displayDisassembly; }
            set
            {
                _displayDisassembly = value;
                this.IsDirty = true;
            }
        }

        [Description("")]
        [CategoryAttribute("Build")]
        [DisplayName("Enable HSM")]
        [DefaultValue(false)]
        public bool EnableHsm
        {
            get { return _enableHsm; }
            set
            {
                _enableHsm = value;
                this.IsDirty = true;
            }
        }

        [CategoryAttribute("Build")]
        [DefaultValue(false)]
        [DisplayName("Treat Warnings as Errors")]
        [Description("")]
        public bool TreatWarningsAsErrors
        {
            get { return _treatWarningsAsErrors; }
            set
            {
                _treatWarningsAsErrors = value;
                this.IsDirty = true;
            }
        }

        [DisplayName("Compile to Configuration Folder")]
        [CategoryAttribute("Build")]
        [DefaultValue(false)]
        [Description("")]
        public bool CompileToConfigurationFolder
        {
            get { return _compileToConfigurationFolder; }
            set
            {
                _compileToConfigurationFolder = value;
                this.IsDirty = true;
            }
        }

        [CategoryAttribute("Build")]
        [DefaultValue("")]
        [DisplayName("Include Path")]
        [Description("Specifices one or more directories to add to the include path.")]
        public string[] IncludeDirectories
        {
            get { return _includeDirectories; }
            set
            {
                // An array set here is written back as one semicolon-separated string, so an entry
                // that itself contains a semicolon reads back as two entries.
                _includeDirectories = value;
                this.IsDirty = true;
            }
        }

        #endregion

        protected override void BindProperties()
        {
            // Loads the configurations that GetConfigProperty reads from, so it has to come before
            // any property is read.
            this.GetProjectConfigurations();

            // Text settings are copied as returned, with no defaulting or trimming.
            this._customArguments = this.GetConfigProperty("CustomArguments");

            // TryParse accepts "true" or "false" in any casing. For a missing or unparseable value
            // it returns false and sets the field to false, so such a flag reads as off.
            bool.TryParse(this.GetConfigProperty("CreateDependencyFile"), out this._createDependencyFile);
            bool.TryParse(this.GetConfigProperty("CreateNativeFile"), out this._createNativeFile);

            this._outputPath = this.GetConfigProperty("OutputPath");
            this._previewFolderPath = this.GetConfigProperty("PreviewFolderPath");
            this._includeFile = this.GetConfigProperty("IncludeFile");
            this._compilerExecutable = this.GetConfigProperty("CompilerExecutable");

            string s = this.GetConfigProperty("IncludeDirectories");
            // For example, "inc;lib" becomes {"inc", "lib"}, an empty string becomes a single
            // empty entry, and null becomes an empty array; empty entries from doubled semicolons
            // are kept.
            if (s != null)
                this._includeDirectories = s.Split(';');
            else
                this._includeDirectories = new string[] { };

            bool.TryParse(this.GetConfigProperty("DebugParser"), out this._debugParser);
            bool.TryParse(this.GetConfigProperty("DumpThreadState"), out this._dumpThreadState);
            bool.TryParse(this.GetConfigProperty("DisplayDisassembly"), out this._displayDisassembly);
            bool.TryParse(this.GetConfigProperty("EnableHsm"), out this._enableHsm);
            bool.TryParse(this.GetConfigProperty("TreatWarningsAsErrors"), out this._treatWarningsAsErrors);
            bool.TryParse(this.GetConfigProperty("CompileToConfigurationFolder"), out this._compileToConfigurationFolder);
        }
        /// <summary>
        /// Applies changes.
        /// </summary>
        /// <returns>HResul.OK</returns>
        protected override int ApplyChanges()
        {
            // Writes every setting for the configurations loaded in BindProperties, whether or not
            // it was changed.
            this.SetConfigProperty("CustomArguments", this._customArguments);
            // bool.ToString gives "True" or "False", which bool.TryParse in BindProperties reads
            // back.
            this.SetConfigProperty("CreateDependencyFile", this._createDependencyFile.ToString());
            this.SetConfigProperty("CreateNativeFile", this._createNativeFile.ToString());

            this.SetConfigProperty("OutputPath", this._outputPath);
            this.SetConfigProperty("PreviewFolderPath", this._previewFolderPath);
            this.SetConfigProperty("IncludeFile", this._includeFile);
            this.SetConfigProperty("CompilerExecutable", this._compilerExecutable);
            // Joining with ";" mirrors the split in BindProperties: {"inc", "lib"} is stored as
            // "inc;lib", and an empty array is stored as an empty string.
            this.SetConfigProperty("IncludeDirectories", string.Join(";", this._includeDirectories));
            this.SetConfigProperty("DebugParser", this._debugParser.ToString());
            this.SetConfigProperty("DumpThreadState", this._dumpThreadState.ToString());
            this.SetConfigProperty("DisplayDisassembly", this._displayDisassembly.ToString());
            this.SetConfigProperty("EnableHsm", this._enableHsm.ToString());
            this.SetConfigProperty("TreatWarningsAsErrors", this._treatWarningsAsErrors.ToString());
            this.SetConfigProperty("CompileToConfigurationFolder", this._compileToConfigurationFolder.ToString());

            // Cleared only after all values are written, so the page counts as unmodified again.
            this.IsDirty = false;

            // Returns S_OK once every value has been handed to SetConfigProperty.
            return VSConstants.S_OK;
        }
    }
}
