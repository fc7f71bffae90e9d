using System;
using System.Collections.ObjectModel;
using System.Reflection;
using Bible.Common;
using Bible.Common.Actions;
using Component.BibleView.Configuration;
using Component.BibleView.Controls;
using Source.BibleData;

namespace Component.BibleView.Objects {
    /// <summary>
    /// A group of view containers that show the same passage with the same display configuration.
    /// One container is marked current.
    /// </summary>
    public class ViewDocument {
        private ViewDisplayArguments _contentToDisplay;
        private VerseNumber _verseLocation;
        private OpenDocumentEventArgs _openDocArgs;
        private ViewContainer _currentContainer;
        private DisplayConfiguration _displayConfiguration;
        private bool _lineWrap;

        #region Properties
        /// <summary>
        /// The verse (or chapter) last opened in this document; null before the first passage.
        /// </summary>
        public object CurrentVerseLocation {
            get { return _verseLocation; }
        }

        /// <summary>
        /// Every assignment redraws all views of the document with the new configuration.
        /// </summary>
        public DisplayConfiguration DisplayConfiguration {
            get { return _displayConfiguration; }
            set {
                _displayConfiguration = value;
                RefreshViews();
            }
        }

        /// <summary>
        /// Applies the value to the existing views, each of which redraws itself; new containers
        /// read _lineWrap when they are created.
        /// </summary>
        internal bool LineWrap {
            get { return _lineWrap; }
            set {
                foreach (ViewContainer container in this.ViewContainers) {
                    container.CurrentView.LineWrap = value;
                }
                _lineWrap = value;
            }
        }

        public Collection<ViewContainer> ViewContainers { get; private set; }
        #endregion

        internal ViewDocument() {
            ViewContainers = new Collection<ViewContainer>();
        }

        #region Containers
        /// <summary>
        /// The new container becomes current. Settings are applied between BeginInit and EndInit so
        /// the view takes them without drawing.
        /// </summary>
        internal ViewContainer CreateViewContainer(Type useView) {
            _currentContainer = new ViewContainer(this);
            _currentContainer.CurrentViewType = useView;
            try {
                _currentContainer.CurrentView.BeginInit();
                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
            }
            finally {
                _currentContainer.CurrentView.EndInit();
            }
            ViewContainers.Add(_currentContainer);
            return _currentContainer;
        }

        /// <summary>
        /// When the current container goes, the last one left becomes current, or none.
        /// </summary>
        internal void RemoveViewContainer(ViewContainer container) {
            ViewContainers.Remove(container);
            if (_currentContainer == container) {
                _currentContainer = ViewContainers.Count > 0 ? ViewContainers[ViewContainers.Count - 1] : null;
            }
        }

        /// <summary>
        /// Only containers owned by this document can become current.
        /// </summary>
        internal void SetActiveViewContainer(ViewContainer container) {
            if (ViewContainers.Contains(container)) {
                _currentContainer = container;
            }
        }

        internal ViewContainer GetCurrent() {
            return _currentContainer;
        }
        #endregion

        #region Show content
        /// <summary>
        /// Reads the chapter of the opened verse from each selected translation and shows it in
        /// every container; the panels' titles name the chapter.
        /// </summary>
        internal void ShowBibleText(Collection<BibleInfo> bibles, OpenDocumentEventArgs openDocArgs) {
            ViewDisplayArguments contentToDisplay = CreateDisplayArguments(bibles, openDocArgs);
            if (contentToDisplay != null) {
                _openDocArgs = openDocArgs;
                _verseLocation = contentToDisplay.VerseNumber;
                _contentToDisplay = contentToDisplay;
                ShowContent();
            }
        }

        /// <summary>
        /// Draws the passage in every container and names it in the title of each container's
        /// panel.
        /// </summary>
        private void ShowContent() {
            foreach (ViewContainer viewContainer in ViewContainers) {
                viewContainer.CurrentView.ShowBibleText(_contentToDisplay);
                // The host's panel type is unknown here, so a public Title property on the
                // parent is set by reflection and a missing one is skipped.
                if (_contentToDisplay != null && viewContainer.Parent != null) {
                    Chapter leadingChapter = _contentToDisplay.ChaptersInTranslations[0];
                    PropertyInfo pInfo = viewContainer.Parent.GetType().GetProperty("Title");
                    if (pInfo != null) {
                        pInfo.SetValue(viewContainer.Parent, leadingChapter.BibleBook.FullName + " " + leadingChapter.ChapterNumber, null);
                    }
                }
            }
        }

        /// <summary>
        /// One chapter per selected translation that has the book, in the order of the selection.
        /// Every view takes the first chapter as the leading one, so a translation without the book
        /// is left out, and null is returned when none has it (or the document is no verse).
        /// </summary>
        private static ViewDisplayArguments CreateDisplayArguments(Collection<BibleInfo> bibles, OpenDocumentEventArgs openDocArgs) {
            VerseNumber verseNumber = openDocArgs.Document as VerseNumber;
            if (bibles == null || verseNumber == null) {
                return null;
            }

            VerseNumber chapterCode = new VerseNumber(verseNumber.Book, verseNumber.Chapter, null);
            Collection<Chapter> chaptersInTranslations = new Collection<Chapter>();
            foreach (BibleInfo bible in bibles) {
                foreach (BibleBook bibleBook in bible.BibleBooks) {
                    if (bibleBook.Code.IsTheSameBook(chapterCode)) {
                        // The verses are read from the book when a view first asks for them.
                        chaptersInTranslations.Add(new Chapter(chapterCode, bibleBook));
                        break;
                    }
                }
            }
            if (chaptersInTranslations.Count == 0) {
                return null;
            }

            OpenBibleDocumentEventArgs bibleDocArgs = openDocArgs as OpenBibleDocumentEventArgs;
            ViewDisplayArguments contentToDisplay = new ViewDisplayArguments(chaptersInTranslations, verseNumber, bibleDocArgs != null ? bibleDocArgs.VersesToSelect : null);
            contentToDisplay.RegExTextSelection = openDocArgs.RegExTextSelection;
            return contentToDisplay;
        }
        #endregion

        #region Change view type
        internal void SwitchViewForCurrentContainer(Type newViewType) {
            if (_currentContainer != null) {
                _currentContainer.CurrentViewType = newViewType;
                try {
                    _currentContainer.CurrentView.BeginInit();
                    _currentContainer.CurrentView.LineWrap = _lineWrap;
                    _currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                }
                finally {
                    _currentContainer.CurrentView.EndInit();
                }
                // Before any passage is opened, _contentToDisplay is null, which leaves the view empty.
                _currentContainer.CurrentView.ShowBibleText(_contentToDisplay);
            }
        }

        /// <summary>
        /// Redraws every view with the document's configuration and passage. The passage is read
        /// again for the translations selected now, so a change of the selection shows as well.
        /// </summary>
        internal void RefreshViews() {
            if (_openDocArgs != null && ViewContainers.Count > 0) {
                ViewDisplayArguments contentToDisplay = CreateDisplayArguments(CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles"), _openDocArgs);
                if (contentToDisplay != null) {
                    _contentToDisplay = contentToDisplay;
                }
            }
            foreach (ViewContainer container in this.ViewContainers) {
                // The configuration is set without the view's own refresh; ShowContent then draws
                // each view once with it.
                container.CurrentView.BeginInit();
                container.CurrentView.DisplayConfiguration = DisplayConfiguration;
                container.CurrentView.EndInit();
            }
            ShowContent();
        }
        #endregion
    }
}
