/*
 * Carries arguments for opening an image document, adding a description and a string-typed view of
 * the base document.
 */
using Bible.Common.Actions;
using System.Windows.Media.Imaging;

namespace Source.ImageData
{
	public class OpenImageDocumentEventArgs : OpenDocumentEventArgs
	{

		#region Properties

		public string Description { get; private set; }

		/// <summary>
		/// Casts the base value, so a non-string document passed to the constructor makes this
		/// getter throw.
		/// </summary>
		public new string Document { get { return (string)base.Document; } }

		#endregion

		#region Constructors

		public OpenImageDocumentEventArgs() : base() { }

		public OpenImageDocumentEventArgs(object document, string callerName, DocumentType documentType, string name, BitmapImage itemImage, string description, object tag) : base(document, callerName, documentType, name, itemImage, tag, true, null)

		{

			Description = description;

		}

		#endregion

	}
}
