using System;
using System.Windows.Controls;
using Component.BibleView.Objects;
using Component.BibleView.ViewPlugin;

namespace Component.BibleView.Controls
{
    /// <summary>
    /// Interaction logic for ViewContainer.xaml: the docked panel that holds one Bible view.
    /// </summary>
    public partial class ViewContainer : UserControl
    {
        public Type CurrentViewType
        {
            get
            {
                // Content is the Grid from the XAML, and it holds at most one view.
                if (((Grid)Content).Children.Count == 0)
                    return null;
                else return ((Grid)Content).Children[0].GetType();
            }
            // Setting a type builds a new instance of it in place of the old view.
            set { ReplaceOldDisplayViewWithNewOne(value); }
        }
        public BibleViewBase CurrentView
        {
            get
            {
                if (((Grid)Content).Children.Count == 0)
                    return null;
                else return (BibleViewBase)((Grid)Content).Children[0];
            }
        }
        public ViewDocument ParentViewDocument { get; private set; }
        public ViewContainer(ViewDocument document)
        {
            ParentViewDocument = document;
            InitializeComponent();
        }
        internal void ReplaceOldDisplayViewWithNewOne(Type viewType)
        {
            var viewControl = (Control)Activator.CreateInstance(viewType);
            ((Grid)Content).Children.Clear();
            // NaN width and height let the view stretch to fill the container.
            viewControl.Width = double.NaN;
            viewControl.Height = double.NaN;
            ((Grid)Content).Children.Add(viewControl);
        }
    }
}
