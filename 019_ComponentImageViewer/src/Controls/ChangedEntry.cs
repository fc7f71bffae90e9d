namespace Component.ImageViewer.Controls
{
    /// <summary>   A changed entry.   </summary>
    internal class ChangedEntry
    {
        /// <summary>   Gets or sets the entry.   </summary>
        /// <value> The entry. </value>
        public string Entry { get; set; }
        /// <summary>   Gets or sets the entry explanation.   </summary>
        /// <value> The entry explanation. </value>
        public string EntryExplanation { get; set; }
    }
}
