/*
 * Holds text to display: chapters across translations, selected verse ranges and text to
 * highlight; only the chapter collection starts non-null.
 */
using System.Collections.ObjectModel;
using Source.BibleData;

namespace Component.BibleView.Objects {
    public class DisplayTextInfo {
        public Collection<Chapter> ChaptersInTranslations { get; set; }
        public Collection<VerseRange> SelectedVerses { get; set; }
        public string TextToHilight { get; set; }

        public DisplayTextInfo() {
            this.ChaptersInTranslations = new Collection<Chapter>();
        }
    }
}
