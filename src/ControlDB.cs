using System;
using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace DataAccess
{
    /// <summary>
    /// Reads the Control table and calls the id-generation and control-recreation stored
    /// procedures.
    /// </summary>
    public class ControlDB
    {
        #region - - -  Constructors - - -
        public ControlDB()
        { }
        #endregion

        #region - - - Methods - - -
        /// <summary>
        /// Method to get the datatable with entered table details
        /// </summary>
        /// <param name="strTableName">Table name of which details to be fetched </param>
        /// <returns>datatable</returns>
        public DataSet getByName(string strTableName)
        {
            DataBase db = new DataBase();
            
            string selectString = "SELECT control.* from Control " +
                                     "where " +
                                     "R=0 AND " +
                                     "T = 0 AND " +
                                      "Control.TableName='" + escapeSql(strTableName) + "'";

            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }
        /// <summary>
        /// Method to get the new primary id for entered table
        /// </summary>
        /// <param name="strTableName">Table name of which new primary id to be fetched</param>
        /// <returns>string</returns>
        public string NewPrimaryId(string strTableName)
        {
            DataBase db = new DataBase();
            
            string strNewId = string.Empty;

            object obj;
            using (IDbConnection con = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand(SPNames.GetNewPrimaryID);
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@tblName", DbType.String, strTableName);
                // The out parameter holds at most 100 characters of the generated id.
                db.addOutParameter(dbCommand, "@returnId", DbType.String, 100);

                db.ExecuteNonQuery(con, dbCommand);

                obj = db.getParameterValue(dbCommand, "@returnId");
            }
            // A null or DBNull id becomes "". On a non-core location the ActivePHID, with leading
            // zeros trimmed, is then appended as a suffix. For example, id "125" with ActivePHID
            // "007" gives "125_7", and an empty id gives "_7".
            strNewId = (obj == DBNull.Value || obj == null) ? "" : obj.ToString();

            if (Settings.locationInfo.isCore == (int)EnumIsCore.NotCore)
            {
                strNewId = strNewId + "_" + Settings.companyInfo.ActivePHID.TrimStart(new char[] { '0' });
            }
            return strNewId;
        }
        /// <summary>
        /// Method to get the new primary id for entered table
        /// </summary>
        /// <param name="strTablename">Table name of which new primary id  to be fetched</param>
        /// <returns>New primary id</returns>
        public string newPrimaryIDSmall(string strTablename)
        {
            DataBase db = new DataBase();
            
            object obj;
            using (IDbConnection con = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand(SPNames.GetNewPrimaryIDSmall);
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@tblName", DbType.String, strTablename);
                db.addOutParameter(dbCommand, "@returnId", DbType.String, 100);
                db.ExecuteNonQuery(con, dbCommand);
                obj = db.getParameterValue(dbCommand, "@returnId");
            }
            string strNewId = (obj == DBNull.Value || obj == null) ? "" : obj.ToString();

            // Unlike NewPrimaryId, the PHID goes in front as a prefix, for example "7_125". It is
            // left off entirely when locAcActID is "#HOAC", even on a non-core location.
            if (Settings.locationInfo.locAcActID != "#HOAC")
            {
                if (Settings.locationInfo.isCore == (int)EnumIsCore.NotCore)
                {
                    strNewId = Settings.companyInfo.ActivePHID.TrimStart(new char[] { '0' }) + "_" + strNewId;
                }
            }
            return strNewId;
        }
        /// <summary>
        /// Method to get the new sequence id for entered table
        /// </summary>
        /// <param name="strTablename">Table name of which new sequence id to be fetched</param>
        /// <returns>New sequence Id</returns>
        public string newSequenceID(string strTablename)
        {
            DataBase db = new DataBase();
            
            object obj;
            using (IDbConnection con = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand(SPNames.GetNewSequenceID);
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@tblName", DbType.String, strTablename);
                db.addOutParameter(dbCommand, "@returnId", DbType.String, 100);
                db.ExecuteNonQuery(con, dbCommand);
                obj = db.getParameterValue(dbCommand, "@returnId");

            }
            // No location prefix or suffix is added to sequence ids. A null or DBNull result gives
            // an empty string.
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }







        /// <summary>
        /// Method to get the impcode for entered control
        /// </summary>
        /// <param name="controlID">Control Id for which Impcode to be fetcheed</param>
        /// <returns>String</returns>
        public string getImpCode(string controlID)
        {
            string selectString = "SELECT ImpCode " +
                                        "FROM Control " +
                                        "WHERE (R = 0) AND (T = 0) " +
                                        " AND ControlID ='" + escapeSql(controlID) + "'";

            DataBase db = new DataBase();
            object obj;
            using (IDbConnection con = db.GetConnection())
            {
                obj = db.ExecuteScalar(con, CommandType.Text, selectString);

            }
            // A missing row or a NULL ImpCode gives an empty string, never null.
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Method to ReCreation Control
        /// </summary>
        public void recreateControl()
        {
            DataBase db = new DataBase();
            //Creates a new transaction object
            IDbTransaction Transaction = null;
            using (IDbConnection con = db.GetConnection())
            {
                Transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                DbCommand dbCommand = db.getStoredProcCommand(SPNames.RecreateControl);
                dbCommand.CommandType = CommandType.StoredProcedure;
                // The timeout is 900 seconds, so the procedure may run for up to 15 minutes.
                dbCommand.CommandTimeout = 900;
                // The procedure runs on the transaction. If it throws, Commit is never reached.
                db.ExecuteNonQuery(Transaction, dbCommand);
                Transaction.Commit();
            }

        }
        /// <summary>
        /// To get the table prefix for the given entity
        /// </summary>
        /// <param name="controlID">Given entity id</param>
        /// <returns>Table prefix</returns>
        public string getTblPrefix(string controlID)
        {
            string selectString = "SELECT tblPrefix " +
                                      "FROM Control " + Settings.dbNoLockString + " " +
                                      "WHERE R = 0 AND T = 0 " +
                                      "AND ControlID ='" + escapeSql(controlID) + "'";
            string tblPrefix;
            DataBase db = new DataBase();
           
            using (IDbConnection con = db.GetConnection())
            {
                // The cast gives null when no matching control row exists.
                tblPrefix = (string)db.ExecuteScalar(con, CommandType.Text, selectString);
            }
            return tblPrefix;
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            // Null is passed through unchanged. For example, "it's" becomes "it''s".
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
