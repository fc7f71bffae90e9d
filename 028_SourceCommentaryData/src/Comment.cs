using System;
using Source.BibleData;

namespace Source.CommentaryData
{
    /// <summary>
    /// A comment and the verse ranges it is about.
    /// </summary>
    public class Comment
    {
        public Guid CommentId { get; set; }
        public string CommentText { get; set; }
        public string CommentTitle { get; set; }
        public VerseRangeCollection Location { get; set; }
    }
}
