using System;

namespace Bible.Module.Common.Controls
{
    public class SearchProgressEventArgs : EventArgs
    {
        public SearchProgressEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The text the dialog shows.
        /// </summary>
        public string Message { get; private set; }
    }
}
