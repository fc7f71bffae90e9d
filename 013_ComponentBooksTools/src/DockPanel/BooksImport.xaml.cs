/*
 * A window that imports books from a chosen file using LegacyImportProcessor and shows progress
 * while it works. The import button disables both buttons, subscribes to the processor's step and
 * finish events, and then calls ProcessFile with the path, title and authors. Each step adds its
 * message to a text box, moves the progress bar, and calls DoEvents so the window can redraw. The
 * finish event turns the buttons back on and reports success or failure.
 */
using System;
using System.Windows;
using Bible.Common;
using Bible.Common.Actions;

namespace Component.BooksTools.DockPanel
{
	/// <summary>
	/// Interaction logic for BooksImport.xaml
	/// </summary>
	public partial class BooksImport : Window
	{
		/// <summary>
		/// Created once in the constructor and reused each time a file is picked.
		/// </summary>
		System.Windows.Forms.OpenFileDialog _dlgOpenFileDialog;
		public BooksImport()
		{
			InitializeComponent();
			Title=Properties.Resources.TitleBooksImport;
			_dlgOpenFileDialog=new System.Windows.Forms.OpenFileDialog();
			_dlgOpenFileDialog.DefaultExt="inf";
			_dlgOpenFileDialog.Filter=Properties.Resources.BooksSourceFileFilter;
			_dlgOpenFileDialog.Title=Properties.Resources.OpenFileText;
		}
		void _btnImport_Click(object sender,RoutedEventArgs e)
		{
			try
			{
				// The buttons stay disabled until the ImportFinished handler turns them back on.
				_btnCancel.IsEnabled=false;
				_btnImport.IsEnabled=false;
				_txtImportedFile.Text=string.Empty;
				IImportProcessor importProcessor=new LegacyImportProcessor();
				// Both handlers are attached before ProcessFile, so no step or finish event is
				// missed.
				importProcessor.ImportFinished+=(this.importProcessor_ImportFinished);
				importProcessor.ImportStep+=(this.importProcessor_ImportStep);
				importProcessor.ProcessFile(_txtFilePath.Text,_txtTitle.Text,_txtAuthors.Text);
				_pbImportProgress.Value=_pbImportProgress.Maximum;
			}
			catch(Exception exc)
			{
				MessengerInfoMessage.SendExceptionMessage(this,string.Format(Properties.Resources.FailedToImportBooksFromText,_txtFilePath.Text.Trim()),exc);
			}
		}
		void importProcessor_ImportStep(object sender,ImportStepEventArgs e)
		{
			if(!string.IsNullOrEmpty(e.Message))
			{
				_txtImportedFile.Text+=(e.Message+"\r\n");
			}
			// Values above 100 are skipped and the bar keeps its last value; for example, 150 is
			// ignored.
			if(e.ProgressPercentage<=100)
			{
				_pbImportProgress.Value=e.ProgressPercentage;
			}
			// DoEvents lets the window redraw the new text and progress between steps.
			CommonFunctions.DoEvents();
		}
		void importProcessor_ImportFinished(object sender,ImportFinishedEventArgs e)
		{
			_btnCancel.IsEnabled=true;
			_btnImport.IsEnabled=true;
			MessengerInfoMessage.SendMessage(this,e.Message,e.IsError ? MessageType.Error : MessageType.Information);
			CommonFunctions.DoEvents();
			if(e.IsError)
			{
				MessageBox.Show(this,Properties.Resources.ImportFailedText,Properties.Resources.ImportText,MessageBoxButton.OK,MessageBoxImage.Asterisk);
			}
			else
			{
				// Only a successful import fills the bar to 100; after an error the bar keeps its
				// last value.
				_pbImportProgress.Value=100;
				MessageBox.Show(this,Properties.Resources.ImportSucceededText,Properties.Resources.ImportText,MessageBoxButton.OK,MessageBoxImage.Asterisk);
			}
		}
		void _btnSelectFile_Click(object sender,RoutedEventArgs e)
		{
			// The path box is updated only when the WinForms dialog returns OK.
			if(_dlgOpenFileDialog.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{
				_txtFilePath.Text=_dlgOpenFileDialog.FileName;
			}
		}
		void _btnCancel_Click(object sender,RoutedEventArgs e)
		{
			Close();
		}
	}
}
