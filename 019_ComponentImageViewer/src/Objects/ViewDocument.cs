/*
 * Groups several ViewContainer controls that show the same image under one display configuration
 * and one line-wrap setting. One container is tracked as current. CreateViewContainer adds a
 * container and makes it current, and SetActiveViewContainer and RemoveViewContainer move that
 * marker. ShowImage keeps the last display arguments so SwitchViewForCurrentContainer can replay
 * them into a newly chosen view type. Setting DisplayConfiguration pushes the value into every
 * container's view through RefreshViews.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Component.ImageViewer.Controls;
using Component.ImageViewer.Configuration;

using Bible.Common;
using Bible.Common.Actions;

namespace Component.ImageViewer.Objects
{
    public class ViewDocument
    {
        /// <summary>
        /// Last content shown by ShowImage; it stays null until a matching image has been shown.
        /// </summary>
        private ViewDisplayArguments _contentToDisplay;
        private OpenDocumentEventArgs _openDocArgs;

        private ViewContainer _currentContainer;

        private DisplayConfiguration _displayConfiguration;

        private Boolean _lineWrap;

        public string ImageLocation
        {
            get { return null; }
        }

        public DisplayConfiguration DisplayConfiguration
        {
            get
            {
                 return _displayConfiguration;
            }
            set
            {
                _displayConfiguration = value;
                // Existing views get the new configuration here, while containers created later
                // read it in CreateViewContainer.
                RefreshViews();
            }
        }

        internal Boolean LineWrap
        {
            get { return _lineWrap; }
            set
            {
                // Existing views are updated before the field is stored, and new containers copy
                // _lineWrap when they are created.
                foreach (ViewContainer viewContainer in ViewContainers)
                {
                    viewContainer.CurrentView.LineWrap = value;
                }
                _lineWrap = value;
            }
        }
        public Collection<ViewContainer> ViewContainers { get; private set; }

        internal ViewDocument()
        {
            ViewContainers = new Collection<ViewContainer>();
        }

        internal ViewContainer CreateViewContainer(Type useView)
        {
            // The new container becomes current at once, replacing whichever container was current
            // before.
            _currentContainer = new ViewContainer(this);

            _currentContainer.CurrentViewType = useView;
            // The finally block pairs EndInit with BeginInit even if a setter throws; in that case
            // the container is never added to ViewContainers.
            try
            {
                _currentContainer.CurrentView.BeginInit();

                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;                
            }
            finally
            {
                _currentContainer.CurrentView.EndInit();                
            }

            ViewContainers.Add(_currentContainer);

            return _currentContainer;
        }

        internal void RemoveViewContainer(ViewContainer contaier)
        {
            ViewContainers.Remove(contaier);
            // A removed current container gives way to the last one left; with none left the
            // module creates a new one when the next image opens.
            if (_currentContainer == contaier)
            {
                _currentContainer = ViewContainers.Count > 0 ? ViewContainers[ViewContainers.Count - 1] : null;
            }
        }

        /// <summary>
        /// Only containers owned by this document can become current; ModuleProxy switches to the
        /// container's ParentViewDocument before calling this.
        /// </summary>
        internal void SetActiveViewContainer(ViewContainer contaier)
        {
            if (ViewContainers.Contains(contaier))
            {
                _currentContainer = contaier;
            }
            else
            {
                throw new ArgumentException(Component.ImageViewer.Properties.Resources.IncorrectContainerError);
            }
        }

        internal ViewContainer GetCurrent()
        {
            return _currentContainer;
        }
        /// <summary>
        /// Arguments that are not OpenImageDocumentEventArgs are ignored, so the stored content and
        /// every view stay unchanged.
        /// </summary>
        internal void ShowImage(OpenDocumentEventArgs openDocArgs)
        {
            Source.ImageData.OpenImageDocumentEventArgs specificArgs = openDocArgs as Source.ImageData.OpenImageDocumentEventArgs;
            if (specificArgs != null)
            {
                _openDocArgs = openDocArgs;
                _contentToDisplay = new ViewDisplayArguments();
                _contentToDisplay.ImageLocation = specificArgs.Document;
                _contentToDisplay.Description = specificArgs.Description;

                foreach (ViewContainer viewContainer in ViewContainers)
                {
                    viewContainer.CurrentView.ShowImage(_contentToDisplay);

                    // The tab title is set by reflection on any Title property of the container's
                    // parent, using the document name; parents without such a property are
                    // skipped.
                    Type t = viewContainer.Parent.GetType();
                    PropertyInfo pi = t.GetProperty("Title");
                    if (pi != null)
                    {
                        pi.SetValue(viewContainer.Parent, openDocArgs.Name, null);
                    }
                }
            }
        }
        /// <summary>
        /// Nothing happens when no container is current; before any image is shown, the null
        /// content is passed on unchanged.
        /// </summary>
        internal void SwitchViewForCurrentContainer(Type newViewType)
        {
            if (_currentContainer != null)
            {
                _currentContainer.CurrentViewType = newViewType;

                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;
                _currentContainer.CurrentView.ShowImage(_contentToDisplay);
            }
        }
        internal void RefreshViews()
        {
            foreach (ViewContainer viewContainer in ViewContainers)
            {
                // The configuration change is bracketed by BeginInit and EndInit, the same way
                // CreateViewContainer sets up a new view.
                viewContainer.CurrentView.BeginInit();
                viewContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;
                viewContainer.CurrentView.EndInit();
            }
        }
    }
}
