/*
 * Groups the view containers showing one book location and keeps them in step. CreateViewContainer
 * adds containers and makes the newest one current, while RemoveViewContainer and
 * SetActiveViewContainer move that mark. ShowBookText stores the location and display arguments
 * and pushes them to every container; SwitchViewForCurrentContainer replays them into the current
 * container after changing its view type. Display configuration and line wrap are kept here and
 * copied into each view whenever it is created, switched or refreshed.
 */
namespace Component.BookView.Objects
{
    using Bible.Common;
    using Bible.Common.Actions;
    using Component.BookView.Configuration;
    using Component.BookView.Controls;
    using Component.BookView.Properties;
    using Component.BookView.ViewPlugin;
    using Source.BookData;
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    public class ViewDocument
    {
        /// <summary>
        /// Last arguments shown. They stay null until ShowBookText receives a BookLocation, yet
        /// SwitchViewForCurrentContainer passes them on even while null.
        /// </summary>
        private ViewDisplayArguments _contentToDisplay;
        private BookLocation _bookLocaation;
        private OpenDocumentEventArgs _openDocArgs;
        /// <summary>
        /// Container that view switches apply to; null before the first CreateViewContainer and
        /// after the last container is removed.
        /// </summary>
        private ViewContainer _currentContainer;
        private DisplayConfiguration _displayConfiguration;
        private bool _lineWrap;

        #region Properties
        public BookLocation CurrentBookLocation{
            get{
                return _bookLocaation;
            }
        }
        public DisplayConfiguration DisplayConfiguration {
            get {
                return _displayConfiguration;
            }
            // The finally block refreshes every container after the assignment, so even setting
            // the same value re-applies it.
            set {
                try {
                    _displayConfiguration = value;
                }
                finally {
                    RefreshViews();
                }
            }
        }
        internal bool LineWrap
        {
            get
            {
                return this._lineWrap;
            }
            set
            {
                // Pushes the value to views already open; containers created later take
                // `_lineWrap` in CreateViewContainer.
                foreach (ViewContainer container in this.ViewContainers)
                {
                    container.CurrentView.LineWrap = value;
                }
                this._lineWrap = value;
            }
        }
        public Collection<ViewContainer> ViewContainers {get; private set;}
        #endregion

        #region Constructor and destructor
        internal ViewDocument() {
            ViewContainers = new Collection<ViewContainer>();
        }
        #endregion

        #region Change of current
        /// <summary>
        /// The new container becomes current. Setting CurrentViewType gives it a view, which
        /// receives line wrap and configuration between BeginInit and EndInit; EndInit runs even if
        /// a setter throws. No book text is shown here.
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
        internal void RemoveViewContainer(ViewContainer contaier) {
            ViewContainers.Remove(contaier);
            if (_currentContainer == contaier) {
                // The last remaining container becomes current, or none when it was the last one.
                _currentContainer = ViewContainers.Count > 0 ? ViewContainers[ViewContainers.Count - 1] : null;
            }
        }
        internal void SetActiveViewContainer(ViewContainer contaier) {
            if (ViewContainers.Contains(contaier)) {
                _currentContainer = contaier;
            }
            else {
                // Rejects a container owned by another document; ModuleProxy switches to the
                // container's parent document before calling this.
                throw new ArgumentException(Resources.IncorrectContainerError);
            }
        }
        internal ViewContainer GetCurrent(){
            return _currentContainer;
        }
        #endregion
        #region Show content

        /// <summary>
        /// Documents that are not a BookLocation are ignored, and the previous state is kept.
        /// Otherwise new arguments replace the stored ones and every container shows them. Any
        /// parent exposing a Title property receives the book title, looked up by reflection.
        /// </summary>
        internal void ShowBookText(OpenDocumentEventArgs openDocArgs) {
            BookLocation bookLoc = openDocArgs.Document as BookLocation;
            if (bookLoc != null) {
                _openDocArgs = openDocArgs;
                _bookLocaation = bookLoc;

                _contentToDisplay = new ViewDisplayArguments();
                _contentToDisplay.TheBookLocation = _bookLocaation;
                _contentToDisplay.RegExTextSelection = openDocArgs.RegExTextSelection;

                OpenBookDocumentEventArgs tmp = openDocArgs as OpenBookDocumentEventArgs;
                // Selection strings are taken only from a non-null OpenBookDocumentEventArgs list;
                // otherwise the empty list from the constructor stays.
                if (tmp != null && tmp.SomethingToSelect != null)
                {
                    _contentToDisplay.SomethingToSelect = tmp.SomethingToSelect;
                }
                // Update all "tabs" in all divheaders to show the name of the book
                foreach (ViewContainer viewContainer in ViewContainers)
                {
                    viewContainer.CurrentView.ShowBookText(_contentToDisplay);
                    Type aType = viewContainer.Parent.GetType();
                    PropertyInfo pInfo = aType.GetProperty("Title");
                    if (pInfo != null)
                    {
                        pInfo.SetValue(viewContainer.Parent, bookLoc.GetBookInfo().Title, null);
                    }
                }
            }
        }
        #endregion
        #region Change view type
        /// <summary>
        /// Does nothing when no container is current.
        /// </summary>
        internal void SwitchViewForCurrentContainer(Type newViewType) {
            if (_currentContainer != null) {
                _currentContainer.CurrentViewType = newViewType;
                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = this.DisplayConfiguration;
                _currentContainer.CurrentView.ShowBookText(_contentToDisplay);
            }
        }
        /// <summary>
        /// Sets the configuration between BeginInit and EndInit for each view, then calls
        /// OnRefreshView.
        /// </summary>
        internal void RefreshViews(){
            foreach (ViewContainer container in this.ViewContainers){
                container.CurrentView.BeginInit();
                container.CurrentView.DisplayConfiguration = DisplayConfiguration;
                container.CurrentView.EndInit();
                container.CurrentView.OnRefreshView();
            }
        }
        #endregion
    }
}
