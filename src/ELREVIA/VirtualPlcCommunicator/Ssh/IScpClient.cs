/*
 * Stream-based SCP upload and download to remote paths over the shared connection.
 */
using System.IO;

namespace ELREVIA.VirtualPlcCommunicator.Ssh
{
    public interface IScpClient : ICommonClient
    {
        void Upload(Stream source, string path);
        void Download(string path, Stream destination);
    }
}
