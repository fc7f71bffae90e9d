// Stand-in helper for the Fluent Ribbon library: builds what a stand-in ribbon button shows.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// Builds the content of a ribbon button from its header, icons and size.
    /// </summary>
    internal static class RibbonButtonContent
    {
        /// <summary>
        /// Large: the large icon (or the icon) above the header; Middle: the icon left of the
        /// header; Small: the icon only, or the header when there is no icon.
        /// </summary>
        internal static UIElement Create(object header, ImageSource icon, ImageSource largeIcon, RibbonControlSize size)
        {
            TextBlock text = new TextBlock { Text = Convert.ToString(header), VerticalAlignment = VerticalAlignment.Center };
            switch (size)
            {
                case RibbonControlSize.Large:
                    StackPanel large = new StackPanel { Orientation = Orientation.Vertical };
                    if (largeIcon != null || icon != null)
                    {
                        large.Children.Add(new Image { Source = largeIcon ?? icon, Width = 32, Height = 32 });
                    }
                    text.HorizontalAlignment = HorizontalAlignment.Center;
                    large.Children.Add(text);
                    return large;
                case RibbonControlSize.Middle:
                    StackPanel middle = new StackPanel { Orientation = Orientation.Horizontal };
                    if (icon != null)
                    {
                        middle.Children.Add(new Image { Source = icon, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
                    }
                    middle.Children.Add(text);
                    return middle;
                default:
                    if (icon != null)
                    {
                        return new Image { Source = icon, Width = 16, Height = 16 };
                    }
                    return text;
            }
        }
    }
}
