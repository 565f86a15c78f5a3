/*
 * Purges and inspects rows in the DataForHo, DataForBrDet and DataForBr tables with SQL text run
 * through DataBase. Each method builds its own DataBase and opens a connection in a using block,
 * so the connection is released even on error, and runs one statement per connection. The delete
 * methods remove only rows with R=0 and T=0 that are older than an age cutoff and are either
 * flagged IsSync=1 or, for DataForBr, headers with no unsynced detail.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
    public class DataForHoDB
    {
        public void deleteSyncDataForHO()
        {
            try
            {
                DataBase dataBase = new DataBase();
                // getdate()-15 is SQL Server date arithmetic for the server's current time minus
                // 15 days, so only synced rows older than fifteen days are removed.
                string strSql = "Delete from DataForHo where IsSync=1 and CDT<getdate()-15 and R=0 and T=0 ";
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, strSql);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
        public string getLastPendingDataForHO()
        {
            DataBase dataBase = new DataBase();
            object objResult = null;
            try
            {
               
                // Sorting by CDT ascending and taking top 1 gives the creation time of the oldest
                // row still waiting to be synced.
                string strSql = "select top 1 CDT from DataForHo where IsSync=0 and R=0 and T=0 order by CDT ";
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            // No pending row makes ExecuteScalar return null, and a NULL CDT comes back as DBNull;
            // both end as an empty string, meaning nothing is pending.
            if (objResult != null && objResult != DBNull.Value)
            {
                return objResult.ToString();
            }
            return string.Empty;
        }
        public void deleteSyncDataForBR()
        {
            try
            {
                DataBase dataBase = new DataBase();
                string strSql = "Delete from DataForBrDet where IsSync=1 and EDt<getdate()-7 and R=0 and T=0 ";
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, strSql);
                }
                // This runs after the detail purge so that headers whose details were just removed
                // can qualify; a header stays while any of its DataForBrDet rows still has
                // IsSync=0.
                strSql = "Delete from DataForBr where DataForBrId not in " +
                         " (select DataForBrId from DataForBRDet where IsSync=0) and DataForBr.CDT<getdate()-7 and " +
                         " DataForBr.R=0 and DataForBr.T=0";
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, strSql);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
