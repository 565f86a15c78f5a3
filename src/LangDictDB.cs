/*
 * Maintains LangDict, which maps English words to words in other languages. post first checks,
 * inside its transaction, whether any LangDict row already holds the same English word. It rejects
 * a duplicate with an exception before writing. The lookup methods return the translation for the
 * language in Settings.generalSetting.lang or for a given code, and an empty string when no row is
 * found.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	public class LangDictDB
	{
		#region Fill
		public void fillByID(LangDictDS langDictDS, string langDictId)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(langDictDS, cn, "LangDictId", langDictId);
			}
		}

		#endregion

		#region API
		/// <summary>
		/// Opens a ReadCommitted transaction, runs the duplicate check on it, then prepares,
		/// tracks, updates and commits. The transaction is disposed in finally, whether or not
		/// Commit was reached.
		/// </summary>
		public bool post(LangDictDS langDictDS, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			IDbTransaction tran = null;
			try
			{
				using (IDbConnection cn = dataBase.GetConnection())
				{
					tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
					// The check reads through tran, so it runs on the same connection as the
					// writes that follow.
					if(!this.validateEngWord(langDictDS.Tables["LangDict"].Rows[0], entry, tran, dataBase))
					{
						throw new Exception("DUPLICATE : THIS ENGLISH WORD ALREADY FOUND");
					}

					dataBase.prepareDsForUpdation(langDictDS, "LangDict", entry);
					dataBase.TrackUpdate(langDictDS, entry, tran, "LangDict", "LangDictId");
					dataBase.UpdateDataset(langDictDS, entry, tran, "LangDict", "LangDictId");
					dataBase.UpdateDataForHO(langDictDS, entry, tran, "LangDict", "LangDictId");
					tran.Commit();
					return true;
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (tran != null)
					tran.Dispose();
			}
		}
		#endregion

		#region Custom Methods
		/// <summary>
		/// Returns the LangWord for englishWord in the configured language, or an empty string when
		/// the result is null.
		/// </summary>
		public string getWordByEnglisth(string englishWord)
		{
			string strQuery = "SELECT LangWord FROM LangDict " + Settings.dbNoLockString
				+ " WHERE R = 0 AND T = 0 AND EngWord ='" + sqlSafe(englishWord) 
				+ "' AND Lang ='" + sqlSafe(Settings.generalSetting.lang) + "'";
			object valuereturned ;
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			if (valuereturned != null)
			{
				return valuereturned.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Lists dictionary entries for the configured language, trimmed before the comparison.
		/// </summary>
		public DataSet getLangDictList()
		{
			string strQuery = "SELECT LangDictID, EngWord, LangWord, Lang , MID ,T FROM LangDict WHERE R = 0 AND T = 0 AND LANG ='" + sqlSafe(Settings.generalSetting.lang.Trim()) + "'";
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}
		
		#endregion

		#region Private Methods
		/// <summary>
		/// An empty EngWord skips the check. Otherwise, a found id makes an Add invalid, but makes
		/// an edit invalid only when that id differs from the row's own LangDictId. For example,
		/// editing row 7 whose word resolves to 7 passes, while a word resolving to 9 fails.
		/// </summary>
		private bool validateEngWord(DataRow myLangDictRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			bool isValid = true;
			if(myLangDictRow["EngWord"].ToString() != string.Empty)
			{
				string existingLangDictId = this.getLangDictIdByEngWord(myLangDictRow["EngWord"].ToString(), tran, dataBase);
				if (existingLangDictId != null && existingLangDictId != string.Empty)
				{
					if (entry == EntryEnum.Add)
					{
						isValid = false;
					}
					else if (existingLangDictId != myLangDictRow["LangDictId"].ToString())
					{
						isValid = false;
					}
				}
			}
			return isValid;
		}

		/// <summary>
		/// Looks up by EngWord alone, with no R, T or Lang filter, so a row in any language or
		/// state counts as a duplicate. With several matches, ExecuteScalar returns the first row's
		/// id.
		/// </summary>
		private string getLangDictIdByEngWord(string engWord, IDbTransaction tran, DataBase dataBase)
		{
			string strQuery = "SELECT LangDictId FROM LangDict " + Settings.dbNoLockString
				+ " WHERE  EngWord ='" + sqlSafe(engWord) + "'";
			return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strQuery); 
		}

		private static string sqlSafe(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}


		#endregion

		#region public method

		/// <summary>
		/// Same lookup as getWordByEnglisth, but with the language code passed in.
		/// </summary>
		public string getByWord(string engWord, string langCode)
		{
			string strQuery = " SELECT LangWord FROM LangDict " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0"
				+ " AND EngWord ='" + sqlSafe(engWord)	+ "' AND Lang ='" + sqlSafe(langCode) + "'";
			object valuereturned ;
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			if (valuereturned != null)
			{
				return valuereturned.ToString();
			}
			return string.Empty;
		}
		#endregion
		
	}
}
