/*
 * Runs remote commands asynchronously over the shared SSH connection, returning the output as text
 * or as a value of T, with an overload that takes a timeout.
 */
using System;
using System.Threading.Tasks;

namespace ELREVIA.VirtualPlcCommunicator.Ssh
{
    public interface ISshClient : ICommonClient
    {
        Task<string> RunCommandAsync(string commandText, TimeSpan timeoutInSeconds);
        Task<string> RunCommandAsync(string commandText);
        Task<T> RunCommandAsync<T>(string commandText);
    }
}
