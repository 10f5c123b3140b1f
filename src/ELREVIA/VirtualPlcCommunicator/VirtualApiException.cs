/*
 * Carries a failed remote command's exit code, error text and standard output; SshClientWrapper
 * throws it when a command's exit status is non-zero. The base Exception message is left unset, so
 * the details are only in these properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ELREVIA.VirtualPlcCommunicator
{
    /// <summary>
    ///     Exception from VirtualControlClient.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class VirtualApiException : Exception
    {
        public VirtualApiException(int errorCode, string error, string message)
        {
            ErrorCode = errorCode;
            Error = error;
            ResponseMessage = message;
        }

        public int ErrorCode { get; }
        public string Error { get; }
        public string ResponseMessage { get; }
    }
}
