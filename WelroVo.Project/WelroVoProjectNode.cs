using System;
using Microsoft.VisualStudio.Project;

namespace WelroVo.Project
{
    /// <summary>
    /// The node of a WelroVo script project. Its configuration pages are the Build and Build Event
    /// pages, which the IDE's project properties show for each configuration.
    /// </summary>
    public class WelroVoProjectNode : ProjectNode
    {
        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            return new[] { typeof(WelroVoBuildPropertyPage).GUID, typeof(BuildEventPropertyPage).GUID };
        }
    }
}
