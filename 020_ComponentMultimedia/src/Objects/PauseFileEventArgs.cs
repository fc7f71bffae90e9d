using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Raised by MP3Player through its PauseFile event.
    /// </summary>
    public class PauseFileEventArgs : EventArgs
    {
    }
}
