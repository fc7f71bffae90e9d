/*
 * Carries an image location and a description as two plain settable strings, with no checks; both
 * stay null until assigned.
 */
namespace Component.ImageViewer.Objects
{
	using System.Collections.ObjectModel;

	public class ViewDisplayArguments
	{
		#region Variables

		private string _ImageLocation;
		private string _Description;

		#endregion Variables


		#region Properties

		public string ImageLocation
		{
			get
			{
				return _ImageLocation;
			}
			set
			{
				_ImageLocation = value;
			}
		}
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				_Description = value;
			}
		}

		#endregion Properties


		#region Constructors and Destructors

		public ViewDisplayArguments()
		{ }

		/// <summary>
		/// Stores the first argument as ImageLocation; the collection argument is not kept
		/// anywhere, and Description stays null.
		/// </summary>
		public ViewDisplayArguments(string verseNumber, Collection<string> somethingToSelect)
			: this()
		{
			ImageLocation = verseNumber;
		}

		#endregion Constructors and Destructors
	}
}
