/*
 * Saves and reads AcPartyHead rows through the DataBase helper. post marks the DataSet with a
 * PrepareDSForUpdation extended property and opens a ReadCommitted transaction. It rejects the
 * save when a prefix in the first table already belongs to another head, then writes with
 * UpdateDataset and UpdateDataForHO before committing. The prefix lookup runs inside that same
 * transaction, while fill and getByAcPartyHdPropertyList each open their own connection for a
 * single read.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Common;
using System.Data.OracleClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Common;

namespace DataAccess
{
    public class AcPartyHeadDB
    {
        public bool post(DataSet ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
                // The flag is added only when absent, because ExtendedProperties.Add throws on a
                // key that is already present, so calling post twice on one DataSet still works.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    tran = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // The check comes before both writes, so a duplicate throws before anything is
                    // written; the finally block then disposes the uncommitted transaction.
                    if (!validateDuplicateAcPartyHdPfix(ds, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE SEARCHPFIX");
                    }


                    dataBase.UpdateDataset(ds, entry, tran, "AcPartyHead", "AcPartyHeadId");
                    // Both writes use tran, so the Commit on the next line covers them together.
                    dataBase.UpdateDataForHO(ds, entry, tran, "AcPartyHead", "AcPartyHeadId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }


        /// <summary>
        /// Returns false at the first row whose non-empty AcPartyHdPfix is already stored under a
        /// different AcPartyHeadId. Rows with an empty prefix, or whose prefix maps to their own
        /// id, pass. For example, a prefix stored for id 5 passes a row with id 5 but fails a row
        /// with id 7.
        /// </summary>
        private bool validateDuplicateAcPartyHdPfix(DataSet ds, IDbTransaction tran, DataBase dataBase)
        {
            bool isDuplicateNotExists = true;
            string existsAcPartyHeadId;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["AcPartyHdPfix"].ToString() != string.Empty)
                {
                    existsAcPartyHeadId = getAcPartyHeadIdByAcPartyHdPfix
                        (dr["AcPartyHdPfix"].ToString(), tran, dataBase);
                    if (existsAcPartyHeadId != string.Empty && existsAcPartyHeadId != dr["AcPartyHeadId"].ToString())
                    {
                        isDuplicateNotExists = false;
                        break;
                    }
                }
            }
            return isDuplicateNotExists;
        }


        private string getAcPartyHeadIdByAcPartyHdPfix(string acPartyHdPfix, IDbTransaction tran, DataBase dataBase)
        {

            object result;

            string commandText = "SELECT AcPartyHeadId from AcPartyHead " + Settings.dbNoLockString
                    + " where AcPartyHead.AcPartyHdPfix ='" + (acPartyHdPfix ?? string.Empty).Replace("'", "''") + "'";
            result = dataBase.ExecuteScalar(tran, CommandType.Text, commandText);
            // When no match comes back, the result is an empty string, which the caller reads as
            // an unused prefix.
            if (result != null)
                return result.ToString();
            else
                return string.Empty;

        }


        public void fill(DataSet ds)
        {
            string commandText = "SELECT * FROM AcPartyHead WHERE R = 0 AND T = 0";
            DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
            {
                // The rows go into the caller's DataSet under the table name AcPartyHead rather
                // than into a new DataSet.
                dataBase.FillDataset(connection, CommandType.Text, commandText, ds, new string[] { "AcPartyHead" });
            }
        }


        public DataSet getByAcPartyHdPropertyList(string acPartyHdPfix)
        {
            string commandText = "SELECT AcPartyHead.* FROM AcPartyHead " + Settings.dbNoLockString
                   + " WHERE AcPartyHdPfix ='" + (acPartyHdPfix ?? string.Empty).Replace("'", "''") + "" +
                   "' AND R = 0 AND T= 0";

            DataSet dataSet;
            DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
            return dataSet;
        }

    }
}
