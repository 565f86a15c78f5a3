/*
 * Reads and writes AcUnicode rows through the DataBase helper, opening a new connection for each
 * call. post runs four helper steps on one transaction and commits only if all of them succeed.
 * fillByID loads rows by AcUnicodeId into the dataset. The list methods build SQL text, passing
 * the language value through EscapeSqlValue.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
    public class AcUnicodeDB
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null is returned as null, which concatenation turns into an empty
        /// literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Procedures
        public bool post(AcUnicodeDS acunicodeDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            //In Transaction 
            IDbTransaction trans = null;

            try
            {
                using (IDbConnection cnn = db.GetConnection())
                {
                    //Prepare Data setForPosting
                    trans = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The helper steps all use the same table and key names, and the last three
                    // share the transaction; an exception in any step skips Commit and reaches the
                    // caller.
                    db.prepareDsForUpdation(acunicodeDS, "AcUnicode", entry);
                    db.TrackUpdate(acunicodeDS, entry, trans, "AcUnicode", "AcUnicodeId");
                    db.UpdateDataset(acunicodeDS, entry, trans, "AcUnicode", "AcUnicodeId");
                    db.UpdateDataForHO(acunicodeDS, entry, trans, "AcUnicode", "AcUnicodeId");
                    trans.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // trans is still null if GetConnection or BeginTransaction throws, so it is
                // disposed only when a transaction was started.
                if (trans != null)
                {
                    trans.Dispose();
                }
            }
        }
        public void fillByID(AcUnicodeDS acunicodeDS, string acUnicodeID)
        {
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                db.FillDatasetByID(acunicodeDS, cnn, "AcUnicodeId", acUnicodeID);
            }
        }
        #endregion

        #region ListFills 
        /// <summary>
        /// Get AcUnicode List AcUnicodeId And AccountName
        /// </summary>
        /// <returns></returns>
        public DataSet getAcUnicodeList()
        {
            DataBase db = new DataBase();
            // The right join keeps every AcUnicode row with R=0 even when no account matches,
            // leaving Name null; acmast.R=0 sits in the join condition, so it removes matches
            // rather than rows.
            string strSql = " Select AcUnicode.AcUnicodeId, AcMast.Account as Name from Acmast " + Settings.dbNoLockString + " right join AcUnicode on AcUnicode.acmastid=AcMast.acmastid and acmast.R=0 where AcUnicode.R=0 ";
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        public DataSet getAccountListByLang(string strLang)
        {
            DataBase db = new DataBase();
            // Returns all columns of AcUnicode rows with R=0 and T=0 whose Lang exactly equals the
            // escaped argument.
            string strSql = " Select AcUnicode.* from AcUnicode " + Settings.dbNoLockString + " where AcUnicode.R=0 and AcUnicode.T=0 and Lang='" + EscapeSqlValue(strLang) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }
        #endregion
    }
}
