/*
 * Mutable description of one SSH or SCP command, together with fields filled in after execution:
 * the exit code and the standard and error output. Callers set options in an object initializer,
 * pass the object to DeviceManager.ExecuteCommands, and then read Exitcode and stdOutputClean from
 * the same instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Helper class for commands
    /// </summary>
    public class RemoteCommand
    {
        public enum SCPType
        {
            Upload,
            Download,
            UploadStream,
            DownloadStream
        }

        public ConnectionType CmdType = ConnectionType.SSH;
        public string Description = "";
        public int ExpectedExitValue;
        public bool bCancelOnExitValue;
        public bool bCancelOnErrorOutput;
        public bool bNoExpectedExitValue;
        public bool bSuppressStdOutput;
        public bool bSuppressErrOutput;
        public double Timeout = 30000.0;

        public string SSHCommand = "";
        public string SCPSourceFilePath = "";
        public string SCPDestinationFilePath = "";
        public Stream SCPStream = null;
        public SCPType SCPTransfer;

        //after the command was executed this is valid:
        public int Exitcode = 0;

        public string stdOutputClean = "";
        public string stdOutputRaw = "";
        public StringBuilder sbStdOutput = new StringBuilder();
        public StringBuilder sbErrOutput = new StringBuilder();
        public List<string> ErrorRegexSuppressList = new List<string>();
    }
}
