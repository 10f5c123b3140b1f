/*
 * Connection contract shared by the SSH and SCP clients, built on SSH.NET's ConnectionInfo and on
 * IDisposable.
 */
using Renci.SshNet;
using System;

namespace ELREVIA.VirtualPlcCommunicator.Ssh
{
    public interface ICommonClient : IDisposable
    {
        bool IsConnected { get; }
        ConnectionInfo ConnectionInfo { get; }
        void Connect();
        void Disconnect();
    }
}
