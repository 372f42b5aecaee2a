// Stand-in for the project system's configuration object (MPF for projects, not served): the
// configuration of a project file that a property page edits. It reads and writes the properties in
// the project file's PropertyGroup for that configuration, where WelroVo.targets reads them.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.VisualStudio.Project
{
    public class ProjectConfig
    {
        public ProjectConfig(string projectFile, string configName)
        {
            ProjectFile = projectFile;
            ConfigName = configName;
        }

        public string ProjectFile { get; }
        public string ConfigName { get; }

        /// <summary>
        /// The value MSBuild uses: the last definition in document order among the unconditioned
        /// groups and the groups of this configuration; null when the project does not set it.
        /// </summary>
        public string GetConfigurationProperty(string propertyName)
        {
            var project = XDocument.Load(ProjectFile);
            var ns = project.Root.Name.Namespace;
            var property = project.Root.Elements(ns + "PropertyGroup").Where(g => g.Attribute("Condition") == null || IsConfigGroup(g))
                .Select(g => g.Element(ns + propertyName)).LastOrDefault(p => p != null);
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Writes the property into the group of this configuration, adding the group when the
        /// project has none.
        /// </summary>
        public void SetConfigurationProperty(string propertyName, string value)
        {
            var project = XDocument.Load(ProjectFile, LoadOptions.PreserveWhitespace);
            var ns = project.Root.Name.Namespace;
            var group = project.Root.Elements(ns + "PropertyGroup").LastOrDefault(IsConfigGroup);
            if (group == null)
            {
                group = new XElement(ns + "PropertyGroup", new XAttribute("Condition", string.Format("'$(Configuration)' == '{0}'", ConfigName)));
                var last = project.Root.Elements(ns + "PropertyGroup").LastOrDefault();
                if (last != null)
                    last.AddAfterSelf(group);
                else
                    project.Root.AddFirst(group);
            }
            group.SetElementValue(ns + propertyName, value ?? "");
            project.Save(ProjectFile);
        }

        private bool IsConfigGroup(XElement group)
        {
            var condition = (string)group.Attribute("Condition");
            if (condition == null)
                return false;
            condition = condition.Replace(" ", "");
            return condition == string.Format("'$(Configuration)'=='{0}'", ConfigName)
                || condition.StartsWith(string.Format("'$(Configuration)|$(Platform)'=='{0}|", ConfigName));
        }
    }
}
