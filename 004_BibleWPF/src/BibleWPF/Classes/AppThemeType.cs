namespace BibleWPF.Classes
{
    /// <summary>
    /// Specifies one of the predefined application color themes
    /// </summary>
    public enum AppThemeType
    {
        /// <summary>
        /// Silver is 0, so it is this enum's default value.
        /// </summary>
        Silver,
        Black,
        Blue
    }
}
