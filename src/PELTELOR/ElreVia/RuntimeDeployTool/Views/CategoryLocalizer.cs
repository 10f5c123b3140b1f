/*
 * Supplies a property-grid category name, looked up by a fixed resource key in the given resource
 * type. It ignores the value the base attribute passes in, and a missing or blank entry shows as
 * the key in double brackets, e.g. [[SomeKey]].
 */
using System.ComponentModel;
using System.Resources;


namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    public class CategoryLocalizer : CategoryAttribute
    {
        private readonly ResourceManager _resourceManager;
        private readonly string _resourceKey;

        public CategoryLocalizer(string resourceKey, System.Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        protected override string GetLocalizedString(string value)
        {
            string displayName = _resourceManager.GetString(_resourceKey);

            return string.IsNullOrWhiteSpace(displayName) ?
                string.Format("[[{0}]]", _resourceKey) :
                displayName;
        }
    }
}
