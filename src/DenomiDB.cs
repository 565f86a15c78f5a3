/*
 * Reads and saves Denomi records, allowing at most one per LocId and Dt among rows with R=0 and
 * T=0. post wraps the duplicate check and the DataBase save steps in one ReadCommitted
 * transaction, so they commit together or not at all. The other methods each run a single SELECT
 * on their own connection and add Settings.dbNoLockString after the table name.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class DenomiDB
    {
        public Boolean post(DataSet denomiDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    // The transaction lives on the using-scoped connection; the finally block
                    // disposes it, and nothing is committed unless Commit is reached.
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if ((entry == EntryEnum.Add) || (entry == EntryEnum.Edit))
                    {
                        // Only the first Denomi row is checked, so the data set is expected to
                        // hold one Denomi header row; Delete entries skip the check entirely.
                        if (!validateDate(denomiDS.Tables["Denomi"].Rows[0], entry, tran, dataBase))
                            throw new Exception("DUPLICATE ENTRY");
                    }
                    // Order matters here: the data set is prepared, change tracking is written,
                    // the rows are saved and then a DataForHO entry is made, all under tran and
                    // before Commit.
                    dataBase.prepareDsForUpdation(denomiDS, "Denomi", entry);
                    dataBase.TrackUpdate(denomiDS, entry, tran, "Denomi", "DenomiId");
                    dataBase.UpdateDataset(denomiDS, entry, tran, "Denomi", "DenomiId");
                    dataBase.UpdateDataForHO(denomiDS, entry, tran, "Denomi", "DenomiId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception exp)
            {
                // Any failure, including the DUPLICATE ENTRY exception above, is wrapped in
                // DALException with the data set attached.
                throw new DALException("Updataion failure",exp,denomiDS);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }
        public void fillByID(DataSet denomiDS, string denomiId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(denomiDS, conn, "DenomiId", denomiId);
            }
        }
        private Boolean validateDate(DataRow myDenomiRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            Boolean IsSucess = true;
            // The date goes through Utility.CleanDate before the lookup so that it can be compared
            // with the stored Dt text.
            string tmpDenomiID = getDenomiIdDByDate(Utility.CleanDate(myDenomiRow["Dt"].ToString()), myDenomiRow["LocId"].ToString(), tran, dataBase);
            // Example: editing record A whose date and location already belong to A passes; if
            // they belong to record B it fails; on Add, any match at all fails.
            if (!string.IsNullOrEmpty(tmpDenomiID))
            {
                if (entry == EntryEnum.Add)
                {
                    IsSucess = false;
                }
                else
                {
                    if (tmpDenomiID != myDenomiRow["DenomiId"].ToString())
                    {
                        IsSucess = false;
                    }
                }
            }
            return IsSucess;
        }
        public DataSet getentityproperty(String denomiId)
        {   
            // Single quotes are doubled so the ID stays inside the string literal; a null ID
            // concatenates as an empty literal.
            string strSql = "SELECT Denomi.* FROM Denomi " + Settings.dbNoLockString + " WHERE (Denomi.R = 0) AND Denomi.DenomiId='" + (denomiId == null ? null : denomiId.Replace("'", "''")) + "'";
            DataSet dsResult;
             DataBase dataBase = new DataBase();
            using (IDbConnection conn=dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
            
        }
        public DataSet getDenominationList(string filterCondition)
        {
            // filterCondition is appended verbatim as SQL after AND, so it must be a complete
            // boolean expression; rows come back with the newest TNO first.
            string strSql = "SELECT DenomiID, Dt, OpCash, OpDenomiCash, ClCash, ClDenomiCash,T " +
                            " FROM Denomi " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + filterCondition + " ORDER BY TNO desc" ;
            DataSet dsResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
        private string getDenomiIdDByDate(string strDt, string strLocId, IDbTransaction tran, DataBase dataBase)
        {
             string strSql = "SELECT DenomiId from Denomi " + Settings.dbNoLockString + " where R= 0 AND T = 0 " +
                             " AND LocId ='" + strLocId + "' AND Dt ='" + strDt + "'";
             // The cast expects DenomiId as a string; no match gives null, which validateDate
             // treats as no duplicate.
             return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSql);
        }
        public DataSet getDenomination(string dt, string locId)
        {    
            string strSql = "SELECT Denomi.* FROM Denomi " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 " +
                            " AND Dt = '" + (dt == null ? null : dt.Replace("'", "''")) + "' AND LocId ='" + (locId == null ? null : locId.Replace("'", "''")) + "'";
            DataSet dsResult;
             DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
    }
}
