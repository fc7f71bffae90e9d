/*
 * Carries what a view needs to display a passage: chapters per translation, the verse number,
 * ranges to select and an optional regular-expression selection with its case flag.
 */
using System.Collections.ObjectModel;
using Source.BibleData;

namespace Component.BibleView.Objects {
    public class ViewDisplayArguments {
        public Collection<VerseRange> VersesToSelect { get; set; }

        public VerseNumber VerseNumber { get; set; }

        public Collection<Chapter> ChaptersInTranslations { get; set; }

        public string RegExTextSelection { get; set; }

        public bool RegExSelectionCaseSensitive { get; set; }

        public ViewDisplayArguments() {
            this.VersesToSelect = new Collection<VerseRange>();
            this.ChaptersInTranslations = new Collection<Chapter>();
        }

        public ViewDisplayArguments(Collection<Chapter> chaptersInTranslations, VerseNumber verseNumber, Collection<VerseRange> versesToSelect)
            : this() {
            this.ChaptersInTranslations = chaptersInTranslations;
            this.VerseNumber = verseNumber;
            this.VersesToSelect = versesToSelect;
        }
    }
}
