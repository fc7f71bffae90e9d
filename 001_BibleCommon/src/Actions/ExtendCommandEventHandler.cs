namespace Bible.Common.Actions
{
    public delegate void ExtendCommandEventHandler(string senderName, ExtendCommandEventArgs e);
}
