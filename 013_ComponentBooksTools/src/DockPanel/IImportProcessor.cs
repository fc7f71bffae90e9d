/*
 * Defines the contract for importing a book file: ProcessFile runs the import and reports progress
 * through ImportStep and the outcome through ImportFinished.
 */
namespace Component.BooksTools.DockPanel
{
    public interface IImportProcessor
    {
        event ImportFinishedEventHandler ImportFinished;
        event ImportStepEventHandler ImportStep;
        void ProcessFile(string filePath, string bookTitle, string author);
    }

    public delegate void ImportFinishedEventHandler(object sender, ImportFinishedEventArgs e);

    public delegate void ImportStepEventHandler(object sender, ImportStepEventArgs e);
}
