// Stand-in for Fluent.ScreenTip of the Fluent Ribbon library: a WPF ToolTip showing a title,
// an image and a text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// A tool tip with a bold title above an image and a text.
    /// </summary>
    public class ScreenTip : ToolTip
    {
        private readonly TextBlock _title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
        private readonly Image _image = new Image { MaxWidth = 64, MaxHeight = 64, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 250 };

        public ScreenTip()
        {
            DockPanel body = new DockPanel();
            DockPanel.SetDock(_image, Dock.Left);
            body.Children.Add(_image);
            body.Children.Add(_text);
            StackPanel content = new StackPanel();
            content.Children.Add(_title);
            content.Children.Add(body);
            Content = content;
        }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The text below the title.
        /// </summary>
        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The image left of the text.
        /// </summary>
        public ImageSource Image
        {
            get { return _image.Source; }
            set { _image.Source = value; }
        }

        /// <summary>
        /// The help topic; kept, not shown.
        /// </summary>
        public object HelpTopic { get; set; }
    }
}
