/*
 * Reads and saves configuration settings. Settings live in ConfigMast, which holds the default
 * value for each setting, and in UserConfig, UserConfigForBranch and ConfigMastForBranch, which
 * hold overrides for a user, a rule set, an account, an account group or a location. Most lookups
 * follow the same pattern: a private method runs a cascade of queries on one connection, from the
 * most specific override down to the ConfigMast default, and stops at the first query that returns
 * a row. Public wrappers then read one column (NumValue, DtValue, CharValue or AnyValue) from the
 * first row and turn it into a double, a DateTime or a string. Every method creates its own
 * DataBase helper and connection, so the class keeps no state between calls. Saving goes through
 * post, which runs the DataBase update steps inside a single transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;

using Common;
using Common.Model;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls. Each method opens and
    /// disposes its own connection, and no call depends on an earlier one.
    /// </summary>
    public class ConfigMastDB
    {

        public ConfigMastDB()
        {
        }

        #region ConfigMast Methods

        /// <summary>
        /// Saves a ConfigMast dataset for the given entry mode and returns true. The dataset must
        /// hold a ConfigMast table with at least one row and a LogMast table with at least one row,
        /// because row 0 of each is indexed directly. Any failure, including a missing table or
        /// row, is rethrown as a DALException that carries the dataset.
        /// </summary>
        public bool post(ConfigMastDS configMastDS, EntryEnum entry)
        {
            try
            {

                DataBase dbLocal = new DataBase();

                // Only new records get a fresh transaction number. For edits, the tno already in
                // the row is kept.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(configMastDS);                   
                }

                // Prepares the dataset before the connection is opened, so this step runs outside
                // the transaction below.
                dbLocal.prepareDsForUpdation(configMastDS, "ConfigMast", entry);

                using (IDbConnection connection = dbLocal.GetConnection())
                {
                    // TrackUpdate, UpdateDataset and UpdateDataForHO all share this ReadCommitted
                    // transaction. Their writes become permanent only through the Commit at the
                    // end.
                    IDbTransaction trans = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    dbLocal.TrackUpdate  (configMastDS, entry, trans, "ConfigMast", "ConfigMastID");
                    // Copies the setting's name into the log row's description. This happens after
                    // TrackUpdate and before the data is written, so the log entry names the
                    // ConfigMast row being saved.
                    configMastDS.Tables["LogMast"].Rows[0]["LogDesc"] = configMastDS.Tables["ConfigMast"].Rows[0]["ConfigName"];
                    dbLocal.UpdateDataset(configMastDS, entry, trans, "ConfigMast", "ConfigMastID");
                    dbLocal.UpdateDataForHO(configMastDS, entry, trans, "ConfigMast", "ConfigMastID");

                    // Commit runs only when all three update steps return without throwing. If a
                    // step throws, control jumps to the catch block and this line never runs.
                    trans.Commit();                                                                
                }
                return true;
            }
            catch (Exception ex)
            {
                // Appends " [Updatefailure]" to the original message and keeps the original
                // exception as the inner exception. The dataset is passed along so the caller can
                // inspect the rows that failed.
                throw (new DALException(ex.Message + " [Updatefailure]", ex, configMastDS));
            }
        }
       
        /// <summary>
        /// Fills the caller's dataset through FillDatasetByID, filtering on the RuleSetID column
        /// with the given rule-set id. The connection is disposed as soon as the fill returns.
        /// </summary>
        public void fillByRuleID(ConfigMastDS ds, string ruleSetId)
        {
            DataBase dbLocal = new DataBase();

            using (IDbConnection connection = dbLocal.GetConnection())
            {
                dbLocal.FillDatasetByID(ds, connection, "RuleSetID", ruleSetId);
            }
        }


        #endregion

        #region Read Methods

        /// <summary>
        /// Lists active ConfigMast rows (R=0 and T=0) with the caller's filter and sort order.
        /// commonCondiString is inserted unchanged after "and", so it must be a complete SQL
        /// predicate. commonOrderString must be a valid ORDER BY list. An empty condition leaves a
        /// trailing "and" and makes the statement invalid.
        /// </summary>
        public DataSet getConfigMastListByCondi(string commonCondiString, string commonOrderString)
        {
            // Settings.dbNoLockString goes after each table name in this file, so every query that
            // uses it gets the same table hint.
            string sql = "SELECT ConfigMast.ConfigMastID,ConfigMast.ConfigName,ConfigMast.Remark, "
            + "ConfigMast.Inbuilt,ConfigMast.ConfigCategoryId,ConfigMast.R,ConfigMast.T,ConfigMast.IsRisk, "
            + "ConfigMast.Type,ConfigMast.ParentId,ConfigMast.EDT,ConfigMast.ConfigType, ConfigMast.ConfigKind "

            + "FROM  ConfigMast  " + Settings.dbNoLockString + "  "
            + " where ConfigMast.R=0 and ConfigMast.T=0 and " + commonCondiString + " ORDER BY " + commonOrderString ?? "";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }

        /// <summary>
        /// Returns the yes/no code list from PLCodeMast: the rows for '#YESNO' with type 2, ordered
        /// by IntCode. The caller gets an IntCode and PLCodeName pair for each option.
        /// </summary>
        public DataSet getYesNo()
        {
            string sql = "SELECT IntCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#YESNO' AND type=2 ORDER BY IntCode";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }

        /// <summary>
        /// Builds the config-kind list in memory without touching the database. The single table
        /// "ConfigKind" has one row, ID "AC" with name "ACCOUNTS".
        /// </summary>
        public DataSet getConfigKind()
        {
            DataSet configKindDS = new DataSet();
            DataTable configKindDT = new DataTable("ConfigKind");
            configKindDT.Columns.Add("ConfigKindID", typeof(string));
            configKindDT.Columns.Add("ConfigKindName", typeof(string));
            configKindDT.Rows.Add(new object[] { "AC", "ACCOUNTS" });
            configKindDS.Tables.Add(configKindDT);
            return configKindDS;
        }

        /// <summary>
        /// Returns the response-type code list from PLCodeMast, keeping only active rows (R=0 and
        /// T=0) and sorting by IntCode.
        /// </summary>
        public DataSet getResponseType()
        {
            string sql = "SELECT IntCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#RESPONSETYPE' AND type=2 AND R=0 AND T=0 ORDER BY IntCode";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }
        /// <summary>
        /// Returns the value-type codes, keyed by StrCode and sorted descending. filterString is
        /// appended after "AND" without escaping, so it must be a complete predicate. An empty
        /// string would make the statement invalid.
        /// </summary>
        public DataSet getValueType(string filterString)
        {
            string sql = "SELECT StrCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#VALUETYPE' AND type=2 AND R=0 AND T=0 " +
                " AND " + filterString + " ORDER BY StrCode desc";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }
        /// <summary>
        /// Returns the active ConfigCategory rows, ordered by Name from Z to A. The ret = null
        /// starting value is always replaced by the query result.
        /// </summary>
        public DataSet getConfigCategory()
        {
            DataSet ret = null;
            string sql = "SELECT ConfigCategoryId,Name FROM ConfigCategory  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 " +
             "  ORDER BY Name desc";
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }
        /// <summary>
        /// Returns the config-type codes from PLCodeMast, keeping only active rows and sorting by
        /// StrCode descending.
        /// </summary>
        public DataSet getConfigType()
        {
            string sql = "SELECT StrCode,PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + "  WHERE PLEntityId='#CONFIGTYPE' AND type=2 AND R=0 AND T=0 ORDER BY StrCode desc";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }

        /// <summary>
        /// Returns only active ConfigMast rows whose Type is 1, with each row's id, name and
        /// ConfigType.
        /// </summary>
        public DataSet getGroupConfigDS()
        {
            string sql = "SELECT ConfigMast.ConfigMastId,ConfigMast.ConfigName,ConfigMast.ConfigType FROM ConfigMast  " + Settings.dbNoLockString + "  " +
                        "WHERE (ConfigMast.R = 0) AND  (ConfigMast.T = 0) AND ConfigMast.Type=1";
            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
            }
            return ret;
        }
        /// <summary>
        /// Returns the RuleSetId and mid columns of one ConfigMast row. This query does not filter
        /// on R and T, so it finds the row even when it is flagged.
        /// </summary>
        public DataSet getentityproperty(string configMastID)
        {
            // The id goes through escapeSql, so a quote inside it cannot end the string literal
            // early.
            string sqlCommand = "SELECT ConfigMast.RuleSetId,ConfigMast.mid FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMast.configmastid ='" + escapeSql(configMastID) + "'";

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            }
            return ret;
        }

        /// <summary>
        /// Builds the value-source list in memory. It has five fixed rows, and the first row's ID
        /// is DBNull. A bound combo box can therefore offer a "Not Applicable" choice that stores
        /// NULL.
        /// </summary>
        public DataSet getConfigValSource()
        {
            DataSet ds = new DataSet("ConfigValSource");
            DataTable dt = new DataTable("ConfigValSource");
            dt.Columns.Add("ConfigValSourceID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Rows.Add(new object[] {DBNull.Value , "Not Applicable", "Default" });
            dt.Rows.Add(new object[] { "#CVSRespType", "Response Type", "Error Log" });
            dt.Rows.Add(new object[] { "#CVSYN", "Yes/No", "Yes/No ComboBox" });
            dt.Rows.Add(new object[] { "#CVSAC", "Account Type 2", "Account ComboBox" });
            dt.Rows.Add(new object[] { "#CVSCMB", "Combo Box", "Query ComboBox" });

            ds.Tables.Add(dt);

            return ds;
        }




        
        #endregion

        #region Private Methods

        /// <summary>
        /// Stamps a new transaction number from TranDB into the tno column of the first ConfigMast
        /// row. Any other rows in the table keep whatever tno they had.
        /// </summary>
        private void replanceTranNo(ConfigMastDS ds)
        {
            string result = TranDB.getTranNo();
            ds.Tables["ConfigMast"].Rows[0]["tno"] = result;
        }        

        /// <summary>
        /// Makes a value safe to put inside a single-quoted SQL literal by doubling each
        /// apostrophe. For example, it's becomes it''s, which SQL reads back as it's. A null input
        /// returns null, and string concatenation then inserts nothing, so the literal becomes ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region Config Methods
        /// <summary>
        /// Resolves the setting through the user, rule-set and ConfigMast cascade and returns
        /// NumValue as a double. It returns 0 when no row is found or when the value is NULL or
        /// blank.
        /// </summary>
        public double getConfigNByID(string configMastId, string userID)
        {
            double configN = 0;
            DataSet ds = getConfigByIDUserID(configMastId, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                // The decimal is turned into text and parsed back, both with the current culture,
                // so the decimal separator matches both ways. A stored 12.50 comes back as 12.5.
                configN = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0":o.ToString()));

            }
            return configN;
        }
        /// <summary>
        /// Same as the two-argument overload, but runs the cascade against the database named by
        /// strConn. A null or empty strConn falls back to the default connection.
        /// </summary>
        public double getConfigNByID(string configMastId, string userID, string strConn)
        {
            double configN = 0;
            DataSet ds = getConfigByIDUserID(configMastId, userID, strConn);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                configN = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));

            }
            return configN;
        }
        /// <summary>
        /// Reads NumValue straight from ConfigMast with ExecuteScalar. It skips the user and
        /// rule-set overrides, and also the R/T filter. It returns 0 when the row is missing or
        /// NumValue is NULL.
        /// </summary>
        public double getConfigMastNByID(string configMastId)
        {
            string sql = "SELECT NumValue From Configmast WHERE configmastid ='" + escapeSql(configMastId) + "'";
            object o;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                o = dbLocal.ExecuteScalar(connection, CommandType.Text, sql);
            }
            // A missing row comes back as null and a NULL column as DBNull. Both cases fall
            // through to return 0.
            if (o != null && o != DBNull.Value)
            {
                return double.Parse(o.ToString());
            }
            return 0;
        }
        /// <summary>
        /// Returns DtValue from the resolved cascade row. The result is 01/01/1800 when no row
        /// exists or the value is NULL or blank.
        /// </summary>
        public DateTime getConfigDByID(string configMastId, string userID)
        {
            // Day and month are both 01 in this date, so it parses to 1 January 1800 under either
            // day-first or month-first cultures.
            DateTime configD = DateTime.Parse("01/01/1800");
            DataSet ds = this.getConfigByIDUserID(configMastId, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                // DtValue is turned into text and parsed back with the current culture. Whatever
                // the column holds must therefore produce text that DateTime.Parse accepts.
                configD = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));

            }

            return configD;
        }
        /// <summary>
        /// Returns the AnyValue column as text. This differs from the account-level string getters,
        /// which read CharValue. It returns an empty string when there is no row or the value is
        /// NULL.
        /// </summary>
        public string getConfigSByID(string configMastId, string userID)
        {
            string configS = string.Empty;
            DataSet ds = getConfigByIDUserID(configMastId, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["AnyValue"];
                configS = (o == DBNull.Value || o == null) ? string.Empty : o.ToString();

            }

            return configS;
        }
        
        /// <summary>
        /// Resolves a setting in three steps on one connection, and each step runs only when the
        /// previous one returned no rows. Step one looks for the user's own UserConfig row, step
        /// two for the rule set's UserConfig row, and step three for the ConfigMast default. Steps
        /// one and two use the 9-column UserConfig/ConfigMast join below. Step three reads the same
        /// 9 columns straight from ConfigMast, so callers can read any of them whichever step
        /// answered.
        /// </summary>
        private DataSet getConfigByIDUserID(string configMastID, string userID)
        {
            DataBase dbLocal = new DataBase();

            // The inner join keeps only UserConfig rows whose ConfigMast parent is active (R=0 and
            // T=0). ISNULL turns a missing NumValue into 0, so the numeric getters never see NULL
            // from this step.
            string sql = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, " +
                        "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue, UserConfig.CharSubValue," +
                        "UserConfig.DtValue,UserConfig.AnyValue,ConfigMast.ErrorMessage, UserConfig.ParentID " +
                        "FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  " +
                        "ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.R=0 and ConfigMast.T=0  " +
                        "WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) +
                        "' AND UserConfig.AppUserID='" + escapeSql(userID) + "' " +
                        "AND UserConfig.R=0 AND UserConfig.T=0";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                // The emptiness check reads Tables[0] directly, so a non-null result must contain
                // at least one table.
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    // Finds the rule set assigned to the user in AppUser. Only active AppUser rows
                    // (R=0 and T=0) count.
                    object oRuleSetID = dbLocal.ExecuteScalar(connection, CommandType.Text, "SELECT RuleSetID FROM AppUser Where AppUserID='" + escapeSql(userID) + "' AND R=0 and T=0");
                    // When the user has no rule set, the one in Settings.userInfo is used instead.
                    // The fallback therefore follows the user currently in Settings, not the
                    // userID passed in.
                    if (oRuleSetID == null || oRuleSetID == DBNull.Value || oRuleSetID.ToString() == string.Empty)
                        oRuleSetID = Settings.userInfo.ruleSetId;
                    
                    // Runs the same join as step one, but matches UserConfig.RuleSetID instead of
                    // AppUserID. Every user in that rule set shares this row.
                    sql = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, " +
                        "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue, UserConfig.CharSubValue," +
                        "UserConfig.DtValue,UserConfig.AnyValue, " +
                        "ConfigMast.ErrorMessage,UserConfig.ParentID " +
                        "FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  " +
                        "ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.T=0 AND ConfigMast.R=0 " +
                        "WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' AND UserConfig.RuleSetID='" + oRuleSetID +
                        "' AND UserConfig.R=0 AND UserConfig.T=0";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
                // This last step reads ConfigMast without the R=0 and T=0 filter. A setting whose
                // ConfigMast row is flagged is skipped by the two join steps but still returns its
                // default here.
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    // ISNULL again replaces a NULL NumValue with 0, matching the join steps. A
                    // caller always gets a number in that column.
                    sql = "SELECT ConfigMastID,ValueType,ISNULL(NumValue,0) AS NumValue,CharValue, " +
                     "CharSubValue,DtValue,AnyValue,ErrorMessage,ParentID FROM ConfigMast  " + Settings.dbNoLockString + "  " +
                    "WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Runs the same three-step cascade as the overload above, but can point at another
        /// database through strConn.
        /// </summary>
        private DataSet getConfigByIDUserID(string configMastID, string userID, string strConn)
        {
            DataBase dbLocal = new DataBase();
            // Only a non-empty connection string replaces the default helper. It keeps the default
            // provider name and swaps in the caller's connection string.
            if (strConn != null && strConn != string.Empty)
            {
                dbLocal = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            
            string sql = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, " +
                        "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue," +
                        "UserConfig.CharSubValue, UserConfig.DtValue,UserConfig.AnyValue," +
                        "ConfigMast.ErrorMessage,UserConfig.ParentID " +
                        "FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  " +
                        "ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.R=0 and ConfigMast.T=0 " +
                        "WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' " +
                        "AND UserConfig.AppUserID='" + escapeSql(userID) + "' " +
                        "AND UserConfig.R=0 AND UserConfig.T=0";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    object oRuleSetID = dbLocal.ExecuteScalar(connection, CommandType.Text, "SELECT RuleSetID FROM AppUser Where AppUserID='" + escapeSql(userID) + "' AND R=0 and T=0");
                    if (oRuleSetID == null || oRuleSetID == DBNull.Value || oRuleSetID.ToString() == string.Empty)
                        oRuleSetID = Settings.userInfo.ruleSetId;

                    sql = "SELECT UserConfig.ConfigMastID,UserConfig.ValueType, " +
                        "ISNULL(UserConfig.NumValue,0) AS NumValue,UserConfig.CharValue,UserConfig.CharSubValue, " +
                        "UserConfig.DtValue,UserConfig.AnyValue,ConfigMast.ErrorMessage," +
                        "UserConfig.ParentID " +
                        "FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "INNER JOIN ConfigMast  " + Settings.dbNoLockString + "  " +
                        "ON UserConfig.ConfigMastID=ConfigMast.ConfigMastID AND ConfigMast.T=0  AND ConfigMast.R=0 " +
                        "WHERE UserConfig.ConfigMastID='" + escapeSql(configMastID) + "' " +
                        "AND UserConfig.RuleSetID='" + oRuleSetID + "' AND UserConfig.R=0 AND UserConfig.T=0";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }

                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ConfigMastID,ValueType,ISNULL(NumValue,0) AS NumValue,CharValue, " +
                    "CharSubValue,DtValue,AnyValue,ErrorMessage,ParentID FROM ConfigMast  " + Settings.dbNoLockString + "  " +
                    "WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the full cascade row (value type, all value columns, ErrorMessage and ParentID)
        /// for callers that need more than one column.
        /// </summary>
        public DataSet getConfigDSByConfigMastID(string configMastID, string userID)
        {
            return getConfigByIDUserID(configMastID, userID);
        }

        /// <summary>
        /// Same as the overload above, but runs the cascade against the connection named by
        /// strConn.
        /// </summary>
        public DataSet getConfigDSByConfigMastID(string configMastID, string userID, string strConn)
        {
            return getConfigByIDUserID(configMastID, userID, strConn);
        }
        #endregion

        #region User Configuration

        /// <summary>
        /// Returns NumValue for an account, resolved through the account cascade. The result is 0
        /// when nothing matches or the value is NULL or blank.
        /// </summary>
        public double getAcConfigNByAcMastID(string configMastID, string acMastID, string userID)
        {
            double result = 0;
            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                // The steps in this cascade do not apply ISNULL. A matching row with a NULL
                // NumValue still ends the search and gives 0 here, not the default from a lower
                // step.
                result = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));                
            }
            return result;
        }
        /// <summary>
        /// Returns DtValue for an account from the account cascade. The result is 01/01/1800 when
        /// nothing matches or the value is blank.
        /// </summary>
        public DateTime getAcConfigDByAcMastID(string configMastID, string acMastID, string userID)
        {
            DateTime result = DateTime.Parse("01/01/1800");
            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                result = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Returns CharValue for an account as text. The result is an empty string when nothing
        /// matches or the value is NULL.
        /// </summary>
        public string getAcConfigSByAcMastID(string configMastID, string acMastID, string userID)
        {
            string result = string.Empty;
            DataSet ds = getAcConfigByAcMastID(configMastID, acMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {                
                object o = ds.Tables[0].Rows[0]["CharValue"];
                result = (o == DBNull.Value || o == null) ? string.Empty : o.ToString();
            }

            return result;
        }
        
        /// <summary>
        /// Resolves an account setting from the most specific row to the least. The order is: this
        /// account for this user, this account for all users (AppUserID NULL), then the account's
        /// AcActID for the user and for all users, then its AcSuperID for the user and for all
        /// users, and finally the ConfigMast default. Each step runs only when the previous one
        /// returned no rows.
        /// </summary>
        private DataSet getAcConfigByAcMastID(string configMastID, string acMastID, string userID)
        {
            DataBase dbLocal = new DataBase();


            // EDT DESC puts the most recent row first when several overrides match, and the
            // getters read only row 0. Unlike the other queries, this one has no dbNoLockString.
            string sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue FROM UserConfig " +
                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcMastID='" + escapeSql(acMastID) +
                "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0 Order By EDT DESC";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    // A row whose AppUserID is NULL applies to every user of the account. It is
                    // used only when the user has no row of their own.
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue  FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID IS NULL AND R=0 AND T=0 Order By EDT DESC";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                    if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                    {
                        // Looks up the account's AcActID and AcSuperID so the search can widen to
                        // those groups. Only an active AcMast row (R=0 and T=0) counts.
                        sql = "SELECT AcActID,AcSuperID FROM AcMast  " + Settings.dbNoLockString + "  WHERE AcMastID='" + escapeSql(acMastID) + "' AND R=0 AND T=0";
                        DataSet dsSuperID = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                        // If the account is missing or inactive, all four group steps are skipped
                        // and the search goes straight to the ConfigMast default.
                        if (dsSuperID.Tables[0].Rows.Count > 0)
                        {
                        // These values come from the AcMast row and are placed in the literal as
                        // they are, without escapeSql. The group steps have no ORDER BY, so when
                        // several rows match, the query does not decide which one comes first.
                        sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue  FROM UserConfig  " + Settings.dbNoLockString + "  " +
                        "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + dsSuperID.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID='" + escapeSql(userID) +
                        "' AND R=0 AND T=0";
                        ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                        if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                        {
                            // From here on the queries drop CharSubValue. Callers of this cascade
                            // should read only ValueType, NumValue, DtValue and CharValue, the
                            // columns every step returns.
                            sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + " " +
                                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + dsSuperID.Tables[0].Rows[0]["AcActID"] +
                                "' AND AppUserID IS NULL AND R=0 AND T=0";
                            ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                            // The AcSuperID steps run only when no AcActID row matched, either for
                            // the user or for all users.
                            if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                            {
                                //retrieve the configuration setting for SuperID
                                sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + " " +
                                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" + dsSuperID.Tables[0].Rows[0]["AcSuperID"]
                                + "' AND AppUserID='" + escapeSql(userID) + "'" +
                                "AND R=0 AND T=0";
                                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                                {
                                    // This step has no dbNoLockString after UserConfig, unlike the
                                    // steps around it.
                                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" +
                                        dsSuperID.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID IS NULL AND R=0 AND T=0";
                                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                                }//If
                            }//If
                        }//If
                        }
                    }//If
                }//If

                //retrieve the configMast settings
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    // The ConfigMast default is the last step. It also runs when the AcMast lookup
                    // found no account.
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns NumValue resolved from the AcActID cascade. The result is 0 when nothing matches
        /// or the value is NULL or blank.
        /// </summary>
        public double getAcConfigNByAcActID(string configMastID, string acActID, string userID)
        {
            double result = 0;
            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                result = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Returns DtValue resolved from the AcActID cascade. The result is 01/01/1800 when nothing
        /// matches or the value is blank.
        /// </summary>
        public DateTime getAcConfigDByAcActID(string configMastID, string acActID, string userID)
        {
            DateTime result = DateTime.Parse("01/01/1800");
            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                result = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Returns CharValue resolved from the AcActID cascade. The result is an empty string when
        /// nothing matches or the value is NULL.
        /// </summary>
        public string getAcConfigSByAcActID(string configMastID, string acActID, string userID)
        {
            string result = string.Empty;
            DataSet ds = getAcConfigByAcActID(configMastID, acActID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["CharValue"];
                result = (o == DBNull.Value || o == null) ? string.Empty : o.ToString();
            }
            return result;
        }

        /// <summary>
        /// Resolves in three steps: the user's row for this AcActID, then the row for all users
        /// (AppUserID NULL), then the ConfigMast default. A step runs only when the one before
        /// returned nothing.
        /// </summary>
        private DataSet getAcConfigByAcActID(string configMastID, string acActID, string userID)
        {
            DataBase dbLocal = new DataBase();
            
            string sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  " +
                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + escapeSql(acActID) + "' AND AppUserID='" + escapeSql(userID) +
                "' AND R=0 AND T=0";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                // A row for all users is only a fallback. Whenever the user has their own row for
                // the account, that row wins.
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig   " + Settings.dbNoLockString + "  " +
                    "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + escapeSql(acActID) + "' AND AppUserID IS NULL AND R=0 AND T=0";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
                // The ConfigMast default has no R/T filter. The cascade therefore returns a row
                // whenever the ConfigMastID exists.
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns NumValue resolved from the AcSuperID cascade. The result is 0 when nothing
        /// matches or the value is NULL or blank.
        /// </summary>
        public double getAcConfigNByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            double result = 0;
            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                result = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Returns DtValue resolved from the AcSuperID cascade. The result is 01/01/1800 when
        /// nothing matches or the value is blank.
        /// </summary>
        public DateTime getAcConfigDByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            DateTime result = DateTime.Parse("01/01/1800");
            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                result = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Returns CharValue resolved from the AcSuperID cascade. The result is an empty string
        /// when nothing matches or the value is NULL.
        /// </summary>
        public string getAcConfigSByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            string result = string.Empty;
            DataSet ds = getAcConfigByAcSuperID(configMastID, acSuperID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["CharValue"];
                result = (o == DBNull.Value || o == null) ? string.Empty : o.ToString();
            }
            return result;
        }
        
        /// <summary>
        /// Works like getAcConfigByAcActID but matches on AcSuperID. The order is the user's row,
        /// then the row for all users, then the ConfigMast default.
        /// </summary>
        private DataSet getAcConfigByAcSuperID(string configMastID, string acSuperID, string userID)
        {
            DataBase dbLocal = new DataBase();
            
            string sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  " +
                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" + escapeSql(acSuperID) + "' AND AppUserID='" + escapeSql(userID) +
                "' AND R=0 AND T=0";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  " +
                    "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" + escapeSql(acSuperID) + "' AND AppUserID IS NULL AND R=0 AND T=0";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Uses the user id from Settings.userInfo, so the result depends on that user.
        /// </summary>
        public Config getConfigObjectByID(string configMastID)
        {
            return this.getConfigObjectByID(configMastID, Settings.userInfo.userId);
        }
        /// <summary>
        /// Resolves the setting through the user, rule-set and ConfigMast cascade and copies the
        /// first row into a Config object. When nothing is found, the object comes back with the
        /// values set by its constructor.
        /// </summary>
        public Config getConfigObjectByID(string configMastID, string userID)
        {
            Config conf = new Config();
            DataSet ds = getConfigByIDUserID(configMastID, userID);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                // NULL becomes null for the text fields, 0 for the numbers and 01/01/1800 for the
                // date. The other fields are filled even when some columns are NULL.
                conf.valueType = (dr["ValueType"] == DBNull.Value || dr["ValueType"] == null) ? null : dr["ValueType"].ToString();
                conf.numValue = (dr["NumValue"] == DBNull.Value || dr["NumValue"] == null) ? 0 : Convert.ToDecimal(dr["NumValue"]);
                // The cast to int drops the fraction, rounding toward zero. A NumValue of 2.9
                // gives 2 and -2.9 gives -2. A value beyond the int range throws an exception.
                conf.intNumValue = (dr["NumValue"] == DBNull.Value || dr["NumValue"] == null) ? 0 : (int)Convert.ToDecimal(dr["NumValue"]);
                conf.charValue = (dr["CharValue"] == DBNull.Value || dr["CharValue"] == null) ? null : dr["CharValue"].ToString();
                conf.charSubValue = (dr["CharSubValue"] == DBNull.Value || dr["CharSubValue"] == null) ? null : dr["CharSubValue"].ToString();
                // This cast needs the provider to return DtValue as a DateTime. Unlike the getters
                // that parse text, it does not accept a string column.
                conf.dtValue = (dr["DtValue"] == DBNull.Value || dr["DtValue"] == null) ? DateTime.Parse("01/01/1800") : (DateTime)dr["DtValue"];
            }
            return conf;
        }

        /// <summary>
        /// Returns DtValue for an account at one location. The result is 01/01/1800 when nothing
        /// matches or the value is blank.
        /// </summary>
        public DateTime getAcConfigDByAcMastIDForBranch(string configMastID, string acMastID, string userID,string strLocId)
        {
            DateTime result = DateTime.Parse("01/01/1800");
            DataSet ds = getAcConfigByAcMastIDForBranch(configMastID, acMastID, userID, strLocId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                result = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Uses the same seven-step account cascade as getAcConfigByAcMastID, but against
        /// UserConfigForBranch, and every step also filters on LocID. Rows stored for other
        /// locations are never considered.
        /// </summary>
        private DataSet getAcConfigByAcMastIDForBranch(string configMastID, string acMastID, string userID,string strLocId)
        {
            DataBase dbLocal = new DataBase();


            // EDT DESC makes row 0 the most recent override for this account, user and location.
            string sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue FROM UserConfigForBranch " +
                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcMastID='" + escapeSql(acMastID) +
                "' AND AppUserID='" + escapeSql(userID) + "' AND R=0 AND T=0  and LocID ='" + escapeSql(strLocId) + "' Order By EDT DESC";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue  FROM UserConfigForBranch  " + Settings.dbNoLockString + "  " +
                        "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcMastID='" + escapeSql(acMastID) + "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "' Order By EDT DESC";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                    if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                    {
                        // Finds the account's group ids for the wider steps. If no active AcMast
                        // row exists, the search goes straight to the branch default.
                        sql = "SELECT AcActID,AcSuperID FROM AcMast  " + Settings.dbNoLockString + "  WHERE AcMastID='" + escapeSql(acMastID) + "' AND R=0 AND T=0";
                        DataSet dsSuperID = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                        if (dsSuperID.Tables[0].Rows.Count > 0)
                        {
                        sql = "SELECT ValueType,NumValue,DtValue,CharValue,CharSubValue  FROM UserConfigForBranch  " + Settings.dbNoLockString + "  " +
                        "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + dsSuperID.Tables[0].Rows[0]["AcActID"] + "' AND AppUserID='" + escapeSql(userID) +
                        "' AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";
                        ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                        if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                        {
                            sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfigForBranch  " + Settings.dbNoLockString + " " +
                                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcActID='" + dsSuperID.Tables[0].Rows[0]["AcActID"] +
                                "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";
                            ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                            if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                            {
                                //retrieve the configuration setting for SuperID
                                sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfigForBranch  " + Settings.dbNoLockString + " " +
                                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" + dsSuperID.Tables[0].Rows[0]["AcSuperID"]
                                + "' AND AppUserID='" + escapeSql(userID) + "'" +
                                "AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";
                                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);

                                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                                {
                                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfigForBranch WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND AcSuperID='" +
                                        dsSuperID.Tables[0].Rows[0]["AcSuperID"] + "' AND AppUserID IS NULL AND R=0 AND T=0 and LocID ='" + escapeSql(strLocId) + "'";
                                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                                }//If
                            }//If
                        }//If
                        }
                    }//If
                }//If

                //retrieve the configMast settings
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    // The final default comes from ConfigMastForBranch for this location. It does
                    // not come from ConfigMast, so a location without a row there gets an empty
                    // result and the 01/01/1800 date.
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMastForBranch  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "' and LocID ='" + escapeSql(strLocId) + "'" ;
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }

            return ret;
        }

        /// <summary>
        /// For getting ConfigSubC value
        /// </summary>
        /// <param name="strConfigSubID"></param>
        /// <returns></returns>
        public string getConfigSubCValue(string strConfigSubID)
        {
            // Reads anyValue from ConfigSub for this id. The method returns an empty string when
            // there is no row or the value is NULL.
            string sql = "select anyValue from ConfigSub where ConfigSubID = '" + escapeSql(strConfigSubID) + "'";
            object o;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                o = dbLocal.ExecuteScalar(connection, CommandType.Text, sql);
            }
            if (o != null && o != DBNull.Value)
            {
                return o.ToString();
            }
            return string.Empty;
        }


        /// <summary>
        /// Returns NumValue for a location. The result is 0 when nothing matches or the value is
        /// NULL or blank.
        /// </summary>
        public double getAcConfigNByLocID(string configMastID, string strLocId)
        {
            double result = 0;
            DataSet ds = getAcConfigByLocId(configMastID, strLocId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                result = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));
            }

            return result;
        }
        /// <summary>
        /// Resolves in two steps: the first UserConfig row whose ConfigLocID matches, whoever the
        /// user is, then the ConfigMast default.
        /// </summary>
        private DataSet getAcConfigByLocId(string configMastID, string strLocID)
        {
            DataBase dbLocal = new DataBase();


            // This step has no user filter and no ORDER BY. When several users have rows for the
            // location, the query does not decide which one comes first.
            string sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM UserConfig  " + Settings.dbNoLockString + "  " +
                "WHERE ConfigMastID='" + escapeSql(configMastID) + "' AND ConfigLocID='" + escapeSql(strLocID) + 
                "' AND R=0 AND T=0";

            DataSet ret;
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                if (ret == null || (ret != null && ret.Tables[0].Rows.Count <= 0))
                {
                    sql = "SELECT ValueType,NumValue,DtValue,CharValue FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='" + escapeSql(configMastID) + "'";
                    ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sql);
                }
            }
            return ret;
        }

        #region Config Methods using Stored Procedure
        /// <summary>
        /// Passes null for the date, leaving the date handling to the GetConfigValue procedure.
        /// </summary>
        public double getConfigNByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
           return getConfigNByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, null);
        }

        /// <summary>
        /// Returns NumValue from the first row the procedure returns. The result is 0 when there
        /// are no rows or the value is NULL or blank.
        /// </summary>
        public double getConfigNByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid,string dt)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, dt);
            double result = 0;
            // Tables[0] is read without checking Tables.Count, so a non-null result must contain
            // at least one table.
            if (ds != null && ds.Tables[0].Rows.Count != 0)
            {
                object o = ds.Tables[0].Rows[0]["NumValue"];
                result = double.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "0" : o.ToString()));
            }
            return result;
        }

        /// <summary>
        /// Returns DtValue from the procedure's first row, or 01/01/1800 when there is no row or
        /// the value is blank. It always passes a null date.
        /// </summary>
        public DateTime getConfigDByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid);
            DateTime result = DateTime.Parse("01/01/1800");
            if (ds != null && ds.Tables[0].Rows.Count != 0)
            {
                object o = ds.Tables[0].Rows[0]["DtValue"];
                result = DateTime.Parse(((o == DBNull.Value || o == null || o.ToString() == string.Empty) ? "01/01/1800" : o.ToString()));
            }
            return result;
        }
        
        /// <summary>
        /// Returns CharValue from the procedure's first row as text, or an empty string when there
        /// is no row or the value is NULL.
        /// </summary>
        public string getConfigSByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            DataSet ds = getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid);
            string result = string.Empty;
            if (ds!=null&&ds.Tables[0].Rows.Count !=0)
            {
                object o = ds.Tables[0].Rows[0]["CharValue"];
                result = (o == DBNull.Value || o == null) ? string.Empty : o.ToString();                                    
            }
            return result;
        }

        /// <summary>
        /// Passes a null transaction date on to the full overload.
        /// </summary>
        private System.Data.DataSet getConfigByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid)
        {
            return getConfigByParameter(configMastid, appUserID, acMastId, acActId, acSuperID, locId, secID, rolemastid, null);
        }

        /// <summary>
        /// Sends all the lookup keys to the stored procedure GetConfigValue and returns its result
        /// set. The keys are the setting, location, account, account group, super group, user,
        /// section and role. Unlike the text queries above, the values travel as command
        /// parameters, so they are not built into the SQL.
        /// </summary>
        private System.Data.DataSet getConfigByParameter(string configMastid, string appUserID, string acMastId, string acActId, string acSuperID, string locId, string secID, string rolemastid, string dt)
        {
            // A null or empty location becomes the company's active id from Settings.companyInfo,
            // so every call sends a location.
            if (string.IsNullOrEmpty(locId))
                locId = Settings.companyInfo.ActivePHID;

            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                // The command type is set again right after the command is created, which makes
                // sure it runs as a procedure call.
                DbCommand dbCommand = dbLocal.getStoredProcCommand("GetConfigValue");
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbLocal.addInParameter(dbCommand, "@ConfigMastid", DbType.String, configMastid);
                dbLocal.addInParameter(dbCommand, "@LocId", DbType.String, locId);
                dbLocal.addInParameter(dbCommand, "@AcMastId", DbType.String, acMastId);
                dbLocal.addInParameter(dbCommand, "@AppUserID", DbType.String, appUserID);
                dbLocal.addInParameter(dbCommand, "@AcActId", DbType.String, acActId);
                dbLocal.addInParameter(dbCommand, "@AcSuperID", DbType.String, acSuperID);
                dbLocal.addInParameter(dbCommand, "@SecID", DbType.String, secID);
                dbLocal.addInParameter(dbCommand, "@rolemastid", DbType.String, rolemastid);
                // The date arrives as text but is declared as DbType.DateTime. The provider
                // converts it when the command runs.
                dbLocal.addInParameter(dbCommand, "@dt", DbType.DateTime, dt); //transaction date for trial and back-dated transactions
                ret = dbLocal.ExecuteDataset(connection, dbCommand);
            }
            return ret;
        }

        #endregion
        /// <summary>
        /// Returns AcMastID and NumValue from every active UserConfig row for one fixed setting id,
        /// across all users and accounts. The query has no ORDER BY, so the rows come back in no
        /// set order.
        /// </summary>
        public DataSet getColumnwisePassbookHeads()
        {
            string sqlCommand = "select AcMastID,NumValue from userconfig "+
                                " where configmastid = '#cm772' and r = 0 and t = 0 ";
            
            DataSet ret;
            DataBase dbLocal = new DataBase();
            using (IDbConnection connection = dbLocal.GetConnection())
            {
                ret = dbLocal.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            }
            return ret;
        }
       

    }
}
