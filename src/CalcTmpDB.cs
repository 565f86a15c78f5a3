/*
 * Reads and writes CalcTmpM master records and their CalcTmpD detail rows through the shared
 * DataBase helper. Writes go through post, which runs prepare, track, update and head-office
 * update steps in that order inside one ReadCommitted transaction. Reads build SQL text, open a
 * connection for each call and return a DataSet. Every hand-built query keeps only rows with R = 0
 * on at least one table, and ID values pass through EscapeSql before being placed in quotes.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlTypes;
using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class CalcTmpDB
    {
        #region Public Functions
        /// <summary>
        /// The four DataBase calls must run in this order on the same transaction.
        /// prepareDsForUpdation readies the dataset for CalcTmpM and the entry mode, and the other
        /// three receive the table name and key column "CalcTmpMId". Commit runs only after all
        /// four return. Any exception is wrapped in a DALException that carries the dataset, so the
        /// method returns true or throws and never returns false.
        /// </summary>
        public bool post(CalcTmpDS calcTmpDS, EntryEnum entry)
        {
            DataBase dbObject = new DataBase();
            // Declared outside the try so that finally can reach it. It stays null if
            // GetConnection or BeginTransaction throws, which is why finally checks it before
            // Dispose.
            IDbTransaction tran = null;
            try
            {
                using (IDbConnection objConn = dbObject.GetConnection())
                {
                    tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbObject.prepareDsForUpdation(calcTmpDS, "CalcTmpM", entry);
                    dbObject.TrackUpdate(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    dbObject.UpdateDataset(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    dbObject.UpdateDataForHO(calcTmpDS, entry, tran, "CalcTmpM", "CalcTmpMId");
                    // Commit happens inside the using block, while the connection is still open.
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, calcTmpDS);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }

        /// <summary>
        /// Fills the caller's dataset in place by key column and value through FillDatasetByID and
        /// returns nothing. The connection is disposed as soon as the fill returns.
        /// </summary>
        public void fillByID(CalcTmpDS calcTmpDS, string calcTmpMId)
        {
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dbObject.FillDatasetByID(calcTmpDS, objConn, "CalcTmpMId", calcTmpMId);
            }
        }

        public DataSet getentityproperty(string calcTmpMId)
        {
            string commandText;
            DataSet dSet;
            // Each single quote in the ID is doubled by EscapeSql, so the value stays inside the
            // quoted literal.
            commandText = "SELECT CalcTmpM.* FROM CalcTmpM WHERE (CalcTmpM.R = 0)" +
                            " AND  CalcTmpM.CalcTmpMId='" + EscapeSql(calcTmpMId) + "'";
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        public DataSet getCalcTmpMList(string paraCondiString)
        {
            string commandText;
            DataSet dSet;

            // paraCondiString is spliced in unchanged after "AND", so the caller must pass a
            // complete SQL condition. Settings.dbNoLockString sits between the table name and
            // WHERE. The newest records by TNO come first.
            commandText = "SELECT CalcTmpMId,Dt,TmpName,UN,T FROM CalcTmpM " + Settings.dbNoLockString + " WHERE CalcTmpM.R = 0 AND " + paraCondiString +
                " ORDER BY CalcTmpM.TNO DESC";

            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        public DataSet getCalcTmps()
        {
            string commandText;
            DataSet dSet;

            // Returns only id and name pairs for rows where both R and T are 0, sorted
            // alphabetically by TmpName.
            commandText = "SELECT CalcTmpMId,TmpName FROM CalcTmpM " + Settings.dbNoLockString + " WHERE CalcTmpM.R = 0 AND CalcTmpM.T = 0 ORDER BY CalcTmpM.TmpName";

            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }


        public DataSet getCalcTmpByID(string calcTmpID)
        {
            // Because this is an inner join, a master with no detail rows returns an empty table.
            // Only detail rows with R = 0 are kept, and they come back in PrintOrder.
            string commandText = "SELECT CalcTmpM.CalcTmpMID, CalcTmpD.CalcTmpDID, CalcTmpD.Calctype, CalcTmpD.PrcntRate, CalcTmpD.Amount, " +
            " CalcTmpD.PrdSlabTrId, CalcTmpD.AmountType, CalcTmpD.AcmastId,CalcTmpD.PrintOrder" +
            " FROM CalcTmpM INNER JOIN " +
            " CalcTmpD ON CalcTmpM.CalcTmpMID = CalcTmpD.CalcTmpMId" +
            " WHERE CalcTmpD.R = 0 " +
            " AND CalcTmpM.CalcTmpMId ='" + EscapeSql(calcTmpID) + "' ORDER BY CalcTmpD.PRINTORDER";
            DataSet dSet;
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }
        #endregion

        /// <summary>
        /// Doubles every single quote, so O'Brien becomes O''Brien. A null value returns null, and
        /// string concatenation treats it as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
