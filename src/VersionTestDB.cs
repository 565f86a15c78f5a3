/*
 * Checks datasets against the database and reads schema metadata from the FieldList table and the
 * SQL Server catalog. insertAndTestDataSet is a dry run: it inserts the dataset inside a
 * transaction and rolls back after a successful insert. The remaining methods each open their own
 * connection, run one query and return a DataSet or a string. Table names and the schema prefix
 * come from the caller or from Settings.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for VersionTestDB
    /// </summary>
    public class VersionTestDB
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VersionTestDB()
        {
        }

        /// <summary>
        /// Insert And Test DataSet
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <returns>bool</returns>
        public bool insertAndTestDataSet(DataSet ds)
        {
            DataBase db = new DataBase();
            IDbTransaction trans = null;

            try
            {
                // The PrepareDSForUpdation extended property is added as true only when absent; an
                // existing entry keeps its value. Either way it is set before UpdateDataset is
                // called.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection con = db.GetConnection())
                {
                    // UpdateDataset runs as an Add on this transaction and is then rolled back. A
                    // true result therefore means only that the insert raised no exception; any
                    // failure is rethrown as a DALException, and finally disposes the transaction.
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    //Update the dataset using the params passed
                    //to the function..
                    db.UpdateDataset(ds, EntryEnum.Add, trans);

                    //Testing OK || no exception smooth Rollback the trans
                    trans.Rollback();
                    return true;
                }
            }
            catch (Exception ex)
            {
                //Pass the exception and dataset that caused the 
                //exception..
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }


        /// <summary>
        ///Get List of database view
        /// </summary>
        public DataSet getAllViewList()
        {
            DataBase db = new DataBase();
            DataSet ds;
            // DISTINCT gives each view name once, sorted by name.
            string sqlCmd = "SELECT distinct tblname FROM FieldList where tbltype = 'V' order by TBLNAME";

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// To get the list of database table with in sub task whose description 
        /// is not available..
        /// </summary>
        public DataSet getInvalidEDTDescTableList()
        {
            // Lists tables of type U whose FieldList row for the EDT field has a null or empty
            // flddesc.
            string sqlCmd = "SELECT tblname FROM FieldList WHERE (name = 'EDT') AND (tbltype = 'U')  AND (flddesc IS NULL or flddesc='') ORDER BY TBLNAME";

            DataBase db = new DataBase();
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// Get Database table list
        /// </summary>
        public DataSet getDBTableList()
        {
            // Reads the SQL Server system tables directly: user tables (xtype 'U') that have a
            // column named EDT, sorted by name.
            string sqlCmd = "select sysobjects.NAME from sysobjects  INNER JOIN syscolumns ON sysobjects.ID = syscolumns.ID where  sysobjects.xtype = 'U' AND SYSCOLUMNS.NAME ='EDT' ORDER BY sysobjects.NAME";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// Get Table list
        /// </summary>
        public DataSet getTableList()
        {
            // Has no ORDER BY, so the order of the distinct names is not guaranteed.
            string sqlCmd = "SELECT DISTINCT TBLNAME FROM FieldList WHERE tbltype = 'U'";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// To get primary key constraint
        /// </summary>
        /// <returns>string</returns>
        public string getPrimaryKeyCONSTRAINT_NAME(string tablename)
        {
            // The schema is Settings.dbFuncPfix with trailing dots trimmed, so "dbo." gives "dbo";
            // the table name is escaped by doubling apostrophes.
            string sqlCmd = "SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS  " +
                            "WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND TABLE_NAME = '" + (tablename ?? string.Empty).Replace("'", "''") + "' AND TABLE_SCHEMA ='" + Settings.dbFuncPfix.TrimEnd('.') + "'";
            DataBase db = new DataBase();
            Object primaryKeyCONSTRAINT_NAME;

            using (IDbConnection con = db.GetConnection())
            {
                primaryKeyCONSTRAINT_NAME = db.ExecuteScalar(con, CommandType.Text, sqlCmd);
            }

            // A null or DBNull result becomes string.Empty, so callers never get null.
            if (primaryKeyCONSTRAINT_NAME != null && primaryKeyCONSTRAINT_NAME != DBNull.Value)
            {
                return primaryKeyCONSTRAINT_NAME.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get forBranch table list
        /// </summary>
        public DataSet getForBranchTableList()
        {
            // LIKE '%FORBRANCH' keeps only user-table names that end with FORBRANCH.
            string sqlCmd = "select DISTINCT TBLNAME from fieldlist where tbltype ='U' AND TBLNAME LIKE '%FORBRANCH' ORDER BY TBLNAME";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        public DataSet getForBranchSourceTable(string strTblName)
        {
            // WHERE 1<>1 is never true, so the result carries the table's columns and no rows.
            // strTblName goes in unquoted and must be a bare table name.
            string sqlCmd = "SELECT * FROM " + strTblName + " WHERE 1<>1";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        public DataSet getForBranchTable(string strTblName)
        {
            // Same query as getForBranchSourceTable: column structure only, no rows.
            string sqlCmd = "SELECT * FROM " + strTblName + " WHERE 1<>1";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        public DataSet getSoftDsModulesAsPerSoftwareID()
        {
            // Returns modules for the current Settings.softwareInfo.softwareId as well as modules
            // with no SoftwareId, among rows with R and T both 0.
            string sqlCmd = "SELECT SOFTWAREMODULEID, RefDsClassName " +
                            "  FROM SOFTWAREMODULE " +
                            "WHERE R = 0 AND T = 0 " +
                            "AND (SoftwareId ='" + Settings.softwareInfo.softwareId + "' OR SoftwareId IS NULL)";
            DataSet ds;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }
    }
}
