using System;
using System.Windows.Controls;
using Bible.Module.Common.Plugin.Commands;
using Component.ImageViewer.Configuration;
using Component.ImageViewer.Objects;

namespace Component.ImageViewer.ViewPlugin
{
    /// <summary>
    /// Represents the base class for all viewer classes.
    /// </summary>
    public class ImageViewerBase : UserControl
    {
        private DisplayConfiguration _displayConfiguration;
        private Boolean _lineWrap;
        /// <summary>
        /// True between BeginInit and EndInit; while set, property changes are stored without
        /// redrawing.
        /// </summary>
        private Boolean _isBeingInitialised;

        /// <summary>
        /// Gets the activating button.
        /// </summary>
        /// <value>
        /// The activating button.
        /// </value>
        virtual public CommandToolItem ActivatingButton
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the editor configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public virtual DisplayConfiguration DisplayConfiguration
        {
            get
            {
                return _displayConfiguration;
            }
            set
            {
                _displayConfiguration = value;
                // Settings applied during initialisation would otherwise trigger a redraw of a
                // view that is not yet complete.
                if (!_isBeingInitialised)
                {
                    OnRefreshView();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [line wrap].
        /// </summary>
        /// <value><c>true</c> if [line wrap]; otherwise, <c>false</c>.</value>
        public virtual Boolean LineWrap
        {
            get
            {
                return _lineWrap;
            }
            set
            {
                _lineWrap = value;
                // Same rule as DisplayConfiguration: no refresh until EndInit has run.
                if (!_isBeingInitialised)
                {
                    OnRefreshView();
                }
            }
        }

        /// <seealso cref="System.Windows.Controls.UserControl.BeginInit"/>
        public override void BeginInit()
        {
            base.BeginInit();
            // The flag is set after the base call, so anything the base BeginInit triggers still
            // refreshes normally.
            _isBeingInitialised = true;
        }

        /// <seealso cref="System.Windows.Controls.UserControl.EndInit"/>
        public override void EndInit()
        {
            base.EndInit();
            // Values set during initialisation are drawn once here.
            _isBeingInitialised = false;
            OnRefreshView();
        }

        /// <summary>
        /// Shows the Image.
        /// </summary>
        /// <param name="viewDisplayArgs">The arguments.</param>
        public virtual void ShowImage(ViewDisplayArguments viewDisplayArgs)
        {

        }

        /// <summary>
        /// Called when [refresh view].
        /// </summary>
        public virtual void OnRefreshView()
        {

        }
    }
}
