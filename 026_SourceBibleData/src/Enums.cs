/*
 * Declares the numbering styles, Roman or Arabic, and the kinds of text part, whose conversion
 * goes through TextPartTypeConverter.
 */
using System;
using System.ComponentModel;

namespace Source.BibleData
{
    [Serializable()]
    public enum NumberingType
    {
        Roman,
        Arabic
    };

    [TypeConverter(typeof(Source.BibleData.TextPartTypeConverter))]
    public enum TextPartType
    {
        Text,
        MidTextTitle,
        JesusWords,
        ExtraInfoText,
        Quote,
        UnformattedChapterNumber
    };
}
