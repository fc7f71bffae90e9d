using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    /// <summary>
    /// Lists the available translations with the current selection checked. Set AvailableBibles
    /// before SelectedBibles; after OK, SelectedBibles holds the checked ones in list order.
    /// </summary>
    public partial class FrmBiblesSelection : Window
    {
        private Collection<BibleInfo> _availableBibles;

        public FrmBiblesSelection()
        {
            InitializeComponent();
        }

        public Collection<BibleInfo> AvailableBibles
        {
            get { return _availableBibles; }
            set
            {
                _availableBibles = value;
                _lstBibles.ItemsSource = value;
            }
        }

        /// <summary>
        /// Translations are matched on Code, so a selection read from another scan is still checked.
        /// </summary>
        public Collection<BibleInfo> SelectedBibles
        {
            get
            {
                return new Collection<BibleInfo>(_lstBibles.Items.Cast<BibleInfo>().Where(b => _lstBibles.SelectedItems.Contains(b)).ToList());
            }
            set
            {
                _lstBibles.SelectedItems.Clear();
                foreach (var bible in _lstBibles.Items.Cast<BibleInfo>().Where(b => value.Any(s => s.Code == b.Code)))
                {
                    _lstBibles.SelectedItems.Add(bible);
                }
            }
        }

        private void _btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
