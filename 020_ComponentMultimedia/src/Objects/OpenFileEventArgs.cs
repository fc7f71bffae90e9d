using System;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Raised by MP3Player through its OpenFile event, once the length of the file is known.
    /// </summary>
    public class OpenFileEventArgs : EventArgs
    {
    }
}
