/*
 * Holds one completion entry: its name, the index of the image shown beside it, and its
 * description text.
 */
namespace WelroVo.Project.Library
{
    internal class WelroVoDeclaration
    {
        public string Name;
        public int TypeImageIndex;
        public string Description;

        public WelroVoDeclaration(string name, int typeImageIndex, string description)
        {
            this.Name = name;
            this.TypeImageIndex = typeImageIndex;
            this.Description = description;
        }
    }
}
