/*
 * Carries one import step's status message, progress value and error flag, all fixed at
 * construction because the setters are private.
 */
namespace Component.BooksTools.DockPanel
{
    public class ImportStepEventArgs
    {
        public string Message { get; private set; }
        public double ProgressPercentage { get; private set; }
        public bool IsError { get; private set; }

        /// <summary>
        /// Leaves Message null, ProgressPercentage zero and IsError false.
        /// </summary>
        public ImportStepEventArgs() { }
        public ImportStepEventArgs(string message, double progressPercentage, bool isError)
        {
            Message = message;
            ProgressPercentage = progressPercentage;
            IsError = isError;
        }
    }
}
