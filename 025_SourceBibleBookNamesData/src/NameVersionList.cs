using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Source.BibleBookNamesData
{
    public class NameVersionList : Collection<string>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NameVersionList"/> class.
        /// </summary>
        /// <param name="bookId">The book id.</param>
        /// <param name="versions">The versions list as a string.</param>
        public NameVersionList(int bookId, string versions)
        {
            BookNumber = bookId;
            ParseVersionList(versions);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the book number.
        /// </summary>
        public int BookNumber { get; private set; }

        /// <summary>
        /// Gets or sets the versions list as a string with each name separated by a semi-colon.
        /// </summary>
        public string VersionListString
        {
            get
            {
                // Names are always written with ';', so a list read with ',' separators is saved
                // back with ';'. For example, "Gen, Genesis" is saved as "Gen;Genesis".
                return string.Join(";", this);
            }
            set
            {
                this.ParseVersionList(value);
            }
        }

        #endregion

        #region Methods

        private void ParseVersionList(string versions)
        {
            // Both ';' and ',' count as separators, so a name cannot contain a comma. Empty
            // entries and names made only of spaces are removed. A null argument throws.
            string[] nameArray = versions.Split(new char[] { ';', ',' },
                                                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Each parse replaces the whole list, so setting VersionListString overwrites the
            // names instead of appending to them.
            base.Clear();
            foreach (var name in nameArray)
            {
                this.Add(name.Trim());
            }
        }

        #endregion
    }
}
