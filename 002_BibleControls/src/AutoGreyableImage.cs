using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bible.Controls
{
    /// <summary>
    /// An Image that shows its picture in grey while it is disabled, e.g. as the icon of a menu
    /// item whose command cannot run.
    /// </summary>
    public class AutoGreyableImage : Image
    {
        /// <summary>
        /// The picture as set, shown again when the image is enabled.
        /// </summary>
        private ImageSource _colourSource;
        private bool _isSwapping;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_isSwapping)
                return;

            if (e.Property == SourceProperty)
            {
                _colourSource = Source;
                ShowEnabledState();
            }
            else if (e.Property == IsEnabledProperty)
            {
                ShowEnabledState();
            }
        }

        private void ShowEnabledState()
        {
            _isSwapping = true;
            try
            {
                BitmapSource bitmap = _colourSource as BitmapSource;
                if (!IsEnabled && bitmap != null)
                {
                    // The grey copy has no transparency, so the original's alpha is laid over it
                    // as the opacity mask.
                    Source = new FormatConvertedBitmap(bitmap, PixelFormats.Gray32Float, null, 0);
                    OpacityMask = new ImageBrush(bitmap);
                }
                else
                {
                    Source = _colourSource;
                    OpacityMask = null;
                }
            }
            finally
            {
                _isSwapping = false;
            }
        }
    }
}
