/*
 * Holds an entry string paired with its explanation text.
 */
namespace Component.BookView.Controls
{
    class ChangedEntry
    {
        public string Entry { get; set; }
        public string EntryExplanation { get; set; }
    }
}
