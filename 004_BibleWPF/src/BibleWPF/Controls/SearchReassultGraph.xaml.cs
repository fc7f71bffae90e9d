using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Bible.Module.Common.Controls;
using WpfBible.Actions;

namespace BibleWPF.Controls
{
    /// <summary>
    /// Shows, for each search result series, how many results each book (the items' GroupName)
    /// holds: one row per book, one bar per series.
    /// </summary>
    public partial class SearchReassultGraph : Window
    {
        private const double MAX_BAR_WIDTH = 300;

        private static readonly Brush[] SeriesBrushes = new Brush[]
                                                        {
                                                            Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen,
                                                            Brushes.Goldenrod, Brushes.MediumPurple, Brushes.Gray
                                                        };

        private Collection<SearchResultSeriesItem> _searchResultSeries;

        public SearchReassultGraph()
        {
            InitializeComponent();
            Title = Properties.Resources.SearchResultGraphTitle;
            _btnClose.Content = Properties.Resources.CloseButtonText;
        }

        /// <summary>
        /// Setting the series draws the graph.
        /// </summary>
        public Collection<SearchResultSeriesItem> SearchResultSeries
        {
            get { return _searchResultSeries; }
            set
            {
                _searchResultSeries = value;
                DrawGraph();
            }
        }

        private void DrawGraph()
        {
            _pnlLegend.Children.Clear();
            _grdBars.Children.Clear();
            _grdBars.RowDefinitions.Clear();
            if (_searchResultSeries == null) return;

            // Books in the order they first appear; counts[series][book]
            List<string> books = new List<string>();
            List<Dictionary<string, int>> counts = new List<Dictionary<string, int>>();
            int maxCount = 0;
            foreach (SearchResultSeriesItem series in _searchResultSeries)
            {
                Dictionary<string, int> seriesCounts = new Dictionary<string, int>();
                foreach (SearchResultItem item in series.SearchResults)
                {
                    string book = item.GroupName ?? String.Empty;
                    if (!books.Contains(book)) books.Add(book);
                    int count;
                    seriesCounts.TryGetValue(book, out count);
                    seriesCounts[book] = ++count;
                    maxCount = Math.Max(maxCount, count);
                }
                counts.Add(seriesCounts);
            }

            for (int s = 0; s < _searchResultSeries.Count; s++)
            {
                StackPanel legendItem = new StackPanel { Orientation = Orientation.Horizontal };
                legendItem.Children.Add(new Rectangle { Width = 12, Height = 12, Fill = GetSeriesBrush(s), Margin = new Thickness(0, 0, 4, 0) });
                legendItem.Children.Add(new TextBlock { Text = String.Format("{0} ({1})", _searchResultSeries[s].Phrase, _searchResultSeries[s].SearchResults.Count) });
                _pnlLegend.Children.Add(legendItem);
            }

            for (int b = 0; b < books.Count; b++)
            {
                _grdBars.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                TextBlock bookName = new TextBlock { Text = books[b], Margin = new Thickness(0, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(bookName, b);
                Grid.SetColumn(bookName, 0);
                _grdBars.Children.Add(bookName);

                StackPanel bars = new StackPanel { Margin = new Thickness(0, 2, 0, 2) };
                for (int s = 0; s < counts.Count; s++)
                {
                    int count;
                    counts[s].TryGetValue(books[b], out count);
                    StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
                    bar.Children.Add(new Rectangle
                                     {
                                         Width = maxCount > 0 ? MAX_BAR_WIDTH * count / maxCount : 0,
                                         Height = 10,
                                         Fill = GetSeriesBrush(s)
                                     });
                    bar.Children.Add(new TextBlock { Text = count.ToString(), Margin = new Thickness(4, 0, 0, 0), FontSize = 10 });
                    bars.Children.Add(bar);
                }
                Grid.SetRow(bars, b);
                Grid.SetColumn(bars, 1);
                _grdBars.Children.Add(bars);
            }
        }

        private static Brush GetSeriesBrush(int seriesIndex)
        {
            return SeriesBrushes[seriesIndex % SeriesBrushes.Length];
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
