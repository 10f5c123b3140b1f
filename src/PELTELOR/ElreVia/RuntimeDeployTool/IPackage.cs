namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Read-only package data; the version is given both as text and as System.Version.
    /// </summary>
    public interface IPackage
    {
        string Filename { get; }   // get only
        string Name { get; }       // get only
        string Version { get; }    // get only
        System.Version vVersion { get; }// get only   
        string Architecture { get; }// get only   
        string Description { get; } // get only
        string Status { get; }     // get only
    }
}
