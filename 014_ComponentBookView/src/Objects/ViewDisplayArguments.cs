/*
 * Carries what a view should display: a book location, strings to select, and a regular-expression
 * selection with its case flag. The two-argument constructor replaces the empty list made by the
 * parameterless one with the given collection, even a null one.
 */
namespace Component.BookView.Objects
{
    using System.Collections.ObjectModel;
    using Source.BookData;

    public class ViewDisplayArguments
    {
        public Collection<string> SomethingToSelect { get; set; }
        public BookLocation TheBookLocation { get; set; }
        public string RegExTextSelection { get; set; }
        public bool RegExSelectionCaseSensitive { get; set; }

        public ViewDisplayArguments()
        {
            this.SomethingToSelect = new Collection<string>();
        }

        public ViewDisplayArguments(BookLocation bookLocation, Collection<string> somethingToSelect) : this()
        {
            this.TheBookLocation = bookLocation;
            this.SomethingToSelect = somethingToSelect;
        }
    }
}
