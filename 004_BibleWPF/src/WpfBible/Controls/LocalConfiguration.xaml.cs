/*
 * Configuration window that shows each configuration page in its own tab and drives all of them
 * together. OK and Apply call ConfigurationAccept on every page, and OK also closes the window.
 * Cancel calls ConfigurationCancelled on every page before closing. Pages are UserControls that
 * implement IConfigurationPage, and their tabs are emptied when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bible.Module.Common.Plugin.Configuration;
using System.Collections.ObjectModel;

namespace WpfBible.Controls
{
    /// <summary>
    /// Interaction logic for LocalConfiguration.xaml
    /// </summary>
    public partial class LocalConfiguration : Window
    {
        public LocalConfiguration()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            IConfigurationPage cfgPage;
            foreach (TabItem tabItem in _cfgContainer.Items)
            {
                cfgPage = tabItem.Content as IConfigurationPage;
                cfgPage.ConfigurationCancelled();
            }

            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            AcceptChanges();
            Close();
        }

        private void _btnApply_Click(object sender, RoutedEventArgs e)
        {
            AcceptChanges();
        }

        /// <summary>
        /// Detaches each page from its tab. A WPF element can have only one logical parent, so
        /// clearing the tab lets the same page instances be placed in another window later.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            IConfigurationPage cfgPage;
            foreach (TabItem tabItem in _cfgContainer.Items)
            {
                cfgPage = tabItem.Content as IConfigurationPage;
                tabItem.Content = null;
            }

        }

        private void AcceptChanges()
        {
           IConfigurationPage cfgPage;
            foreach (TabItem tabItem in _cfgContainer.Items)
            {
                cfgPage = tabItem.Content as IConfigurationPage;
                cfgPage.ConfigurationAccept();
            }
        }

        internal void AddLocalConfiguration(Collection<IConfigurationPage> configPages)
        {
            foreach (IConfigurationPage pg in configPages)
            {
                // Pages that are not UserControls become null here, and AddCfgPage skips them.
                AddCfgPage(pg as UserControl);
            }
        }

        internal void AddCfgPage(IConfigurationPage cfgPage)
        {
            AddCfgPage(cfgPage as UserControl);
        }

        /// <summary>
        /// The header comes from ConfigurationTitle, so the control must also implement
        /// IConfigurationPage or the cast throws. NaN width and height mean automatic size, and
        /// with stretch alignment the page fills its tab.
        /// </summary>
        internal void AddCfgPage(UserControl cfgPage)
        {
            if (null != cfgPage)
            {
                TabItem item = new TabItem();
                item.Header = ((IConfigurationPage)cfgPage).ConfigurationTitle;
                cfgPage.Height = Double.NaN;
                cfgPage.Width = Double.NaN;
                cfgPage.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                cfgPage.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                item.Content = cfgPage;
                _cfgContainer.Items.Add(item);
            }
        }
    }
}
