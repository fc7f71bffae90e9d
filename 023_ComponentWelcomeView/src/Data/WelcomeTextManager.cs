/*
 * Stores welcome texts as verse ranges in a SQL Server Compact database file in the application
 * root folder, one row per text keyed by a Guid and carrying a LastUsed timestamp. Every operation
 * builds its connection string from DataSource through CreateConnectionString and opens a fresh
 * connection. The readers turn a row back into a WelcomeText by parsing the stored TextLocation
 * string into a VerseRangeCollection, so that column holds what VerseRangeCollection.ToString
 * produced on insert. When a read hits SqlCeInvalidDatabaseFormatException, FixDatabase tries to
 * upgrade the file, and the same call is repeated if the upgrade reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Component.WelcomeView.Properties;
using Source.BibleData;
using System.Transactions;

namespace Component.WelcomeView.Data
{
	/// <summary>
	/// Handles the storage for welcome texts.
	/// </summary>
	public static class WelcomeTextManager
	{
		/// <summary>
		/// File name that DataSource combines with the application root folder.
		/// </summary>
		private const string WELCOME_SOURCE_FILENAME = "WelcomeBibleTexts.wt";

		/// <summary>
		/// Adds a new welcome text to the list.
		/// </summary>
		/// <param name="welcomeText">The text to add</param>
		public static void AddWelcomeText(WelcomeText welcomeText)
		{
			// An empty id is replaced with a new Guid and written back to the caller's object, so
			// the caller can refer to the stored row afterwards.
			if (welcomeText.WelcomeTextId == Guid.Empty)
			{
				welcomeText.WelcomeTextId = Guid.NewGuid();
			}

			string connectionStr = CreateConnectionString();
			// The delete and the insert share one TransactionScope, and Complete is reached only
			// after both statements succeed; an exception before it disposes the scope without
			// committing.
			using (TransactionScope transactionScope = new TransactionScope())
			{
				using (SqlCeConnection connection = new SqlCeConnection(connectionStr))
				{
					// Deleting any row with the same id first turns this into a replace: adding a
					// text whose id already exists overwrites it rather than duplicating it.
					string sqlCeCommand = "DELETE WelcomeText WHERE Id=@1";
					SqlCeCommand deleteCommand = new SqlCeCommand(sqlCeCommand, connection);
					deleteCommand.Parameters.AddWithValue("@1", welcomeText.WelcomeTextId);
					connection.Open();
					deleteCommand.ExecuteNonQuery();

					// Insert the welcome text.
					deleteCommand.CommandText = "INSERT INTO WelcomeText (Id, TextLocation, LastUsed) VALUES ( @1, @2, @3)";
					// The same command object is reused for the insert, so the delete's parameter
					// has to be cleared before the three insert values are bound.
					deleteCommand.Parameters.Clear();
					deleteCommand.Parameters.AddWithValue("@1", welcomeText.WelcomeTextId);
					deleteCommand.Parameters.AddWithValue("@2", welcomeText.TextRange.ToString());
					// A new text starts with the current time, which places it last in the
					// ascending LastUsed order that GetRandomWelcomeTextLocation reads from.
					deleteCommand.Parameters.AddWithValue("@3", DateTime.Now);
					deleteCommand.ExecuteNonQuery();
					transactionScope.Complete();
					connection.Close();
				}
			}
		}

		/// <summary>
		/// Get the location of the source file.
		/// </summary>
		private static string DataSource
		{
			get
			{
				return Path.Combine(CommonFunctions.GetApplicationRootFolder(),
					WELCOME_SOURCE_FILENAME);
			}
		}

		/// <summary>
		/// Returns the row with the oldest LastUsed, the first row of an ascending sort, and then
		/// stamps it with the current time, so repeated calls rotate through all texts: with rows
		/// last used at times 1 and 2, the time-1 row is returned and moves behind the other.
		/// Returns null when the table is empty or a read fails and no upgrade succeeds.
		/// </summary>
		public static WelcomeText GetRandomWelcomeTextLocation()
		{
			string connectionStr = CreateConnectionString();
			WelcomeText welcomeText = null;
			try
			{
				using (SqlCeConnection connection = new SqlCeConnection(connectionStr))
				{
					SqlCeCommand dataCommand = new SqlCeCommand();
					dataCommand.Connection = connection;
					dataCommand.CommandText = "SELECT Id, TextLocation, LastUsed FROM WelcomeText ORDER BY LastUsed ASC";
					connection.Open();
					using (SqlCeDataReader reader = dataCommand.ExecuteReader())
					{
						int depth = reader.Depth;
						if (reader.Read())
						{
							welcomeText = new WelcomeText();
							welcomeText.WelcomeTextId = reader.GetGuid(0);
							welcomeText.TextRange = new VerseRangeCollection(reader.GetString(1));
						}
					}

					// Update the last used
					if (welcomeText != null)
					{
						// The reader has been disposed by this point, which lets the same command
						// and open connection run the update.
						dataCommand.Parameters.Clear();
						dataCommand.CommandText = "UPDATE WelcomeText SET LastUsed = @1 WHERE Id = @2";
						dataCommand.Parameters.AddWithValue("@1", DateTime.Now);
						dataCommand.Parameters.AddWithValue("@2", welcomeText.WelcomeTextId);
						dataCommand.ExecuteNonQuery();
					}

					connection.Close();
				}
			}
			catch (SqlCeInvalidDatabaseFormatException)
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.FailedToReadRandomWelcomMessage,
					MessageType.FatalError);

				// After a successful upgrade the whole read is repeated; if the upgrade fails, the
				// method falls through and returns null.
				if (FixDatabase())
				{
					return GetRandomWelcomeTextLocation();
				}
			}
			catch (System.Exception)
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.FailedToReadRandomWelcomMessage,
					MessageType.FatalError);
			}
			return welcomeText;
		}

		/// <summary>
		/// Get the welcome text for a specific text identified by it id.
		/// </summary>
		/// <param name="welcomeTextId">The id of the welcome text to get.</param>
		/// <returns>The welcome text.</returns>
		public static WelcomeText GetWelcomeText(Guid welcomeTextId)
		{
			// An empty Guid is rejected with ArgumentNullException before any database access.
			if (welcomeTextId == Guid.Empty)
			{
				throw new ArgumentNullException("welcomeTextId");
			}

			string connectionStr = CreateConnectionString();
			WelcomeText welcomeText = null;
			try
			{
				using (SqlCeConnection connection = new SqlCeConnection(connectionStr))
				{
					SqlCeCommand dataCommand = new SqlCeCommand();
					dataCommand.Connection = connection;
					dataCommand.CommandText = "SELECT Id, TextLocation, LastUsed FROM WelcomeText WHERE Id=@id";
					dataCommand.Parameters.AddWithValue("@id", welcomeTextId);
					connection.Open();
					using (SqlCeDataReader reader = dataCommand.ExecuteReader())
					{
						int depth = reader.Depth;
						// The loop keeps the last matching row; because AddWelcomeText deletes an
						// existing id before inserting, one row per id is expected.
						while (reader.Read())
						{
							welcomeText = new WelcomeText();
							welcomeText.WelcomeTextId = reader.GetGuid(0);
							welcomeText.TextRange = new VerseRangeCollection(reader.GetString(1));
						}
					}
					connection.Close();
				}
			}
			catch (SqlCeInvalidDatabaseFormatException)
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.FailedToReadWelcomeMessage,
					MessageType.FatalError);

				if (FixDatabase())
				{
					return GetWelcomeText(welcomeTextId);
				}
			}
			catch (System.Exception)
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.FailedToReadWelcomeMessage,
					MessageType.FatalError);
			}
			// Null when no row has the id or the read failed.
			return welcomeText;
		}

		/// <summary>
		/// Deletes the row with the given id; a missing row is not an error, and unlike the
		/// readers, exceptions here reach the caller.
		/// </summary>
		internal static void RemoveWelcomeText(Guid welcomeTextId)
		{
			if (welcomeTextId == Guid.Empty)
			{
				throw new ArgumentNullException("welcomeTextId");
			}

			string connectionStr = CreateConnectionString();
			using (SqlCeConnection connection = new SqlCeConnection(connectionStr))
			{
				string sqlCeCommand = "DELETE WelcomeText WHERE Id=@1";
				SqlCeCommand deleteCommand = new SqlCeCommand(sqlCeCommand, connection);
				deleteCommand.Parameters.AddWithValue("@1", welcomeTextId);
				connection.Open();
				deleteCommand.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Creates the connection string to the data source.
		/// </summary>
		/// <returns>The connection string</returns>
		private static string CreateConnectionString()
		{
			return SqlCeDataManagerSupport.CreateConnectionString(DataSource);
		}

		/// <summary>
		/// Returns true only when SqlCeDataManagerSupport.UpgradeDatabase reports success; any
		/// exception, from the warning message or the upgrade, counts as failure, which stops the
		/// callers from retrying.
		/// </summary>
		private static bool FixDatabase()
		{
			try
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.TryingToUpgradeDataSourceMessage,
					MessageType.Warning);
				return SqlCeDataManagerSupport.UpgradeDatabase(DataSource);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Runs one parameterized statement on a fresh connection and repeats it after a successful
		/// upgrade on a format error; other exceptions reach the caller.
		/// </summary>
		private static void RunNonQuerySQL(string connectionStr, string sqlCeCommand, System.Collections.ObjectModel.Collection<SqlCeParameter> parameters)
		{
			try
			{
				using (SqlCeConnection connection = new SqlCeConnection(connectionStr))
				{
					SqlCeCommand command = new SqlCeCommand(sqlCeCommand, connection);
					command.Parameters.AddRange(parameters.ToArray());
					connection.Open();
					command.ExecuteNonQuery();
					connection.Close();
				}
			}
			catch (SqlCeInvalidDatabaseFormatException)
			{
				MessengerInfoMessage.SendMessage(
					Component.WelcomeView.Properties.Resources.ModuleName,
					Component.WelcomeView.Properties.Resources.FailedToExecuteCommand,
					MessageType.FatalError);

				if (FixDatabase())
				{
					RunNonQuerySQL(connectionStr, sqlCeCommand, parameters);
				}
			}
		}
	}
}
