using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Bible.Module.Common.Plugin;

namespace BibleWPF.Controls
{
    /// <summary>
    /// The Components page of the Options backstage: one entry for each plugin, followed by the
    /// entries of its sub plugins.
    /// </summary>
    public partial class Components : UserControl
    {
        public Components(ArrayList plugins)
        {
            InitializeComponent();

            Collection<IPluginInfo> entries = new Collection<IPluginInfo>();
            if (plugins != null)
            {
                foreach (object plugin in plugins)
                {
                    IPluginInfo info = plugin as IPluginInfo;
                    if (info != null) entries.Add(info);

                    ISubPluginInfo subInfo = plugin as ISubPluginInfo;
                    if (subInfo != null && subInfo.SubAddins != null)
                    {
                        foreach (IPluginInfo subAddin in subInfo.SubAddins)
                        {
                            entries.Add(subAddin);
                        }
                    }
                }
            }
            _lstComponents.ItemsSource = entries;
        }

        /// <summary>
        /// Header of the options tab that shows this page.
        /// </summary>
        public string ConfigurationTitle
        {
            get { return Properties.Resources.ComponentsConfigurationTitle; }
        }
    }
}
