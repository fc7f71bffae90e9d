/*
 * Keeps the name lists of all books in a static cache shared by every instance, filled lazily by
 * BookNamesManager and cleared after a save so the next read reloads it.
 */
using System.Collections.ObjectModel;
using Source.BibleBookNamesData.Data;

namespace Source.BibleBookNamesData
{
    /// <summary>
    /// Contains a collection of the possible names of the books of the Bible
    /// </summary>
    public class BookNameVersions
    {
        #region Constructors

        public BookNameVersions()
        {
        }

        #endregion

        #region Properties

        private bool _isSaving = false;
        private static Collection<NameVersionList> _nameVersions;

        public Collection<NameVersionList> NameVersions
        {
            get
            {
                // While a save runs, a null cache is not reloaded, so the save sees only what was
                // already loaded.
                if (_nameVersions == null && !_isSaving)
                {
                    _nameVersions = BookNamesManager.ReadBookNames();
                }

                return _nameVersions;
            }
        }

        #endregion

        #region Methods

        public void SaveSaveBookNameVersions()
        {
            this._isSaving = true;
            try
            {
                BookNamesManager.SaveBookNames(this);
                // Skipped when the save throws, so the cache survives a failed save.
                _nameVersions = null;
            }
            finally
            {
                this._isSaving = false;
            }
        }

        #endregion
    }
}
