/*
 * Supplies a property description, read again from the given resource type by a fixed key on every
 * Description access. When the entry is missing or only whitespace, the key is returned in double
 * brackets, so "Foo_Key" shows as [[Foo_Key]].
 */
using System.ComponentModel;
using System.Resources;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class DescriptionLocalizer : DescriptionAttribute
    {
        private readonly ResourceManager _resourceManager;
        private readonly string _resourceKey;

        public DescriptionLocalizer(string resourceKey, System.Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                string displayName = _resourceManager.GetString(_resourceKey);

                return string.IsNullOrWhiteSpace(displayName) ?
                    string.Format("[[{0}]]", _resourceKey) :
                    displayName;
            }
        }
    }
}
