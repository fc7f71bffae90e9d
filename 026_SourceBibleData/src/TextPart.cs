using System;
using System.Xml.Serialization;

namespace Source.BibleData
{
    /// <summary>
    /// A text part is a piece of verse text that has a specific verse type used to control how the text is displayed
    /// for in most cases this is just a default "normal text" type, but can also be other types ranging from a title within 
    /// a verse to a formatted quote.
    /// </summary>
    [Serializable]
    public class TextPart
    {
        /// <summary>
        /// XmlSerializer only reads and writes public settable members, so both fields are exposed
        /// through read/write properties.
        /// </summary>
        private string text;
        private TextPartType textType;

        /// <summary>
        /// The verse text.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// The type of text.
        /// </summary>
        public TextPartType TextType
        {
            get { return textType; }
            set { textType = value; }
        }

        /// <summary>
        /// A default constructor for serialization.
        /// </summary>
        public TextPart()
        {
        }

        /// <summary>
        /// A constructor used to create a simple hard coded text part.
        /// </summary>
        public TextPart(string text, TextPartType textType)
            : this()
        {
            // Text is not checked, so a part may hold null. VerseText then appends nothing for
            // that part but still adds its separating space.
            Text = text;
            TextType = textType;
        }
    }
}
