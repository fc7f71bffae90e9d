using System;
using Source.BibleData;

namespace Component.WelcomeView.Data
{
	/// <summary>
	/// A text for the welcome panel
	/// </summary>
	public class WelcomeText
	{
		/// <summary>
		/// Id of the object
		/// </summary>
		public Guid WelcomeTextId { get; set; }

		/// <summary>
		/// Range of text in the Bible comparisen text.
		/// </summary>
		public VerseRangeCollection TextRange { get; set; }
	};
}
