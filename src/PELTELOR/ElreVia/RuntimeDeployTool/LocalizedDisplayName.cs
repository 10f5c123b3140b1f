/*
 * Display-name attribute that looks up its text in the project resources by key on every read.
 * ResourceManager.GetString returns null for an unknown key, so the display name is then null.
 */
using System.ComponentModel;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    class LocalizedDisplayName : DisplayNameAttribute
    {
        private readonly string resourceName;

        public LocalizedDisplayName(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string DisplayName
        {
            get 
            {
                return Resources.ResourceManager.GetString(resourceName);
            }
        }
    }
}
