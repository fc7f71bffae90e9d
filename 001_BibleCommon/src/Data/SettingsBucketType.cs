/*
 * Collects the settings bucket key names as string constants.
 */
namespace Bible.Common.Data
{
    /// <summary>
    /// Holds only constants, and each value is the same as its field name.
    /// </summary>
    public struct SettingsBucketType
    {
        public const string SelectedBibles = "SelectedBibles";
        public const string ChapterVerseSeparator= "ChapterVerseSeparator";
        public const string BibleSearchResult = "BibleSearchResult";
        public const string SearchResultPanelCount = "SearchResultPanelCount";
    }
}
