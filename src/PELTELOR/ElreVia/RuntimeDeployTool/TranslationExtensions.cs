/*
 * Description and category attributes that resolve their text from a resource type by key, through
 * a ResourceManager created for each attribute instance. When the key yields null, empty or
 * whitespace text, both attributes show the key in double brackets, for example "[[Timeout]]" for
 * the key Timeout, so a missing translation stays visible.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    public class DescriptionLocalizer : DescriptionAttribute
    {
        private readonly ResourceManager _resourceManager;
        private readonly string _resourceKey;

        public DescriptionLocalizer(string resourceKey, Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                string displayName = _resourceManager.GetString(_resourceKey);
                return string.IsNullOrWhiteSpace(displayName)
                    ? string.Format("[[{0}]]", _resourceKey)
                    : displayName;
            }
        }
    }

    public class CategoryLocalizer : CategoryAttribute
    {
        private readonly ResourceManager _resourceManager;
        private readonly string _resourceKey;

        public CategoryLocalizer(string resourceKey, Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// CategoryAttribute calls this when the category is first read; the value passed in is
        /// ignored, and only the key decides the result.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {

            string displayName = _resourceManager.GetString(_resourceKey);
            return string.IsNullOrWhiteSpace(displayName)
                ? string.Format("[[{0}]]", _resourceKey)
                : displayName;
        }
    }
}
