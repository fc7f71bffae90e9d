using System;
using System.Diagnostics;

namespace Bible.Common.Actions
{
    public delegate void OpenDocumentEventHandler(object sender, OpenDocumentEventArgs e);

    public delegate void ExtendCommandEventHandler(string senderName, ExtendCommandEventArgs e);

    /// <summary>
    /// Passes a request to open a document to every component that can show it.
    /// </summary>
    public static class MessengerOpenDocument
    {
        public static event OpenDocumentEventHandler OpenDocument;

        public static bool MessageReceiverExist
        {
            get { return OpenDocument != null; }
        }

        public static void Open(object sender, OpenDocumentEventArgs args)
        {
            if (OpenDocument != null)
                OpenDocument(sender, args);
        }
    }

    /// <summary>
    /// Asks every component to add its commands, e.g. to a view's context menu.
    /// </summary>
    public static class MessengerExtendCommand
    {
        public static event ExtendCommandEventHandler Results;

        public static void SendExtendCommand(string senderName, ExtendCommandEventArgs args)
        {
            if (Results != null)
                Results(senderName, args);
        }
    }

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

    /// <summary>
    /// Reports information and errors; each message is written to the trace.
    /// </summary>
    public static class MessengerInfoMessage
    {
        public static void SendMessage(object sender, string message, MessageType messageType)
        {
            SendMessage(sender, new InfoMessageEventArgs(message, messageType));
        }

        public static void SendMessage(object sender, InfoMessageEventArgs args)
        {
            Trace.WriteLine(string.Format("{0} ({1}): {2}", args.MessageType, sender, args.Message));
        }

        public static void SendExceptionMessage(object sender, Exception exception)
        {
            SendMessage(sender, exception.ToString(), MessageType.Error);
        }

        public static void SendExceptionMessage(object sender, string message, Exception exception)
        {
            SendMessage(sender, message + Environment.NewLine + exception, MessageType.Error);
        }
    }
}
