// Stand-in for the property page base class of MPF for projects (not served). The IDE's project
// properties frame hands the page the configurations being edited (SetObjects), shows it (Activate:
// a property grid over the page) and applies it (Apply). GetConfigProperty and SetConfigProperty
// read and write the project file through ProjectConfig.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class SettingsPage : IPropertyPage
    {
        private ProjectConfig[] _configs = new ProjectConfig[0];
        private IPropertyPageSite _site;
        private PropertyGrid _grid;
        private bool _isDirty;

        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(false)]
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                if (_site != null)
                    _site.OnStatusChange((uint)(value ? PROPPAGESTATUS.PROPPAGESTATUS_DIRTY : PROPPAGESTATUS.PROPPAGESTATUS_CLEAN));
            }
        }

        protected abstract void BindProperties();

        protected abstract int ApplyChanges();

        protected ProjectConfig[] GetProjectConfigurations()
        {
            return _configs;
        }

        /// <summary>
        /// The value in the first configuration being edited.
        /// </summary>
        protected string GetConfigProperty(string propertyName)
        {
            return _configs.Length > 0 ? _configs[0].GetConfigurationProperty(propertyName) : null;
        }

        /// <summary>
        /// Sets the value in every configuration being edited.
        /// </summary>
        protected void SetConfigProperty(string propertyName, string value)
        {
            foreach (var config in _configs)
                config.SetConfigurationProperty(propertyName, value);
        }

        public void SetObjects(uint cObjects, object[] ppunk)
        {
            _configs = new ProjectConfig[cObjects];
            for (int i = 0; i < cObjects; i++)
                _configs[i] = (ProjectConfig)ppunk[i];
            if (cObjects > 0)
                BindProperties();
            _isDirty = false;
        }

        public int Apply()
        {
            return IsDirty ? ApplyChanges() : VSConstants.S_OK;
        }

        public int IsPageDirty()
        {
            return IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public void SetPageSite(IPropertyPageSite pPageSite)
        {
            _site = pPageSite;
        }

        public void Activate(IntPtr hWndParent, RECT[] pRect, int bModal)
        {
            _grid = new PropertyGrid { SelectedObject = this, Dock = DockStyle.Fill, ToolbarVisible = false };
            Control.FromHandle(hWndParent).Controls.Add(_grid);
        }

        public void Deactivate()
        {
            if (_grid != null)
            {
                _grid.Dispose();
                _grid = null;
            }
        }

        public void GetPageInfo(PROPPAGEINFO[] pPageInfo)
        {
            pPageInfo[0].cb = 0;
            pPageInfo[0].pszTitle = Name;
        }

        public void Show(uint nCmdShow)
        {
            if (_grid != null)
                _grid.Visible = nCmdShow != 0;
        }

        public void Move(RECT[] pRect) { }

        public void Help(string pszHelpDir) { }

        public int TranslateAccelerator(MSG[] pMsg)
        {
            return VSConstants.S_FALSE;
        }
    }
}
