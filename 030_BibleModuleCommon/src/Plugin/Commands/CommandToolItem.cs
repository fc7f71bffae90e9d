using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace Bible.Module.Common.Plugin.Commands
{
    /// <summary>
    /// A ribbon button of a plug-in. The host builds the control from DynamicButtonDescription and
    /// hands it back through AddControl, so the plug-in can find the button that raised a click
    /// (ContainsControl) and read or set its toggle state (IsChecked).
    /// </summary>
    public class CommandToolItem
    {
        private readonly Collection<ButtonBase> _controls = new Collection<ButtonBase>();
        private bool _isChecked;

        public ToolButtonDefinition DynamicButtonDescription { get; set; }
        public string ToolTip { get; set; }

        /// <summary>
        /// The toggle state of the first toggle button built for this item; the value last set
        /// while none exists. Setting it sets every toggle button built for this item.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                foreach (ButtonBase control in _controls)
                {
                    ToggleButton toggle = control as ToggleButton;
                    if (toggle != null)
                        return toggle.IsChecked == true;
                }
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                foreach (ButtonBase control in _controls)
                {
                    ToggleButton toggle = control as ToggleButton;
                    if (toggle != null)
                        toggle.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// True once the host has built a control for this item.
        /// </summary>
        public bool HasControls
        {
            get { return _controls.Count > 0; }
        }

        public bool ContainsControl(object control)
        {
            ButtonBase button = control as ButtonBase;
            return button != null && _controls.Contains(button);
        }

        /// <summary>
        /// Called by the host with the control it built for this item; a toggle button takes the
        /// state set before it existed.
        /// </summary>
        public void AddControl(ButtonBase control)
        {
            if (control == null || _controls.Contains(control))
                return;

            _controls.Add(control);

            ToggleButton toggle = control as ToggleButton;
            if (toggle != null)
                toggle.IsChecked = _isChecked;
        }
    }
}
