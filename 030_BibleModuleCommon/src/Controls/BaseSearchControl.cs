using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Bible.Module.Common.Controls
{
    /// <summary>
    /// Base of a search page in the search dialog. The search runs on BackgroundSearchWorker,
    /// whose events go to the virtual DoWork, ProgressChanged and RunWorkerCompleted; the page
    /// tells the dialog the outcome with DisplayMessage.
    /// </summary>
    public class BaseSearchControl : UserControl
    {
        public delegate void SearchFinishedHandler(object sender, SearchProgressEventArgs e);

        public delegate int GetSearchResultPanelHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised by DisplayMessage when a search has finished.
        /// </summary>
        public event SearchFinishedHandler SearchFinished;

        /// <summary>
        /// Asks the dialog which result panel (zero-based) the results go to.
        /// </summary>
        public event GetSearchResultPanelHandler GetSearchResultPanelNumber;

        /// <summary>
        /// The header of the page's tab in the search dialog.
        /// </summary>
        public string TabText { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Cancellable and reporting progress.
        /// </summary>
        protected BackgroundWorker BackgroundSearchWorker { get; private set; }

        public BaseSearchControl()
        {
            BackgroundSearchWorker = new BackgroundWorker
                                         {
                                             WorkerReportsProgress = true,
                                             WorkerSupportsCancellation = true
                                         };
            BackgroundSearchWorker.DoWork += DoWork;
            BackgroundSearchWorker.ProgressChanged += ProgressChanged;
            BackgroundSearchWorker.RunWorkerCompleted += RunWorkerCompleted;
        }

        /// <summary>
        /// Called by the dialog's Search button.
        /// </summary>
        public virtual void SearchClicked()
        {
        }

        /// <summary>
        /// Called by the dialog's Cancel button.
        /// </summary>
        public virtual void CancelClicked()
        {
        }

        /// <summary>
        /// Runs on the worker thread.
        /// </summary>
        protected virtual void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        protected virtual void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        protected virtual void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Hands the outcome of a search to the dialog (SearchFinished).
        /// </summary>
        protected void DisplayMessage(string message)
        {
            if (SearchFinished != null)
                SearchFinished(this, new SearchProgressEventArgs(message));
        }

        /// <summary>
        /// The result panel chosen in the dialog, or -1 when none is chosen or no dialog listens.
        /// </summary>
        protected int GetSearchResultPanelIndex()
        {
            if (GetSearchResultPanelNumber != null)
                return GetSearchResultPanelNumber(this, EventArgs.Empty);
            return -1;
        }
    }
}
