using System.Diagnostics.CodeAnalysis;

namespace ELREVIA.VirtualPlcCommunicator
{
    [ExcludeFromCodeCoverage]
    public static class ToolFsDefaults
    {
        public static string DefaultToolDirectory { get; } = "/home/elreviavirtualcontrol";
        public static string ToolFileName { get; } = "VirtualControlAPI.py";

        /// <summary>
        /// Example: userName "pi" gives "/home/pi/elreviavirtualcontrol". The name is inserted
        /// unquoted and assumes the home directory sits under /home.
        /// </summary>
        public static string GetDefaultToolDir(string userName)
        {
            return "/home/" + userName + "/elreviavirtualcontrol";
        }

        public static string GetDefaultImageDir(string userName)
        {
            return "/home/" + userName + "/cds/VirtualControlApi/images";
        }

        /// <summary>
        /// Both import and export stage their zip files here, named after the instance.
        /// </summary>
        public static string GetDefaultXportInstDir(string userName)
        {
            return "/home/" + userName + "/cds/VirtualControlApi/instances";
        }
    }
}
