/*
 * Reads and writes PinMast records. post and postEntryMode run inside a ReadCommitted transaction:
 * they check that the first row's Post is not already held by another record, then prepare the
 * dataset, write it and call UpdateDataForHO before committing. Any failure is rethrown as a
 * DALException carrying the dataset. The read methods build SELECT text against PinMastView with
 * Settings.dbNoLockString placed after the view name, doubling quotes in ID values, and each opens
 * its own connection.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class PinMastDB
    {
        public bool post(PinMastDS pinMastDS, EntryEnum entry)
        {
            DataBase database = new DataBase();
            IDbTransaction myTrans = null;
            try
            {
                using (IDbConnection conn = database.GetConnection())
                {
                    // The transaction is started before validation so that the duplicate lookup
                    // and the writes share it.
                    myTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    //validation starts
                    if (!validatePost(pinMastDS.Tables["PinMast"].Rows[0], entry, myTrans, database))
                    {
                        throw new Exception("DUPLICATE POST");
                    }
                    //validation ends
                    database.prepareDsForUpdation((DataSet)pinMastDS, "PinMast", entry);
                    database.TrackUpdate((DataSet)pinMastDS, entry, myTrans, "PinMast", "PinMastId");
                    database.UpdateDataset((DataSet)pinMastDS, entry, myTrans, "PinMast", "PinMastId");
                    database.UpdateDataForHO(pinMastDS, entry, myTrans, "PinMast", "PinMastId");

                    // Commit is reached only when validation and all writes succeed; any exception
                    // skips it, leaving the changes uncommitted.
                    myTrans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the duplicate-post exception, reaches callers as a
                // DALException, so this method never returns false.
                throw new DALException("Updataion failure", ex, (DataSet)pinMastDS);
            }
            finally
            {
                // myTrans is still null when GetConnection or BeginTransaction threw, so only a
                // started transaction is disposed.
                if (myTrans != null)
                {
                    myTrans.Dispose();
                }
            }
        }

        public bool postEntryMode(PinMastDS pinMastDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase database = new DataBase();
            IDbTransaction myTrans = null;
            try
            {
                // Entry-mode flags are written into the dataset from billTypeSecurity before any
                // connection opens; a failure here is wrapped like the others.
                Utility.fillEntryModeFlag((DataSet)pinMastDS, billTypeSecurity);
                using (IDbConnection conn = database.GetConnection())
                {
                    myTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    //validation starts
                    if (!validatePost(pinMastDS.Tables["PinMast"].Rows[0], entry, myTrans, database))
                    {
                        throw new Exception("DUPLICATE POST");
                    }
                    //validation ends
                    database.prepareDsForUpdation((DataSet)pinMastDS, "PinMast", entry);
                    database.UpdateDataset((DataSet)pinMastDS, entry, myTrans, "PinMast", "PinMastId");

                    database.UpdateDataForHO(pinMastDS, entry, myTrans, "PinMast", "PinMastId");
                    myTrans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, (DataSet)pinMastDS);
            }
            finally
            {
                if (myTrans != null)
                {
                    myTrans.Dispose();
                }
            }
        }
        public void fillByID(PinMastDS pinMastDS, string paraPinMastID)
        {
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                database.FillDatasetByID((DataSet)pinMastDS, conn, "PinMastId", paraPinMastID);
            }
        }

        /// <summary>
        /// A Post may belong to only one record. An empty Post (DBNull also gives an empty string)
        /// passes without a query. Otherwise the owner of that Post is looked up: none means valid;
        /// on Add any owner makes it invalid; on other entries it is valid only when the owner is
        /// this row, e.g. editing record 5 whose Post already belongs to record 5 passes, while one
        /// belonging to record 7 fails.
        /// </summary>
        private bool validatePost(DataRow myPinMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool isValid = true;
            if (myPinMastRow["Post"].ToString() != string.Empty)
            {
                string pinMastID = getPinMastIDByPost(myPinMastRow["Post"].ToString(), tran, dataBase);
                if (pinMastID != null && pinMastID != string.Empty)
                {
                    if (entry == EntryEnum.Add)
                    {
                        isValid = false;
                    }
                    else if (pinMastID != myPinMastRow["PinMastId"].ToString())
                    {
                        isValid = false;
                    }
                }
            }
            return isValid;
        }

        public DataSet getPinMastList(string paraCondiString)
        {
            // paraCondiString goes in verbatim after WHERE, so callers must pass a complete,
            // non-empty condition; results are ordered by TNO descending.
            string strSQL = "SELECT PinMastID, PinCode, Post, PostK ,T  FROM PinMastView " + Common.Settings.dbNoLockString + " WHERE " + paraCondiString + " ORDER BY TNO DESC";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        public DataSet getEntityProperty(string paraPinMastID)
        {
            // Returns every view column for a single PinMastID.
            string strSQL = "SELECT PinMastView.* FROM PinMastView  " + Common.Settings.dbNoLockString + " WHERE PinMastID ='" + escapeSql(paraPinMastID) + "'";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        private string getPinMastIDByPost(string paraPost, IDbTransaction tran, DataBase dataBase)
        {
            // Runs on the caller's transaction instead of a new connection, and matches on the
            // trimmed Post.
            string strSQL = "SELECT PinMastId FROM PinMast  " + Common.Settings.dbNoLockString + " WHERE Post ='" + escapeSql(paraPost.Trim()) + "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSQL);
        }

        public DataSet getPinAndPostList()
        {
            // Unfiltered list of every record, sorted by Post.
            string strSQL = "SELECT PinMastID, PinCode, Post  FROM PinMastView  " + Common.Settings.dbNoLockString + "  ORDER BY Post";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        public DataSet getByPinMastID(string paraPinMastID)
        {
            string strSQL = "SELECT PinMastID, PinCode, Post, PostK  FROM PinMastView  " + Common.Settings.dbNoLockString + "  WHERE PinMastID ='" + escapeSql(paraPinMastID) + "'";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }
        public string getDistrictIDByPinMastID(string paraPinMastID)
        {
            string strSQL = "SELECT DistrictID FROM PinMastView " + Common.Settings.dbNoLockString + " WHERE PinMastID = '" + escapeSql(paraPinMastID) + "'";
            DataBase database = new DataBase();
            object scalarValue;
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // Both a missing row and a NULL DistrictID come back as an empty string rather than
            // null.
            if (scalarValue != null && scalarValue != DBNull.Value)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same quote doubling as in OneTimeScriptDB: a'b becomes a''b, and null is returned
        /// unchanged.
        /// </summary>
        private static string escapeSql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
    }
}
