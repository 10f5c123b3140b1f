namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Meta settings for the target visualization. Only available in the TargetSettingsObject.
    /// </summary>
    public sealed class TargetVisuMetaSettings
    {
        /// <summary>Gets or sets whether the password has been modified.</summary>
        public bool HasModifiedPassword { get; set; } = false;

        /// <summary>Gets or sets whether the connection settings are requested on start.</summary>
        public bool RequestOnStart { get; set; } = true;
    }
}
