/*
 * Saves and reads CommentMast records, each linked to another record through FactTableId. post and
 * postEntryMode write the dataset inside one ReadCommitted transaction. postEntryMode first sets
 * entry-mode flags through Utility.fillEntryModeFlag and does not call TrackUpdate. The reads
 * escape their ID, keep rows with R = 0, and return DataSets.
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
    public class CommentMastDB
    {
        #region Public Functions
        /// <summary>
        /// Runs prepare, track, update and head-office update on one transaction in that order,
        /// then commits and returns true. Exceptions are rethrown unchanged, and finally disposes
        /// the transaction only if it was started.
        /// </summary>
        public bool post(CommentMastDS commentMastDS, EntryEnum entry)
        {
            DataBase dbObject = new DataBase();
            IDbTransaction tran = null;
            try
            {
                using (IDbConnection objConn = dbObject.GetConnection())
                {
                    tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbObject.prepareDsForUpdation(commentMastDS, "CommentMast", entry);
                    dbObject.TrackUpdate(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    dbObject.UpdateDataset(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    dbObject.UpdateDataForHO(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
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

        /// <summary>
        /// The flag fill runs on the dataset with billTypeSecurity before any connection opens.
        /// After that the sequence matches post, except that TrackUpdate is left out.
        /// </summary>
        public bool postEntryMode(CommentMastDS commentMastDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase dbObject = new DataBase();
            IDbTransaction tran = null;
            try
            {
                //Entry Mode Code for Allowing or not Allowing to do Operation in HO code
                Utility.fillEntryModeFlag(commentMastDS, billTypeSecurity);
                using (IDbConnection objConn = dbObject.GetConnection())
                {
                    tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbObject.prepareDsForUpdation(commentMastDS, "CommentMast", entry);
                    dbObject.UpdateDataset(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
                    dbObject.UpdateDataForHO(commentMastDS, entry, tran, "CommentMast", "CommentMastId");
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

        /// <summary>
        /// Fills the caller's dataset in place by CommentMastId through FillDatasetByID.
        /// </summary>
        public void fillByID(CommentMastDS commentMastDS, string commentMastId)
        {
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dbObject.FillDatasetByID(commentMastDS, objConn, "CommentMastId", commentMastId);
            }
        }

        public DataSet getentityproperty(string commentMastId)
        {
            string commandText;
            DataSet dSet;
            commandText = "SELECT CommentMast.* FROM CommentMast " + Settings.dbNoLockString + " WHERE CommentMast.R = 0" +
                            " AND CommentMast.CommentMastId='" + EscapeSql(commentMastId) + "'";
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        /// <summary>
        /// Returns every comment with R = 0 for one FactTableId, oldest Dt first. TNO orders
        /// comments that share the same Dt.
        /// </summary>
        public DataSet getCommentList(string factTableId)
        {
            string commandText;
            DataSet dSet;

            commandText = "SELECT CommentMastId, Dt,Note,UN,FactTableId,LocId,Mid FROM CommentMast " + Settings.dbNoLockString + " WHERE R = 0 AND FactTableId ='" + EscapeSql(factTableId) +
                "' ORDER BY DT,TNO";

            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal; null passes
        /// through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
