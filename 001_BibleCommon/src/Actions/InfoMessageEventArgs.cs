using System;

namespace Bible.Common.Actions
{
    public class InfoMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public MessageType MessageType { get; private set; }

        public InfoMessageEventArgs(string message, MessageType messageType)
        {
            Message = message;
            MessageType = messageType;
        }
    }
}
