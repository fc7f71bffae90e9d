namespace Bible.Common.Actions
{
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
}
