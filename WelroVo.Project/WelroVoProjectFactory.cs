using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Project;

namespace WelroVo.Project
{
    /// <summary>
    /// Creates the project node of a .scproj file when the IDE opens one.
    /// </summary>
    [Guid(GuidList.guidWelroVoProjectFactoryString)]
    public class WelroVoProjectFactory : ProjectFactory
    {
        public WelroVoProjectFactory(WelroVoProjectPackage package)
            : base(package)
        {
        }

        protected override ProjectNode CreateProject()
        {
            return new WelroVoProjectNode();
        }
    }
}
