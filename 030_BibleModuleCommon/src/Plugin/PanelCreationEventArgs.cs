using System;
using System.Windows.Controls;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Asks the host to create, show or hide the dock panel that holds Control.
    /// </summary>
    public class PanelCreationEventArgs : EventArgs
    {
        /// <summary>
        /// CanBeClosed is false: closing the panel only hides it, so it can be shown again.
        /// </summary>
        public PanelCreationEventArgs(Control control, bool makeVisible, string header, Image image, AllowDockType initialDockPosition, string uniqueName)
            : this(control, makeVisible, header, image, initialDockPosition, uniqueName, false)
        {
        }

        public PanelCreationEventArgs(Control control, bool makeVisible, string header, Image image, AllowDockType initialDockPosition, string uniqueName, bool canBeClosed)
        {
            Control = control;
            MakeVisible = makeVisible;
            Header = header;
            Image = image;
            InitialDockPosition = initialDockPosition;
            UniqueName = uniqueName;
            CanBeClosed = canBeClosed;
        }

        public Control Control { get; private set; }
        public bool MakeVisible { get; private set; }
        public string Header { get; private set; }
        public Image Image { get; private set; }
        public AllowDockType InitialDockPosition { get; private set; }

        /// <summary>
        /// The name of the panel; the host's saved layout matches panels on it.
        /// </summary>
        public string UniqueName { get; private set; }
        public bool CanBeClosed { get; private set; }
    }
}
