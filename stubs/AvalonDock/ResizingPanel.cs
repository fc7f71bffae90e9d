// Stand-in for AvalonDock.ResizingPanel of the AvalonDock 1.x docking library: a WPF
// UniformGrid that shares its space between its children in one row or one column.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AvalonDock
{
    /// <summary>
    /// Lays its children side by side (Horizontal) or one above the other (Vertical), each
    /// with an equal share.
    /// </summary>
    public class ResizingPanel : UniformGrid
    {
        private Orientation _orientation;

        public ResizingPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// The direction in which the children follow each other.
        /// </summary>
        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                Rows = value == Orientation.Horizontal ? 1 : 0;
                Columns = value == Orientation.Vertical ? 1 : 0;
            }
        }
    }
}
