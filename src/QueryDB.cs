/*
 * Reads saved query definitions from GQMast, limited to rows with R = 0 and T = 0. One method
 * lists the saved queries for a report type. The other four each read one text column for a single
 * GQMastID: the query string or the order string, in a Q-prefixed and a Cr-prefixed form. Ids have
 * their single quotes doubled before being placed in the SQL text.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// This class handles the database related functions of the saved queries in GQMast. It fetches the
    /// query list and the query and order strings of a saved query from the database.
    /// </summary>
    public class QueryDB
    {
        #region QueryDB method
        /// <summary>
        /// Returns the id, report id and file name of each saved query for reportType. A null
        /// reportType searches for an empty GQRptMastID.
        /// </summary>
        public DataSet getQryMastList(string reportType)
        {
            DataBase dataBase = new DataBase();

            string strCmd = "SELECT GQMastID,GQRptMastID,QueryFilename " +
                            "FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQRptMastID='" + (reportType ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {

                return dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
              
              }
             
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, so only QQueryString is read
        /// and the selected GQMastID is ignored. No row, or a NULL value, yields an empty string.
        /// </summary>
        public string getQryStrByID(string mastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT QQueryString,GQMastID " +
                            "FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='" + (mastID ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);

                if (obj == null || obj==System.DBNull.Value)
                {
                    return string.Empty;
                }
                else {
                   // This is a direct cast, so a non-string column value throws
                   // InvalidCastException.
                   return (string)obj;
                }
                
            }
        }

        /// <summary>
        /// Works like getQryStrByID but reads CrQueryString.
        /// </summary>
        public string getCryQryStrByID(string mastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT CrQueryString,GQMastID " +
                            "FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='" + (mastID ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);

                if (obj == null || obj == System.DBNull.Value)
                {
                    return string.Empty;
                }
                else
                {
                    return (string)obj;
                }

            }
        }

        /// <summary>
        /// Reads QOrderString the same way, returning an empty string when there is no row or the
        /// value is NULL.
        /// </summary>
        public string getOrderStrByID(string mastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT QOrderString,GQMastID " +
                            "FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='" + (mastID ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);

                if (obj == null || obj == System.DBNull.Value)
                {
                    return string.Empty;
                }
                else
                {
                    return (string)obj;
                }

            }
        }

        /// <summary>
        /// Reads CrOrderString the same way.
        /// </summary>
        public string getCryOrderStrByID(string mastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT CrOrderString,GQMastID " +
                            "FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='" + (mastID ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);

                if (obj == null || obj == System.DBNull.Value)
                {
                    return string.Empty;
                }
                else
                {
                    return (string)obj;
                }

            }
        }
        #endregion
    }
}
