using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Bible.Module.Common.Plugin.Commands;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Base of the plug-ins that show dock panels. The host subscribes to DockPanelShowHide and
    /// tells the plug-in about its panels through the virtual members, which do nothing here.
    /// </summary>
    public abstract class BaseDockPanelProxy
    {
        /// <summary>
        /// Raised by the plug-in to have the host create, show or hide one of its panels.
        /// </summary>
        public abstract event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        /// <summary>
        /// Called by the host once the ribbon is built, to show the plug-in's first panels.
        /// </summary>
        public abstract void RequestShowPanels();

        /// <summary>
        /// Buttons the host puts on the View tab to show and hide the plug-in's panels.
        /// </summary>
        public virtual Collection<CommandToolItem> PanelShowingButtons
        {
            get { return null; }
        }

        /// <summary>
        /// The document shown in the plug-in's active panel; handed to every plug-in through
        /// ActiveDocumentChange.
        /// </summary>
        public virtual object CurrentDocument
        {
            get { return null; }
        }

        public virtual void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
        }

        public virtual void WindowClosing(Control window)
        {
        }

        public virtual void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
        {
        }

        public virtual void ActiveDocumentChange(object document, bool isActive)
        {
        }
    }
}
