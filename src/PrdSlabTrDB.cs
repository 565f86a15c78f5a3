/*
 * Reads and saves PrdSlabTr records and their PrdSlabTrDet slabs through the shared DataBase
 * helper. Every method creates its own DataBase and opens a connection in a using block, so no
 * state is kept between calls. Each method then runs either inline SQL text or a stored procedure.
 * The two save methods share one sequence inside a single ReadCommitted transaction: prepare the
 * dataset, write the rows, then write the HO data. They commit only when every step has returned.
 * Read methods that put an id into SQL text double its single quotes first. Methods that take a
 * condition string append it after AND as given, so callers must pass a complete SQL predicate.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// This class handles all the database related functions of PrdSlabTr. It contains the code for CRUD operations and 
    /// fetching the data of PrdSlabTr from the database.
    /// </summary>
    public class PrdSlabTrDB
    {
        #region post

        /// <summary>
        /// Saves the changes of PrdSlabTr   
        /// </summary>
        /// <param name="prdSlabTrDS">A dataset containg data of PrdSlabTr changed to be saved</param> 
        /// <param name="entry">To determine whether to update or delete</param>
        /// <returns>true when the changes are saved</returns>
        /// <exception cref="DALException">Exceptions occurs during updation </exception>
        public bool post(PrdSlabTrDS prdSlabTrDS, EntryEnum entry)
        {
            // A fresh helper is made per call; nothing is shared with the other methods of this
            // class.
            DataBase dataBase = new DataBase();

            // Declared outside the try so the finally block can dispose it. It stays null if the
            // connection or BeginTransaction fails.
            IDbTransaction transaction = null;

            try
            {
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    // Every write below runs in this transaction. If any step throws, Commit is
                    // never reached.
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Prepares the PrdSlabTr table of the dataset for the given entry mode. It
                    // runs first, so the tracking and update steps see the prepared rows.
                    dataBase.prepareDsForUpdation(prdSlabTrDS, "PrdSlabTr", entry);

                    // Records the change in the same transaction before the rows are written.
                    // postEntryMode skips this step.
                    dataBase.TrackUpdate(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");
               
                    dataBase.UpdateDataset(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    // The HO data is written in the same transaction, so it commits together with
                    // the main update or not at all.
                    dataBase.UpdateDataForHO(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");
                   

                    // Commit runs inside the using block, while the connection is still open.
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the helper calls, reaches the caller as a
                // DALException that also carries the dataset passed in.
                throw new DALException("Updataion failure", ex, prdSlabTrDS);
            }
            finally
            {
                // Runs on success and on failure alike. The null check covers a failure before
                // BeginTransaction returned.
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        /// <summary>
        /// Saves the changes of PrdSlabTr based on the form Billing Entry Mode.
        /// </summary>
        /// <param name="prdSlabTrDS">A dataset containg data of PrdSlabTr changed to be saved</param> 
        /// <param name="entry">To determine whether to update or delete</param>
        /// <param name="billTypeSecurity">The entry mode security of the bill type</param>
        /// <returns>true when the changes are saved</returns>
        /// <exception cref="DALException">Exceptions occurs during updation </exception>
        public bool postEntryMode(PrdSlabTrDS prdSlabTrDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase dataBase = new DataBase();

            IDbTransaction transaction = null;

            try
            {
                // Runs before the dataset is prepared or written, so whatever it sets from
                // billTypeSecurity is already in place for those steps.
                Utility.fillEntryModeFlag(prdSlabTrDS, billTypeSecurity);

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    // Unlike post, this sequence has no TrackUpdate step. The row write and the HO
                    // write still share one transaction.
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    dataBase.prepareDsForUpdation(prdSlabTrDS, "PrdSlabTr", entry);

                    dataBase.UpdateDataset(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    dataBase.UpdateDataForHO(prdSlabTrDS, entry, transaction, "PrdSlabTr", "PrdSlabTrId");

                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, prdSlabTrDS);
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        #endregion

        #region Fill

        /// <summary>
        /// Fill dataset with all columns from one row based on the PrdSlabTr id passed as para
        /// </summary>
        /// <param name="prdSlabTrDS">the dataset to fill</param>
        /// <param name="prdSlabTrId">the value of the PrdSlabTr id of the row</param>      
        public void fillByID(PrdSlabTrDS prdSlabTrDS, string prdSlabTrId)
        {
            DataBase dataBase = new DataBase();
            // Loads the row whose PrdSlabTrId matches into the typed dataset. The connection
            // closes when the using block ends.
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(prdSlabTrDS, conn, "PrdSlabTrId", prdSlabTrId);
            }
        }
        #endregion
        #region
        /// <summary>
        /// Method accepts a PrdSlabTr id and returns the dataset with that row
        /// </summary>        
        /// <returns> A dataset with all columns of the PrdSlabTr row</returns>      
        public DataSet getentityproperty(string prdSlabTrId)
        {
            DataBase dataBase = new DataBase();
            // Null becomes an empty string and each quote is doubled, so a'b is sent as a''b. Only
            // rows with R = 0 are returned.
            string strCmd = "SELECT PrdSlabTr.* FROM PrdSlabTr WHERE (PrdSlabTr.R = 0) AND " +
                            " PrdSlabTr.PrdSlabTrId='" + (prdSlabTrId ?? string.Empty).Replace("'", "''") + "'";
           
            DataSet dstaion;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return dstaion;
        }
        #endregion

        #region ProductionSlab List

        /// <summary>
        /// Lists PrdSlabTr rows with R = 0 whose PrdSlabTypeId joins to an Allmast row with R = 0,
        /// highest TNO first. paraCondiString follows AND unescaped. An empty string would leave
        /// AND directly before ORDER BY and the query would not parse.
        /// </summary>
        public DataSet getPrdSlabTrList(string paraCondiString)
        {
            DataBase dataBase = new DataBase();
            // Settings.dbNoLockString is inserted after each table name, so both tables are read
            // with whatever hint that setting holds.
            string strQuery = " SELECT PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name ," +
                              " PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                              " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                              " FROM PrdSlabTr " + Settings.dbNoLockString +
                              " INNER JOIN Allmast " + Settings.dbNoLockString +
                              " ON PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                              " AND Allmast.R = 0 " +
                              " WHERE PrdSlabTr.R = 0 AND " + paraCondiString +
                              " ORDER BY PrdSlabTr.TNO DESC";

            DataSet dstaion;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dstaion;

        }

        /// <summary>
        /// Uses the same join and filters as getPrdSlabTrList, but also requires T = 0. It returns
        /// only the first row, ordered by TNO descending and then Dt descending when TNO ties.
        /// </summary>
        public DataSet getTopPrdSlabTrList(string paraCondiString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = " SELECT TOP 1 PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name ," +
                              " PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                              " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                              " FROM PrdSlabTr " + Settings.dbNoLockString +
                              " INNER JOIN Allmast " + Settings.dbNoLockString +
                              " ON PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                              " AND Allmast.R = 0 " +
                              " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " + paraCondiString +
                              " ORDER BY PrdSlabTr.TNO DESC ,PrdSlabTr.Dt DESC";

            DataSet dstaion;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dstaion;

        }

        /// <summary>
        /// Finds the PrdSlabTr of one slab type in force on wefDt. Among rows with R = 0 and T = 0
        /// whose DT is on or before the cleaned date, the highest TNO wins. Example: if TNO 3 is
        /// dated after wefDt and TNO 2 before it, the TNO 2 id is returned.
        /// </summary>
        public string getTopPrdSlabTrID(string prdSlabTypeId, string wefDt)
        {
            DataBase dataBase = new DataBase();
            // The date is normalised by Utility.CleanDate first. Its quotes are then doubled when
            // it is placed in the SQL text.
            wefDt = Utility.CleanDate(wefDt);
            string strQuery = " SELECT TOP 1 PrdSlabTr.PrdSlabTrId " +
                              " FROM PrdSlabTr " + Settings.dbNoLockString +
                              " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " +
                              " PrdSlabTypeId ='" + (prdSlabTypeId ?? string.Empty).Replace("'", "''") + "' AND DT <='" + (wefDt ?? string.Empty).Replace("'", "''") + "'" +
                              " ORDER BY PrdSlabTr.TNO DESC";

            object prdSlabTrID;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                prdSlabTrID = dataBase.ExecuteScalar(conn, CommandType.Text, strQuery);
            }

            // ExecuteScalar gives null when no row matches and DBNull for a NULL value. Both cases
            // return an empty string.
            if (prdSlabTrID != null && prdSlabTrID != System.DBNull.Value)
            {
                return prdSlabTrID.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Lists the id and Name of each PrdSlabTr with R = 0 for one slab type. Unlike the other
        /// list queries, it adds no lock hint and no ordering.
        /// </summary>
        public DataSet getPrdSlabTrNameByPrdSlabTypeID(string paraPrdSlabTypeID)
        {
            DataBase dataBase = new DataBase();
            string strQuery = " SELECT PrdSlabTrID, Name " +
                              " FROM PrdSlabTr " +
                              " WHERE R = 0 " +
                              " AND PrdSlabTypeId = '" + (paraPrdSlabTypeID ?? string.Empty).Replace("'", "''") + "'";

            DataSet dstaion;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dstaion;

        }

        /// <summary>
        /// Runs the stored procedure GetPrdSlabTrDet for one PrdSlabTr over a date range and
        /// returns its result sets.
        /// </summary>
        public DataSet getPeriodSlab(string prdSlabTrID, string fromDate, string toDate)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPrdSlabTrDet");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                // Both dates are parsed with DateTime.Parse under the current culture. A null or
                // unparsable string throws before the procedure runs.
                dataBase.addInParameter(cmd, "@fdt", DbType.DateTime, DateTime.Parse(fromDate));
                dataBase.addInParameter(cmd, "@Tdt", DbType.DateTime, DateTime.Parse(toDate));
                // Returning from inside the using block still closes the connection on the way
                // out.
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        /// <summary>
        /// Runs GetAmtSlabTrDet for one PrdSlabTr, with the amount passed as a Decimal parameter.
        /// </summary>
        public DataSet getAmountSlab(string prdSlabTrID, decimal amount)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetAmtSlabTrDet");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                dataBase.addInParameter(cmd, "@Amt", DbType.Decimal, amount);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        /// <summary>
        /// Joins each PrdSlabTr with R = 0 and T = 0 to its PrdSlabTrDetALL rows. It returns the
        /// detail name, subtype, subtype name and both provision columns. paraCondiString is
        /// appended as a raw predicate, and no ordering is applied.
        /// </summary>
        public DataSet getPrdSlabTrDetListBycondi(string paraCondiString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = " SELECT PrdSlabTr.PrdSlabTrID, " +
                              " PrdSlabTrDetALL.PrdSlabTrDetID, " +
                              " PrdSlabTrDetALL.Name, " +
                              " PrdSlabTrDetALL.PrdSlSubType, " +
                              " PrdSlabTrDetALL.PrdSlSubTypeName," +
                              "PrdSlabTrDetALL.Provision1,PrdSlabTrDetALL.Provision2 " +
                              " FROM PrdSlabTr " +
                              " INNER JOIN " +
                              " PrdSlabTrDetALL ON PrdSlabTr.PrdSlabTrID = PrdSlabTrDetALL.PrdSlabTrID " +
                              " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " + paraCondiString;

            DataSet dstaion;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dstaion;

        }

        /// <summary>
        /// Returns the PrdSlabTrDet id and Name rows of one PrdSlabTr in PrintOrder. No R or T
        /// filter is applied to these detail rows.
        /// </summary>
        public DataSet getPrdSlabs(string prdSlabTrId)
        {
            DataBase dataBase = new DataBase();
            string strQuery = " SELECT PrdSlabTrDetID, Name " +
                              " FROM PrdSlabTrDet" + Settings.dbNoLockString +
                              " WHERE PrdSlabTrDet.PrdSlabTrId ='" + (prdSlabTrId ?? string.Empty).Replace("'", "''") + "' Order by PrdSlabTrDet.PrintOrder";

            DataSet dstaion;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dstaion = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dstaion;

        }
        #endregion
    }
}
