using System;
using System.Windows.Controls;

namespace BibleWPF.Controls
{
    /// <summary>
    /// The About page of the Options backstage: program name and version.
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
            _txtVersion.Text = String.Format("Version {0}", GetType().Assembly.GetName().Version);
        }

        /// <summary>
        /// Header of the options tab that shows this page.
        /// </summary>
        public string ConfigurationTitle
        {
            get { return "About"; }
        }
    }
}
