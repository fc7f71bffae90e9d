using System;
using System.Xml.Serialization;

namespace Component.WelcomeView.Data
{
	/// <summary>
	/// Configuration object that is stored in xml.
	/// </summary>
	[Serializable]
	public class WelcomeConfiguration
	{
		/// <summary>
		/// Show the welcome text at startup and exit of Bible Explorer?
		/// </summary>
		public bool ShowAtStartup { get; set; }

		/// <summary>
		/// Initializes a new instance of the WelcomeConfiguration class.
		/// </summary>
		public WelcomeConfiguration()
		{
			// Defaults to true, so a user with no saved configuration sees the panel at startup.
			ShowAtStartup = true;
		}
	}
}
