using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Raised by MP3Player through its StopFile event.
    /// </summary>
    public class StopFileEventArgs : EventArgs
    {
    }
}
