/*
 * Two one-way WPF binding converters. ImageConverter returns the image source of an Image element
 * that is passed in as the bound value. HlsValueConverter takes a SolidColorBrush and converts its
 * color to hue, lightness and saturation with RgbToHls. It multiplies the lightness by the numeric
 * converter parameter and builds a new brush through HlsToRgb, which calls SetColor once per
 * channel. A parameter below 1 darkens the brush and one above 1 lightens it.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media.Animation;

namespace BibleWPF.Controls
{
    /// <summary>
    /// Returns the Source of the Image given as the binding value, cast to BitmapImage. The source
    /// must really be a BitmapImage or the cast throws. A null value gives null.
    /// </summary>
    public class ImageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (null != value)
            {
                BitmapImage bi = new BitmapImage();
                bi = (BitmapImage)((Image)value).Source;
                return bi;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(SolidColorBrush), typeof(SolidColorBrush))]
    public class HlsValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any failure inside is swallowed by the empty catch and the converter returns null.
            // Examples are a value that is not a SolidColorBrush or a parameter that does not
            // parse as a number.
            try
            {
                if (null == value) return null;
                if (null == parameter) return null;

                // Value to SolifColorBrush
                SolidColorBrush sb = (SolidColorBrush)value;

                Color c = sb.Color;
                HlsColor hsv = RgbToHls(c);
                // The factor is parsed with the invariant culture, so a value like 0.5 needs a dot
                // whatever the UI culture is. Example: color (200, 100, 50) has L 0.49. A factor
                // of 0.5 gives L 0.245, which HlsToRgb turns back into (99, 50, 24) with hue and
                // saturation unchanged.
                double factor = double.Parse(parameter.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                hsv.L = hsv.L * factor;
                Color rgb = HlsToRgb(hsv);
                // Convert color struct to brush
                return new SolidColorBrush() { Color = (Color)rgb };
            }
            catch { }
            return null;
        }

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion



        /// <summary>
        /// Hue is in degrees from 0 up to below 360. Lightness, saturation and alpha are each
        /// between 0 and 1.
        /// </summary>
        private struct HlsColor
        {
            public double H;
            public double L;
            public double S;
            public double A;
        }

        private static HlsColor RgbToHls(Color rgbColor)
        {
            HlsColor hlsColor = new HlsColor();

            double r = rgbColor.R / 255D;
            double g = rgbColor.G / 255D;
            double b = rgbColor.B / 255D;
            double a = rgbColor.A / 255D;

            double min = Math.Min(r, Math.Min(g, b));
            double max = Math.Max(r, Math.Max(g, b));
            double delta = max - min;

            // Equal channels mean a grey with no hue or saturation, and the lightness is the
            // shared channel value. Returning here also avoids dividing by a zero delta below.
            if (max == min)
            {
                hlsColor.H = 0D;
                hlsColor.S = 0D;
                hlsColor.L = max;
                hlsColor.A = a;
                return hlsColor;
            }


            hlsColor.L = (min + max) / 2D;

            // Saturation splits at L 0.5. For (200, 100, 50), delta is 0.588 and L is 0.49, so S =
            // 0.588 / 0.98 = 0.6.
            if (hlsColor.L < 0.5)
            {
                hlsColor.S = delta / (max + min);
            }
            else
            {
                hlsColor.S = delta / (2D - max - min);
            }



            // The hue sector is chosen by the largest channel, and when two channels tie the later
            // test wins. For (200, 100, 50) red is largest: (0.392 - 0.196) / 0.588 = 0.333
            // sectors, times 60 is 20 degrees.
            if (r == max) hlsColor.H = (g - b) / delta;
            if (g == max) hlsColor.H = 2D + (b - r) / delta;
            if (b == max) hlsColor.H = 4D + (r - g) / delta;

            hlsColor.H = hlsColor.H * 60D;

            if (hlsColor.H < 0D) hlsColor.H = hlsColor.H + 360D;

            hlsColor.A = a;

            return hlsColor;
        }

        private static Color HlsToRgb(HlsColor hlsColor)
        {
            Color rgbColor = new Color();

            // Zero saturation is a grey, so all three channels get L scaled to 0 to 255.
            if (hlsColor.S == 0D)
            {
                rgbColor.R = (byte)(hlsColor.L * 255);
                rgbColor.G = (byte)(hlsColor.L * 255);
                rgbColor.B = (byte)(hlsColor.L * 255);
                rgbColor.A = (byte)(hlsColor.A * 255);
                return rgbColor;
            }

            // Hook: H is 0 - 359.9...
            double hue = hlsColor.H / 360D; // normalizes h to be below 1

            double t1;
            double t2;

            // t2 is the upper bound and t1 the lower bound of the channel values. Example: L 0.245
            // and S 0.6 give t2 = 0.392 and t1 = 0.098.
            if (hlsColor.L < 0.5)
            {
                t2 = hlsColor.L * (1 + hlsColor.S);
            }
            else
            {
                t2 = (hlsColor.L + hlsColor.S) - (hlsColor.L * hlsColor.S);
            }

            t1 = 2 * hlsColor.L - t2;

            // Red, green and blue sample the hue shifted by +1/3, 0 and -1/3 of the circle.
            // SetColor wraps any sample that falls outside 0 to 1.
            double r = hue + (1D / 3D);
            double g = hue;
            double b = hue - (1D / 3D);

            double red = SetColor(t2, t1, r);
            double green = SetColor(t2, t1, g);
            double blue = SetColor(t2, t1, b);

            // scale values to 0 - 255
            rgbColor.R = (byte)(red * 255D);
            rgbColor.G = (byte)(green * 255D);
            rgbColor.B = (byte)(blue * 255D);
            rgbColor.A = (byte)(hlsColor.A * 255D);

            return rgbColor;
        }

        /// <summary>
        /// t1 receives the upper bound from HlsToRgb, t2 the lower bound, and t3 the wrapped hue
        /// position. The value rises over the first sixth, stays at the upper bound until one half,
        /// falls until two thirds, then stays at the lower bound. For hue 20, red samples 0.389 and
        /// gets 0.392. Blue samples -0.278, wraps to 0.722 and gets 0.098.
        /// </summary>
        private static double SetColor(double t1, double t2, double t3)
        {
            if (t3 < 0) t3++;
            if (t3 > 1) t3--;

            double color;
            if ((6.0 * t3) < 1) color = t2 + (t1 - t2) * 6.0 * t3;
            else if ((2.0 * t3) < 1) color = t1;
            else if ((3.0 * t3) < 2) color = t2 + (t1 - t2) * ((2D / 3D) - t3) * 6.0;
            else color = t2;

            return color;
        }

    }

}
