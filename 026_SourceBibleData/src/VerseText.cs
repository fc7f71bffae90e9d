using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Source.BibleData
{
    /// <summary>
    /// This class stores a verse and all of the text parts that the verse is broken into.
    /// 
    /// A verse is comprised of a list of text parts and the text that each part includes.
    /// Each text part has a text type that can be used to specify if it is a normal piece of verse 
    /// test or if it has some special meaning like displaying bold, or a chapter title that should
    /// display it's self starting on a new line.
    /// </summary>
    [Serializable]
    public class VerseText : IComparable
    {
        private BibleInfo bible;
        private Collection<TextPart> textParts;
        private float score;
        private VerseNumber location;
        private object tag;

        /// <summary>
        /// The Bible that the verse originates from.
        /// </summary>
        public BibleInfo Bible
        {
            get { return bible; }
            set { bible = value; }
        }

        /// <summary>
        /// The list of text parts that make a verse.
        /// </summary>
        public Collection<TextPart> TextParts
        {
            get { return textParts; }
            set { textParts = value; }
        }

        /// <summary>
        /// The match score of this article to some other article, this is a value from 0 - 1 where
        /// 1 is a 100% match and 0 is no match.  The match can be based off of any algorithm, so it
        /// should not be depended on for accuracy.
        /// </summary>
        [XmlIgnore]
        public float Score
        {
            // Score has a private setter and is not serialized. Only the four-argument constructor
            // sets it, so a verse built any other way or read back from XML has a score of 0.
            get { return score; }
            private set { score = value; }
        }

        /// <summary>
        /// Title of the verse.
        /// </summary>
        [XmlIgnore]
        public string TextTitle
        {
            get
            {
                // TextParts has a public setter and may be null. In that case, and when no part
                // matches, the property returns an empty string rather than null.
                if (TextParts != null)
                {
                    StringBuilder builder = new StringBuilder();

                    foreach (TextPart part in TextParts)
                    {
                        if (part.TextType == TextPartType.MidTextTitle)
                        {
                            builder.Append(part.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        // This drops the space appended after the last matching part. For example,
                        // "In" and "the" build "In the " and return "In the". The same trim is
                        // used in TextExtraInformation and Text, so parts are always joined by
                        // single spaces.
                        builder.Length = builder.Length - 1;
                        return builder.ToString();
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Verse extra information.
        /// </summary>
        [XmlIgnore]
        public string TextExtraInformation
        {
            get
            {
                if (TextParts != null)
                {
                    StringBuilder builder = new StringBuilder();

                    foreach (TextPart part in TextParts)
                    {
                        if (part.TextType == TextPartType.ExtraInfoText)
                        {
                            builder.Append(part.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        builder.Length = builder.Length - 1;
                        return builder.ToString();
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Verse text.
        /// </summary>
        [XmlIgnore]
        public string Text
        {
            get
            {
                if (TextParts != null)
                {
                    StringBuilder builder = new StringBuilder();

                    foreach (TextPart part in TextParts)
                    {
                        // Only these three types make up the readable verse. Titles and extra
                        // information are left out here and returned by TextTitle and
                        // TextExtraInformation instead.
                        if (part.TextType == TextPartType.Text ||
                            part.TextType == TextPartType.Quote ||
                            part.TextType == TextPartType.JesusWords)
                        {
                            builder.Append(part.Text);
                            builder.Append(" ");
                        }
                    }

                    if (builder.Length > 0)
                    {
                        builder.Length = builder.Length - 1;
                        return builder.ToString();
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// The location of the verse inside the Bible.
        /// </summary>
        public VerseNumber Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// This tag can be used to store any arbitrary information.
        /// </summary>
        [XmlIgnore]
        public object Tag
        {
            get { return tag; }
            private set { tag = value; }
        }

        /// <summary>
        /// The default constructor, used for serialization.
        /// </summary>
        public VerseText()
        {
            // The other constructors chain here so that the collection exists before they add to
            // it.
            TextParts = new Collection<TextPart>();
        }

        /// <summary>
        /// Creates a verse with a single normal text part and a match score.
        /// </summary>
        public VerseText(BibleInfo bible, VerseNumber verseNumber, string verseText, float score)
            : this()
        {
            Bible = bible;
            Location = verseNumber;
            // The whole verse becomes one Text part. Text then returns verseText unchanged, and
            // TextTitle and TextExtraInformation return "".
            TextParts.Add(new TextPart(verseText, TextPartType.Text));
            Score = score;
        }

        /// <summary>
        /// Creates a verse with a single normal text part.
        /// </summary>
        public VerseText(BibleInfo bible, VerseNumber verseNumber, string verseText)
            : this()
        {
            Bible = bible;
            Location = verseNumber;
            TextParts.Add(new TextPart(verseText, TextPartType.Text));
        }

        /// <summary>
        /// Creates a verse without any text parts.
        /// </summary>
        public VerseText(BibleInfo bible, VerseNumber verseNumber)
            : this()
        {
            Bible = bible;
            Location = verseNumber;
        }

        /// <summary>
        /// This method allows you to compare this verse to another and determine which is ordered first within 
        /// the Bible.
        /// </summary>
        /// <param name="obj">The other verse text.</param>
        public int CompareTo(Object obj)
        {
            // Casting throws InvalidCastException when obj is not a VerseText, and a null obj or
            // either Location being null throws NullReferenceException. The order is the
            // culture-sensitive string comparison of both locations' ToString() text.
            return this.Location.ToString().CompareTo(((VerseText)obj).Location.ToString());
        }

        /// <summary>
        /// Gets the location title for verses view.
        /// </summary>
        /// <param name="shortName">If true return the short book name, otherwise return the long book name.</param>
        public string GetLocationTitle(bool shortName)
        {
            // Both Bible and Location must be set, or this throws. A verse made with the default
            // constructor has neither until they are assigned.
            return Location.ToString(Bible.BibleBooks, shortName);
        }
    }
}
