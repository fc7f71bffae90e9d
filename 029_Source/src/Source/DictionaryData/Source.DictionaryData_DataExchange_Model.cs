/*
 * Describes a dictionary by title, short title, language and file path, and hands each read, save
 * and entry edit to the static DictionaryManager, passing its SourcePath. A dictionary made with
 * the parameterless constructor has no path until SaveDictionaryInfo assigns one. Until then the
 * entry methods pass SourcePath as it stands. Discovery searches the Dict folder under the
 * application root.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Bible.Common;
using Dictionary.Data.Resource;

namespace Source.DictionaryData
{
	public class DictionaryInfo
	{
		#region Constants

		/// <summary>
		/// Folder under the application root, used both for default save paths and for discovering
		/// dictionaries.
		/// </summary>
		private const string GLOBALDICTIONARYSFOLDER = "Dict";

		#endregion

		#region Private Members for Public Properties

		private string ms_strTitle;
		private string ms_strShortTitle;
		private string ms_strLanguage;
		private string ms_strSourcePath;

		#endregion

		#region Public Properties

		public string Title
		{
			get { return ms_strTitle; }
			set { ms_strTitle = value; }
		}

		public string ShortTitle
		{
			get { return ms_strShortTitle; }
			set { ms_strShortTitle = value; }
		}

		public string Language
		{
			get { return ms_strLanguage; }
			set { ms_strLanguage = value; }
		}

		public string SourcePath
		{
			get { return ms_strSourcePath; }
			// Private setter: only the path constructor or SaveDictionaryInfo sets the path.
			private set { ms_strSourcePath = value; }
		}

		#endregion

		#region Constructor

		public DictionaryInfo()	{ }

		public DictionaryInfo(string sourcePath)
		{
			this.SourcePath = sourcePath;
		}

		#endregion

		#region Public Methods
		
		public Collection<string> ReadAllEntries()
		{
			return Dictionary.Data.Resource.DictionaryManager.GetAllEntries(this.SourcePath);
		}

		public string ReadEntryExplanation(string entry)
		{
			return Dictionary.Data.Resource.DictionaryManager.ReadEntryExplanation(this.SourcePath, entry);
		}

		public void SaveDictionaryInfo()
		{
			// Only a null or empty path is filled in, e.g. ShortTitle "KJV" gives
			// root/Dict/KJV.dict; an existing path is kept, so changing ShortTitle later does not
			// change the path.
			if (string.IsNullOrEmpty(SourcePath))
				SourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER, this.ShortTitle + ".dict");

			Dictionary.Data.Resource.DictionaryManager.SaveDictionaryInfo(this);
		}

		public void DeleteDictionaryEntry(string entry)
		{
			Dictionary.Data.Resource.DictionaryManager.DeleteDictionaryEntry(this.SourcePath, entry);
		}

		public void AddDictionaryEntry(string entry, string description)
		{
			Dictionary.Data.Resource.DictionaryManager.AddDictionaryEntry(this.SourcePath, entry, description);
		}

		public void UpdateDictionaryEntry(string entry, string description)
		{
			Dictionary.Data.Resource.DictionaryManager.UpdateDictionaryEntry(this.SourcePath, entry, description);
		}

		/// <summary>
		/// Makes the same call as ReadAllEntries.
		/// </summary>
		public Collection<string> GetAllEntries()
		{
			return Dictionary.Data.Resource.DictionaryManager.GetAllEntries(this.SourcePath);
		}

		public static Collection<DictionaryInfo> FindAvailableDictionaries()
		{
			Collection<string> collPaths = new Collection<string>();
			// The collection holds a single folder, so only that folder is searched.
			collPaths.Add(Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALDICTIONARYSFOLDER));
			return Dictionary.Data.Resource.DictionaryManager.FindAvailableDictionaries(collPaths);
		}

		#endregion
	}
}
