using System;
using System.Windows;
using System.Windows.Controls;
using Component.ImageViewer.Objects;
using Component.ImageViewer.ViewPlugin;

namespace Component.ImageViewer.Controls
{
    /// <summary>
    /// Interaction logic for ViewContainer.xaml
    /// </summary>
    public partial class ViewContainer : UserControl
    {
        /// <summary>
        /// Gets the type of the current view.
        /// </summary>
        /// <value>The type of the current view.</value>
        public Type CurrentViewType
        {
            get
            {
                // The grid only ever holds the single view added by
                // ReplaceOldDisplayViewWithNewOne, so the first child is the current view and an
                // empty grid means no view has been chosen yet.
                if (((Grid)Content).Children.Count == 0)
                    return null;
                else
                    return ((Grid)Content).Children[0].GetType();
            }

            set
            {
                // Setting a type always builds a new instance, even when it equals the current
                // type, so any state held by the old view is lost.
                ReplaceOldDisplayViewWithNewOne(value);
            }
        }

        /// <summary>
        /// Gets the current view.
        /// </summary>
        /// <value>The current view.</value>
        public ImageViewerBase CurrentView
        {
            get
            {
                // The cast throws if the child is not an ImageViewerBase, so only viewer types
                // deriving from it should be assigned to CurrentViewType.
                if (((Grid)Content).Children.Count == 0)
                    return null;
                else
                    return (ImageViewerBase)((Grid)Content).Children[0];
            }
        }

        private ViewDocument _parentViewDocument;

        /// <summary>
        /// Gets the parent view document.
        /// </summary>
        /// <value>The parent view document.</value>
        public ViewDocument ParentViewDocument
        {
            get { return _parentViewDocument; }
            private set { _parentViewDocument = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewContainer"/> class.
        /// </summary>
        /// <param name="document">The view document.</param>
        public ViewContainer(ViewDocument document)
        {
            ParentViewDocument = document;
            // The document is stored before InitializeComponent so it is already available while
            // the XAML content is built.
            InitializeComponent();
        }

        /// <summary>
        /// Adds the specifed view to the container and removes the current one.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        internal void ReplaceOldDisplayViewWithNewOne(Type viewType)
        {
            // The instance is created before the old view is cleared, so a type without a public
            // parameterless constructor, or one not deriving from Control, throws here and leaves
            // the current view in place.
            var plugin = (Control)Activator.CreateInstance(viewType);

            ((Grid)Content).Children.Clear();
            // Must set height and width to nan to avoid undesireable behaviour (squashing of view)
            plugin.Width = Double.NaN;
            // NaN means auto size, so the view stretches to fill the grid instead of keeping a
            // fixed size.
            plugin.Height = Double.NaN;
            ((Grid)Content).Children.Add(plugin);
        }
    }
}
