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
            _txtTitle.Text = Properties.Resources.AboutProgramName;
            _txtVersion.Text = GetType().Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Header of the options tab that shows this page.
        /// </summary>
        public string ConfigurationTitle
        {
            get { return Properties.Resources.AboutConfigurationTitle; }
        }
    }
}
