/*
 * Maps each TextPartType value to a string from the project's localized resources and back, so the
 * enum can be shown and edited as readable text wherever a TypeConverter is used. The two methods
 * mirror each other over the same five resource strings, so a new enum member needs a branch in
 * both.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Source.BibleData.Properties;

namespace Source.BibleData
{
    /// <summary>
    /// Converts a TextPartType enumeration value to its localized string
    /// and vice versa
    /// </summary>
    public class TextPartTypeConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The cast expects a string: any other type throws InvalidCastException, and null
            // passes the cast but throws NullReferenceException at the first Equals call.
            string sText = (string)value;

            TextPartType oTextPartType = TextPartType.Text;

            // Text must equal a resource string exactly, with matching case; anything else falls
            // through to the ArgumentException below.
            if (sText.Equals(Resources.BibleTextTypeExtraInfoText))
                oTextPartType = TextPartType.ExtraInfoText;
            else if (sText.Equals(Resources.BibleTextTypeMidTextTitle))
                oTextPartType = TextPartType.MidTextTitle;
            else if (sText.Equals(Resources.BibleTextTypeJesusWords))
                oTextPartType = TextPartType.JesusWords;
            else if (sText.Equals(Resources.BibleTextTypeQuote))
                oTextPartType = TextPartType.Quote;
            else if (sText.Equals(Resources.BibleTextTypeText))
                oTextPartType = TextPartType.Text;
            else throw new ArgumentException("Unknown type to convert from string");

            return oTextPartType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Culture and destinationType are ignored: the result is always the localized string,
            // and a value that is not a boxed TextPartType throws while unboxing.
            TextPartType textPartType = (TextPartType)value;

            string sTextPartType = string.Empty;
            switch (textPartType)
            {
                case TextPartType.ExtraInfoText: sTextPartType = Resources.BibleTextTypeExtraInfoText; break;
                case TextPartType.MidTextTitle: sTextPartType = Resources.BibleTextTypeMidTextTitle; break;
                case TextPartType.JesusWords: sTextPartType = Resources.BibleTextTypeJesusWords; break;
                case TextPartType.Quote: sTextPartType = Resources.BibleTextTypeQuote; break;
                case TextPartType.Text: sTextPartType = Resources.BibleTextTypeText; break;
                default: throw new ArgumentException("Unknown type to convert to string");
            }

            return sTextPartType;
        }
    }
}
