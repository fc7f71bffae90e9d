using System.Windows.Controls;
using Component.BibleView.Configuration;
using Component.BibleView.Objects;
using Bible.Module.Common.Plugin.Commands;

namespace Component.BibleView.ViewPlugin
{
    /// <summary>
    /// Base of the Bible view styles. The module finds its subclasses in the application folder and
    /// puts one of them into each view container.
    /// </summary>
    public class BibleViewBase : UserControl
    {
        DisplayConfiguration _displayConfiguration;
        bool _lineWrap;
        /// <summary>
        /// Set between BeginInit and EndInit so that settings assigned during construction do not
        /// each trigger a refresh.
        /// </summary>
        bool _isBeingInitialised;
        //shortcut button property is used for various controls to know the commands they need to execute (which can be found in the module's command collection)
        public virtual CommandToolItem ActivatingButton { get; private set; }
        public virtual DisplayConfiguration DisplayConfiguration
        {
            get { return _displayConfiguration; }
            set
            {
                _displayConfiguration = value;
                // Outside initialisation, every assignment refreshes the view.
                if (!_isBeingInitialised)
                    OnRefreshView();
            }
        }
        //determines whether the text in a control 
        //is wrapped at the control boundary so that 
        //it can all be read eaiser by the user
        public virtual bool LineWrap
        {
            get { return _lineWrap; }
            set
            {
                _lineWrap = value;
                if (!_isBeingInitialised)
                    OnRefreshView();
            }
        }

        //this call is used to record when the control is being initialised, so that 
        //the method does not make unecessary calls when the control is being
        //initialised
        public override void BeginInit()
        {
            base.BeginInit();
            _isBeingInitialised = true;
        }
        /// <summary>
        /// EndInit only clears the flag and does not refresh; the owner draws the view afterwards.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            _isBeingInitialised = false;
        }
        /// <summary>
        /// Draws the chapters of the selected translations; a null argument clears the view.
        /// </summary>
        public virtual void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
        {
        }
        //forces the control to refresh its text display
        public virtual void OnRefreshView()
        {
        }
    }
}
