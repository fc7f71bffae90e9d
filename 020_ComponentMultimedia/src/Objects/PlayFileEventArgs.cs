using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Raised by MP3Player through its PlayFile event.
    /// </summary>
    public class PlayFileEventArgs : EventArgs
    {
    }
}
