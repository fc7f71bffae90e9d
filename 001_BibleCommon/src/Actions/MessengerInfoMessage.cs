using System;
using System.Diagnostics;

namespace Bible.Common.Actions
{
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
