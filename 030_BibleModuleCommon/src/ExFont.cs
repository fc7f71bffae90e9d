using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Bible.Module.Common
{
    /// <summary>
    /// Font description kept in the display configurations. A value left null means "not set", so
    /// the view keeps its own default for it. The configurations are saved with XmlSerializer,
    /// which cannot write the WPF colour, weight and style structures; they are written through
    /// the string properties at the end of this class.
    /// </summary>
    [Serializable]
    public class ExFont
    {
        public ExFont()
        {
        }

        public ExFont(double fontSize, Color fontColour, Color? bacgroundColour, string fontName, FontWeight fontWeight, FontStyle fontStyle)
        {
            FontSize = fontSize;
            FontColour = fontColour;
            BacgroundColour = bacgroundColour;
            FontName = fontName;
            FontWeightValue = fontWeight;
            FontStyle = fontStyle;
        }

        public double? FontSize { get; set; }

        public string FontName { get; set; }

        [XmlIgnore]
        public Color? FontColour { get; set; }

        [XmlIgnore]
        public Color? BacgroundColour { get; set; }

        [XmlIgnore]
        public FontWeight? FontWeightValue { get; set; }

        [XmlIgnore]
        public FontStyle? FontStyle { get; set; }

        #region XML form

        [XmlElement("FontColour")]
        public string FontColourText
        {
            get { return FontColour.HasValue ? FontColour.Value.ToString(CultureInfo.InvariantCulture) : null; }
            set { FontColour = String.IsNullOrEmpty(value) ? (Color?)null : (Color)ColorConverter.ConvertFromString(value); }
        }

        [XmlElement("BacgroundColour")]
        public string BacgroundColourText
        {
            get { return BacgroundColour.HasValue ? BacgroundColour.Value.ToString(CultureInfo.InvariantCulture) : null; }
            set { BacgroundColour = String.IsNullOrEmpty(value) ? (Color?)null : (Color)ColorConverter.ConvertFromString(value); }
        }

        [XmlElement("FontWeightValue")]
        public string FontWeightText
        {
            get { return FontWeightValue.HasValue ? new FontWeightConverter().ConvertToInvariantString(FontWeightValue.Value) : null; }
            set { FontWeightValue = String.IsNullOrEmpty(value) ? (FontWeight?)null : (FontWeight)new FontWeightConverter().ConvertFromInvariantString(value); }
        }

        [XmlElement("FontStyle")]
        public string FontStyleText
        {
            get { return FontStyle.HasValue ? new FontStyleConverter().ConvertToInvariantString(FontStyle.Value) : null; }
            set { FontStyle = String.IsNullOrEmpty(value) ? (System.Windows.FontStyle?)null : (System.Windows.FontStyle)new FontStyleConverter().ConvertFromInvariantString(value); }
        }

        #endregion
    }
}
