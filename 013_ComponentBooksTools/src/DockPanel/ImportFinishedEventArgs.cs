namespace Component.BooksTools.DockPanel
{
    /// <summary>
    /// Represents the data for the ImportFinished event
    /// </summary>
    public class ImportFinishedEventArgs
    {
        /// <summary>
        /// Gets the message sent with this event.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the import failed.
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFinishedEventArgs" /> class.
        /// </summary>
        public ImportFinishedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFinishedEventArgs" /> class.
        /// Basic constructor.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="isError">The is error.</param>
        public ImportFinishedEventArgs(string message, bool isError)
        {
            // Both properties have private setters and only this constructor assigns them, so the
            // values are fixed once the event is raised. The parameterless constructor leaves
            // Message null and IsError false, which listeners would read as a successful import.
            Message = message;
            IsError = isError;
        }
    }
}
