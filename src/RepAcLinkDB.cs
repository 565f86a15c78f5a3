/*
 * Saves and reads RepAcLink rows keyed by AcMastID, along with their RepAcLinkDet details. post
 * runs the prepare, track, update and HO sequence in one ReadCommitted transaction. postOrder
 * instead writes a plain DataSet, only in Edit mode, after prepareDsForUpdationWithoutEDT. The
 * lookup methods open a connection on a fresh DataBase helper and filter on R = 0 and T = 0. They
 * double single quotes in ids, and the scalar lookups return an empty string when nothing is
 * found.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// This class handles all the database related functions of RepAcLink. It contains the code for CRUD operations and 
    /// fetching the data of report account links from the database.
    /// </summary>
    public class RepAcLinkDB
    {
        #region Post

        /// <summary>
        /// Saves the changes of RepAcLink   
        /// </summary>
        /// <param name="repAcLinkDS">A dataset containg data of RepAcLink changed to be saved</param> 
        /// <param name="entry">To determine whether to update or delete</param>
        /// <returns>true when the changes are saved</returns>
        /// <exception cref="DALException">Exceptions occurs during updation </exception>
        public bool post(RepAcLinkDS repAcLinkDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();

            IDbTransaction transaction = null;

            try
            {
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    // All four steps below share this transaction, so nothing is committed unless
                    // each returns.
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    dataBase.prepareDsForUpdation(repAcLinkDS, "RepAcLink", entry);

                    dataBase.TrackUpdate(repAcLinkDS, entry, transaction, "RepAcLink", "RepAcLinkId");

                    dataBase.UpdateDataset(repAcLinkDS, entry, transaction, "RepAcLink", "RepAcLinkId");

                    dataBase.UpdateDataForHO(repAcLinkDS, entry, transaction, "RepAcLink", "RepAcLinkId");

                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The original message is kept with [Updatefailure] appended. For example, a
                // failure with message X surfaces as "X [Updatefailure]".
                throw new DALException(ex.Message + " [Updatefailure]", ex, repAcLinkDS);
            }
            finally
            {
                // Runs on every path; it is null only if the failure came before BeginTransaction
                // returned.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        #endregion

        #region FillDataSet based on keyFieldValue

        /// <summary>
        /// Fill dataset with all columns from one row based on the RepAcLink id passed as para
        /// </summary>
        /// <param name="repAcLinkDS">the dataset to fill</param>
        /// <param name="repAcLinkID">the value of the RepAcLink id of the row</param>      
        public void fillByID(RepAcLinkDS repAcLinkDS, string repAcLinkID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // Loads the RepAcLink row with the matching RepAcLinkId into the typed dataset.
                dataBase.FillDatasetByID(repAcLinkDS, conn, "RepAcLinkId", repAcLinkID);
            }
        }

        /// <summary>
        /// Returns the first RepAcLinkDetID for an AcMastID and AcHeadID pair among rows with R = 0
        /// and T = 0. The query has no ORDER BY, so which of several matches comes back is not
        /// fixed.
        /// </summary>
        public string getIDbyAcMastID(string strAcMastID, string strAcHeadID)
        {
            DataBase dataBase = new DataBase();

            string strQuery = " SELECT RepAcLinkDetID " +
                              " From RepAcLinkDet " +
                              " where AcMastID='" + (strAcMastID ?? string.Empty).Replace("'", "''") + "' " +
                              " and  AcHeadID='" + (strAcHeadID ?? string.Empty).Replace("'", "''") + "' " +
                              " and R=0 and T=0 ";

            object strIDDesc;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                strIDDesc = dataBase.ExecuteScalar(conn, CommandType.Text, strQuery);
            }

            if (strIDDesc != null && strIDDesc != System.DBNull.Value)
            {
                return strIDDesc.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Performs the same kind of lookup on the RepAcLink master, by AcMastID alone.
        /// </summary>
        public string getFactTableIDbyAcMastID(string strAcMastID)
        {
            DataBase dataBase = new DataBase();

            string strQuery = " SELECT RepAcLinkID " +
                              " From RepAcLink " +
                              " where AcMastID='" + (strAcMastID ?? string.Empty).Replace("'", "''") + "' " +
                              " and R=0 and T=0 ";

            object strIDDesc;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                strIDDesc = dataBase.ExecuteScalar(conn, CommandType.Text, strQuery);
            }

            if (strIDDesc != null && strIDDesc != System.DBNull.Value)
            {
                return strIDDesc.ToString();
            }

            return string.Empty;

        }

        /// <summary>
        /// Returns every RepAcLink column for one AcMastID, ordered by printorder.
        /// </summary>
        public DataSet getRepAcLinkList(string strLinkAcID)
        {
            DataBase dataBase = new DataBase();

            string strQuery = " Select * " +
                              " FROM RepAcLink " +
                              Settings.dbNoLockString +
                              " where AcMastID='" + (strLinkAcID ?? string.Empty).Replace("'", "''") + "' " +
                              " and R=0 and T=0 " +
                              " order by printorder";

            DataSet dsRepAcLink;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsRepAcLink = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dsRepAcLink;
        }

        /// <summary>
        /// Preparation runs before the connection opens, and rows are written only when entry is
        /// Edit. With any other entry mode, a transaction is opened and committed with no writes.
        /// </summary>
        public void postOrder(DataSet repOrderDS, EntryEnum entry)
        {
            try
            {
                DataBase dataBase = new DataBase();

                dataBase.prepareDsForUpdationWithoutEDT(repOrderDS);

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (entry == EntryEnum.Edit)
                    {
                        dataBase.UpdateDataset(repOrderDS, entry, transaction);
                    }
                    

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any failure surfaces as a DALException carrying the DataSet passed in.
                throw new DALException("Updataion failure", ex, repOrderDS);
            }
        }


        /// <summary>
        /// Lists RepAcLinkID and DispName for one AcMastID, ordered by PrintOrder and then
        /// DispName.
        /// </summary>
        public DataSet getDispNameListByAcMastID(string strAcMastID)
        {
            DataBase dataBase = new DataBase();

            string strQuery = " Select RepAcLinkID, DispName " +
                              " FROM RepAcLink " +
                              Settings.dbNoLockString +
                              " where AcMastID='" + (strAcMastID ?? string.Empty).Replace("'", "''") + "' " +
                              " and R=0 and T=0 " +
                              " order by PrintOrder,DispName";

            DataSet dsRepAcLink;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsRepAcLink = dataBase.ExecuteDataset(conn, CommandType.Text, strQuery);
            }

            return dsRepAcLink;
        }

        /// <summary>
        /// Uses the same filter and the same PrintOrder, DispName order as
        /// getDispNameListByAcMastID. It therefore returns the id of that list's first entry.
        /// </summary>
        public string getRepAcLinkIDByAcMastID(string strAcMastID)
        {
            DataBase dataBase = new DataBase();

            string strQuery = " SELECT Top 1 RepAcLinkID " +
                              " From RepAcLink " +
                              " where AcMastID='" + (strAcMastID ?? string.Empty).Replace("'", "''") + "' " +
                              " and R=0 and T=0 " +
                              " order by PrintOrder,DispName";

            object intRepAcLinkID;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                intRepAcLinkID = dataBase.ExecuteScalar(conn, CommandType.Text, strQuery);
            }

            // Convert.ToString returns an empty string for both null (no row) and DBNull, and
            // formats any other value as text.
            return Convert.ToString(intRepAcLinkID);
        }

        #endregion
    }
}
