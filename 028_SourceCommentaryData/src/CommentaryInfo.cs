/*
 * Describes one commentary file and forwards every read, write and delete of its comments to
 * CommentaryManager, keyed by SourcePath. A commentary made with the parameterless constructor has
 * no SourcePath until SaveCommentaryInfo sets one, so save it before using the comment methods.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Bible.Common;
using Source.BibleData;
using Source.CommentaryData.Resource;

namespace Source.CommentaryData
{
    /// <summary>
    /// A commentary source file (*.cm) and the comments stored in it.
    /// </summary>
    public class CommentaryInfo
    {
        /// <summary>
        /// Subfolder of the application root that holds the shared commentary files; the default
        /// save path and FindAvailableCommentaries both use it.
        /// </summary>
        private const string GLOBALCOMMENTARIESFOLDER = "Cmnt";

        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Language { get; set; }
        public string SourcePath { get; private set; }

        public CommentaryInfo() { }
        public CommentaryInfo(string sourcePath)
        {
            SourcePath = sourcePath;
        }

        public void SaveCommentaryInfo()
        {
            // A new commentary gets a file named after its ShortName, e.g. "abc" gives Cmnt\abc.cm
            // under the application root.
            if (string.IsNullOrEmpty(SourcePath))
            {
                SourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALCOMMENTARIESFOLDER, ShortName + ".cm");
            }

            // Runs after the default path is set, so the manager gets a SourcePath even for a new
            // commentary.
            CommentaryManager.SaveCommentaryInfo(this);
        }

        public static ObservableCollection<CommentaryInfo> FindAvailableCommentaries()
        {
            // Only this one global folder is searched.
            return CommentaryManager.GetAvailalbeCommentaries(new Collection<string>
            {
                Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALCOMMENTARIESFOLDER)
            });
        }

        public Collection<Comment> GetCommentFor(VerseNumber verseNumber)
        {
            return CommentaryManager.GetCommentFor(SourcePath, verseNumber);
        }

        public void UpdateComment(Comment comment)
        {
            CommentaryManager.AddOrUpdateComment(SourcePath, comment);
        }

        public void DeleteComment(Guid commentId)
        {
            CommentaryManager.DeleteComment(SourcePath, commentId);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
