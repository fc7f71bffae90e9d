using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Bible.Controls.FontDialog
{
    /// <summary>
    /// A font dialog: family, style, weight, size and colour. Set the Selected* properties before
    /// ShowDialog to preselect a font, and read them after it returns true.
    /// </summary>
    public partial class FontChooser : Window
    {
        private static readonly double[] CommonFontSizes = new[]
                                                               {
                                                                   6.0, 7.0, 8.0, 9.0, 10.0, 11.0, 12.0, 13.0, 14.0, 16.0, 18.0,
                                                                   20.0, 22.0, 24.0, 26.0, 28.0, 32.0, 36.0, 40.0, 48.0, 60.0, 72.0
                                                               };

        private double _selectedFontSize = 12.0;
        private FontFamily _selectedFontFamily = new FontFamily("Segoe UI");
        private FontWeight _selectedFontWeight = FontWeights.Normal;
        private FontStyle _selectedFontStyle = FontStyles.Normal;
        private Color _selectedColor = Colors.Black;

        /// <summary>
        /// True while the lists are being set from a Selected* property, so their change handlers
        /// do not write back.
        /// </summary>
        private bool _isUpdatingLists;

        public FontChooser()
        {
            InitializeComponent();

            FontFamilyListItem[] fontFamilies = Fonts.SystemFontFamilies.Select(f => new FontFamilyListItem(f)).ToArray();
            Array.Sort(fontFamilies);
            _lstFontFamily.ItemsSource = fontFamilies;

            _lstFontStyle.ItemsSource = new[] { FontStyles.Normal, FontStyles.Italic, FontStyles.Oblique };

            // FontWeights has several names for one weight (Regular/Normal, Heavy/Black ...); each
            // weight is listed once.
            _lstFontWeight.ItemsSource = typeof(FontWeights).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => (FontWeight)p.GetValue(null, null))
                .Distinct()
                .OrderBy(w => w.ToOpenTypeWeight())
                .ToList();

            _lstFontSize.ItemsSource = CommonFontSizes;

            foreach (PropertyInfo colorProperty in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                _lstColor.Items.Add(CreateColorItem((Color)colorProperty.GetValue(null, null), colorProperty.Name));
            }

            ShowSelection();
        }

        public double SelectedFontSize
        {
            get { return _selectedFontSize; }
            set
            {
                _selectedFontSize = value;
                ShowSelection();
            }
        }

        public FontFamily SelectedFontFamily
        {
            get { return _selectedFontFamily; }
            set
            {
                _selectedFontFamily = value;
                ShowSelection();
            }
        }

        public FontWeight SelectedFontWeight
        {
            get { return _selectedFontWeight; }
            set
            {
                _selectedFontWeight = value;
                ShowSelection();
            }
        }

        public FontStyle SelectedFontStyle
        {
            get { return _selectedFontStyle; }
            set
            {
                _selectedFontStyle = value;
                ShowSelection();
            }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                ShowSelection();
            }
        }

        private static ListBoxItem CreateColorItem(Color color, string name)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Rectangle
                                   {
                                       Width = 14,
                                       Height = 14,
                                       Margin = new Thickness(0, 0, 4, 0),
                                       Stroke = Brushes.Gray,
                                       Fill = new SolidColorBrush(color)
                                   });
            panel.Children.Add(new TextBlock { Text = name });
            return new ListBoxItem { Content = panel, Tag = color };
        }

        /// <summary>
        /// Selects the Selected* values in the lists and draws the preview. A colour that is not
        /// a named one is added to the colour list.
        /// </summary>
        private void ShowSelection()
        {
            _isUpdatingLists = true;
            try
            {
                _lstFontFamily.SelectedItem = ((IEnumerable<FontFamilyListItem>)_lstFontFamily.ItemsSource)
                    .FirstOrDefault(f => String.Equals(f.FontFamily.Source, _selectedFontFamily.Source, StringComparison.OrdinalIgnoreCase));
                _lstFontStyle.SelectedItem = _selectedFontStyle;
                _lstFontWeight.SelectedItem = _selectedFontWeight;
                _lstFontSize.SelectedItem = CommonFontSizes.Contains(_selectedFontSize) ? (object)_selectedFontSize : null;
                _txtFontSize.Text = _selectedFontSize.ToString(CultureInfo.CurrentCulture);

                ListBoxItem colorItem = _lstColor.Items.Cast<ListBoxItem>().FirstOrDefault(i => (Color)i.Tag == _selectedColor);
                if (colorItem == null)
                {
                    colorItem = CreateColorItem(_selectedColor, _selectedColor.ToString(CultureInfo.InvariantCulture));
                    _lstColor.Items.Add(colorItem);
                }
                _lstColor.SelectedItem = colorItem;

                if (_lstFontFamily.SelectedItem != null)
                    _lstFontFamily.ScrollIntoView(_lstFontFamily.SelectedItem);
                _lstColor.ScrollIntoView(colorItem);
            }
            finally
            {
                _isUpdatingLists = false;
            }

            ShowPreview();
        }

        private void ShowPreview()
        {
            _txtPreview.FontFamily = _selectedFontFamily;
            _txtPreview.FontSize = _selectedFontSize;
            _txtPreview.FontWeight = _selectedFontWeight;
            _txtPreview.FontStyle = _selectedFontStyle;
            _txtPreview.Foreground = new SolidColorBrush(_selectedColor);
        }

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamilyListItem item = _lstFontFamily.SelectedItem as FontFamilyListItem;
            if (_isUpdatingLists || item == null) return;
            _selectedFontFamily = item.FontFamily;
            ShowPreview();
        }

        private void FontStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdatingLists || _lstFontStyle.SelectedItem == null) return;
            _selectedFontStyle = (FontStyle)_lstFontStyle.SelectedItem;
            ShowPreview();
        }

        private void FontWeight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdatingLists || _lstFontWeight.SelectedItem == null) return;
            _selectedFontWeight = (FontWeight)_lstFontWeight.SelectedItem;
            ShowPreview();
        }

        private void FontSizeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdatingLists || _lstFontSize.SelectedItem == null) return;
            // Writing the box sets the size through FontSize_TextChanged.
            _txtFontSize.Text = ((double)_lstFontSize.SelectedItem).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A typed size is taken when it is a positive number; anything else keeps the last size.
        /// </summary>
        private void FontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            double size;
            if (_isUpdatingLists || _txtPreview == null) return;
            if (Double.TryParse(_txtFontSize.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out size) && size > 0)
            {
                _selectedFontSize = size;
                ShowPreview();
            }
        }

        private void Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = _lstColor.SelectedItem as ListBoxItem;
            if (_isUpdatingLists || item == null) return;
            _selectedColor = (Color)item.Tag;
            ShowPreview();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
