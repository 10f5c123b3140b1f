/*
 * Message entry for this tool's category in the environment's message storage. ShowMessage wraps
 * text and severity in a new instance and adds it under UpdateMessageCategory.Singleton, and
 * ClearMessages removes every message of that category. Only Text and Severity carry data; project
 * handle, object GUID, position, offset and length stay at fixed defaults (-1, Guid.Empty and
 * zeros), so entries are not tied to a project object.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    [TypeGuid("{293AC095-B1CF-4AF5-8E02-608F0E7D1DE6}")]
    public class UpdateMessage : IMessage
    {
        private int _nProjectHandle = -1;
        private Guid _objectGuid = Guid.Empty;
        private short _nOffset = 0;
        private short _nLength = 0;
        private long _nPosition = 0;
        private string _stText = string.Empty;
        /// <summary>
        /// Severity of instances created with the parameterless constructor.
        /// </summary>
        private Severity _severity = Severity.Warning;

        public UpdateMessage() { }
        public UpdateMessage(string strMessage, Severity sev) 
        {
            _stText = strMessage;
            _severity = sev;
        }

        public static void ClearMessages()
        {
            Data.APEnvironment.MessageStorage.ClearMessages(UpdateMessageCategory.Singleton);
        }

        public static void ShowMessage(string strMessage, Severity sev)
        {
            UpdateMessage theMessage = new UpdateMessage(strMessage, sev);
            Data.APEnvironment.MessageStorage.AddMessage(UpdateMessageCategory.Singleton, theMessage);
        }

        public int ProjectHandle
        {
            get { return _nProjectHandle; }
        }

        public Guid ObjectGuid
        {
            get { return _objectGuid; }
        }

        public long Position
        {
            get { return _nPosition; }
        }

        public short PositionOffset
        {
            get { return _nOffset; }
        }

        public short Length
        {
            get { return _nLength; }
        }

        public string Text
        {
            get { return _stText; }
        }

        public Severity Severity
        {
            get { return _severity; }
        }
    }
}
