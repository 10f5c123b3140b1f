/*
 * Holds a read-only snapshot of a VirtualControlClient's SSH and SCP connection details, their
 * connection states and the tool command prefix. The ClientInfo property builds a new one on each
 * read, so a held snapshot does not follow later connects or disconnects.
 */
using Renci.SshNet;

namespace ELREVIA.VirtualPlcCommunicator
{
    internal class VirtualControlClientInfo
    {
        internal ConnectionInfo SshConnectionInfo { get; }
        
        internal ConnectionInfo ScpConnectionInfo { get; }
        
        internal bool SshConnected { get; }
        
        internal bool ScpConnected { get; }

        internal string ToolCall { get; }

        public VirtualControlClientInfo(
            ConnectionInfo sshConnInfo, ConnectionInfo scpConnInfo, 
            bool sshConnected, bool scpConnected,
            string toolCall
        )
        {
            SshConnectionInfo = sshConnInfo;
            ScpConnectionInfo = scpConnInfo;
            SshConnected = sshConnected;
            ScpConnected = scpConnected;
            ToolCall = toolCall;
        }
    }
}
