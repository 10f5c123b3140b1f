/*
 * Wraps an SSH.NET ScpClient behind IScpClient, and most of its members are virtual so a subclass
 * can override them. Each member forwards to the single wrapped client. Each constructor either
 * builds that client from a host with a password or key files, or takes one as given. The client
 * must be connected before Upload or Download is called, and Dispose releases it.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace ELREVIA.VirtualPlcCommunicator.Ssh
{
    [ExcludeFromCodeCoverage]
    public class ScpClientWrapper : IScpClient
    {
        private readonly ScpClient _scpClient;

        public ScpClientWrapper(ConnectionInfo connectionInfo)
        {
            _scpClient = new ScpClient(connectionInfo);
        }
        
        /// <summary>
        /// Dispose on this wrapper also disposes the passed client, so a caller that keeps using
        /// that client must not dispose the wrapper.
        /// </summary>
        public ScpClientWrapper(ScpClient scpClient)
        {
            _scpClient = scpClient;
        }

        public ScpClientWrapper(string host, int port, string username, string password)
        {
            _scpClient = new ScpClient(host, port, username, password);
        }

        public ScpClientWrapper(string host, string username, string password)
        {
            _scpClient = new ScpClient(host, username, password);
        }

        public ScpClientWrapper(string host, int port, string username, params PrivateKeyFile[] keyFiles)
        {
            _scpClient = new ScpClient(host, port, username, keyFiles);
        }

        public ScpClientWrapper(string host, string username, params PrivateKeyFile[] keyFiles)
        {
            _scpClient = new ScpClient(host, username, keyFiles);
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases the wrapped client; a false flag does nothing.
            if (!disposing)
                return;

            _scpClient.Dispose();
        }

        public virtual bool IsConnected => _scpClient.IsConnected;
        public ConnectionInfo ConnectionInfo => _scpClient.ConnectionInfo;

        /// <summary>
        /// VirtualControlClient calls this only when IsConnected is false, and disconnects
        /// afterwards if the client was not connected before.
        /// </summary>
        public virtual void Connect()
        {
            _scpClient.Connect();
        }

        public virtual void Disconnect()
        {
            _scpClient.Disconnect();
        }

        /// <summary>
        ///     Uploads the specified input stream to the remote host.
        /// </summary>
        /// <param name="source">A stream containing the file information to upload.</param>
        /// <param name="path">The path to save file to on the remote host.</param>
        public virtual void Upload(Stream source, string path)
        {
            _scpClient.Upload(source, path);
        }

        /// <summary>
        ///     Downloads the specified remote file into the destination stream.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="destination"></param>
        public virtual void Download(string path, Stream destination)
        {
            _scpClient.Download(path, destination);
        }
    }
}
