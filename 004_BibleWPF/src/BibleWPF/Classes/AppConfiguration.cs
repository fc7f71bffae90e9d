using System;
using Bible.Common.XML;

namespace BibleWPF.Classes
{
    /// <summary>
    /// Window position, size and theme of the main window, kept as XML between sessions.
    /// </summary>
    [Serializable]
    public class AppConfiguration
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public bool Maximised { get; set; }
        public AppThemeType ApplicaitonTheme { get; set; }

        public AppConfiguration()
        {
        }

        /// <summary>
        /// Reads the configuration saved by SaveConfiguration; throws when the file is missing or
        /// is not such a file.
        /// </summary>
        public static AppConfiguration ReadConfiguration(string fileName)
        {
            return Serialization.XmlDeserialize<AppConfiguration>(fileName);
        }

        public void SaveConfiguration(string fileName)
        {
            Serialization.XmlSerialize(this, fileName);
        }
    }
}
