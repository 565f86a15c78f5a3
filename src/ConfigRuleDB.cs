/*
 * Reads and saves rule sets, configuration masters and their details through the DataBase helper.
 * Each save method prepares its typed dataset, opens a connection, begins a ReadCommitted
 * transaction, writes the changes and commits. Any exception is rethrown as a DALException that
 * carries the dataset. Each read method opens its own connection and builds SQL text, passing most
 * caller values through escapeSql. It then fills a DataSet the caller supplies, or returns a new
 * DataSet or a single value. No state is kept between calls, and most queries keep only rows with
 * R=0 and T=0.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Data.Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls; every method creates its own
    /// DataBase object and connection.
    /// </summary>
    public class ConfigRuleDB
    {
        #region - - - Constructors  - - -

        public ConfigRuleDB()
        {
         
        }

        #endregion

        #region - - - Core  - - -
        /// <summary>
        /// Updates the specified rule set data into the database.
        /// </summary>
        /// <param name="configRuleDS">
        /// Rule set data which need to be updated.
        /// </param>
        /// <returns>
        /// True, if update was successful.Otherwise it will raise an
        /// exception.
        /// </returns>
        public Boolean post(ConfigRuleDS configRuleDS, Common.EntryEnum entry)
        {
            DataBase db = new DataBase();
            try
            {
                
                // Only new rule sets get a fresh tran no, and it is set before
                // prepareDsForUpdation so the preparation step already sees the shared number on
                // the RuleSet row and on every UserConfig row.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(configRuleDS);
                }

                //Prepare dataset for updation
                db.prepareDsForUpdation(configRuleDS, Tables.RuleSet, entry);

                //Update the record

                using (IDbConnection con = db.GetConnection())
                {
                    // TrackUpdate, UpdateDataset and UpdateDataForHO all run under this one
                    // transaction, and Commit is reached only if none of them throws; an exception
                    // skips the commit and goes to the catch block below.
                    IDbTransaction Transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(configRuleDS, entry, Transaction, Tables.RuleSet, "RuleSetID");
                    //make log description same as rule name.
                    if (configRuleDS.Tables[Tables.LogMast].Rows.Count > 0)
                    {
                        // The LogMast description is overwritten with the first RuleSet row's name
                        // before UpdateDataset runs, so the saved log carries the rule name; if
                        // the RuleSet table has no row, Rows[0] throws and the error is rethrown
                        // as a DALException.
                        configRuleDS.Tables[Tables.LogMast].Rows[0]["LogDesc"] = configRuleDS.Tables[Tables.RuleSet].Rows[0]["RuleSetName"];
                    }

                    db.UpdateDataset(configRuleDS, entry, Transaction, Tables.RuleSet, "RuleSetID");
                    db.UpdateDataForHO(configRuleDS, entry, Transaction, Tables.RuleSet, "RuleSetID");
                    Transaction.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, its message gets "
                // [Updatefailure]" appended, and the dataset being saved travels with the
                // DALException.
                throw new DALException(ex.Message+" [Updatefailure]", ex, configRuleDS);
            }
        }

        
        /// <summary>
        /// Follows the same prepare, transaction and commit order as post, but has no tran-no step,
        /// no log step and no HO update; the preparation uses the entry date from GetEntrydt and an
        /// empty string.
        /// </summary>
        public Boolean postConfigMast(ConfigMastDS configMastDS, Common.EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                
                //Prepare dataset for updation
                db.prepareDsForUpdation(configMastDS, entry, db.GetEntrydt(), string.Empty);

                //Update the record
                using (IDbConnection con = db.GetConnection())
                {
                    IDbTransaction Transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    
                    db.UpdateDataset(configMastDS, entry, Transaction);
                    

                    Transaction.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, configMastDS);
            }
        }

        public Boolean postConfigMastEntryMode(ConfigMastDS configMastDS, Common.EntryEnum entry, Int32 billTypeSecurity)
        {
            try
            {
                DataBase db = new DataBase();

                // The entry-mode flags are filled from billTypeSecurity before preparation, so the
                // flag values are part of the rows that UpdateDataset and UpdateDataForHO write.
                Utility.fillEntryModeFlag(configMastDS, billTypeSecurity);

                //Prepare dataset for updation
                db.prepareDsForUpdation(configMastDS, entry, db.GetEntrydt(), string.Empty);

                //Update the record
                using (IDbConnection con = db.GetConnection())
                {
                    IDbTransaction Transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.UpdateDataset(configMastDS, entry, Transaction);
                    // Unlike postConfigMast, this path also calls UpdateDataForHO, keyed on the
                    // ConfigMastId column, inside the same transaction.
                    db.UpdateDataForHO(configMastDS, entry, Transaction, Tables.ConfigMast , "ConfigMastId");

                    Transaction.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, configMastDS);
            }
        }

        public void fillByID(ConfigRuleDS ds, string ruleSetId)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                // Fills the dataset by matching the RuleSetID column to ruleSetId through the
                // helper's generic fill.
                db.FillDatasetByID(ds, con, "RuleSetID", ruleSetId);
            }
        }

        public void fillAllByID(DataSet ds, string ruleSetId, string configType)
        {
            // A null softwareId adds no software filter, so ConfigMast rows for every software are
            // included.
            fillAllByID(ds, ruleSetId, configType, null);
        }

        public void fillAllByID(DataSet ds, string ruleSetId, string configType, string softwareId)
        {
            DataBase db = new DataBase();

            string softCondition = string.Empty;
            // When softwareId is set, a row is kept if its SoftwareIdList contains the id followed
            // by a comma or is NULL; for example, softwareId "3" gives LIKE '%3,%', which matches
            // the list "1,3,5,".
            if(softwareId != null && softwareId != string.Empty)
            {
                softCondition = " AND (SoftwareIdList LIKE '%" + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }

            using (IDbConnection con = db.GetConnection())
            {
                //Reprorduce filldatasetbyID
                db.FillDataset(con, CommandType.Text, "Select * from RuleSet where R=0 and T=0 and RuleSetId='" + escapeSql(ruleSetId) + "'", ds, new string[] { Tables.RuleSet });
                // All three fills share one open connection and one DataSet, giving the tables
                // RuleSet, ConfigMast (ordered by ConfigNo, excluding built-in rows) and
                // ConfigAll.
                db.FillDataset(con, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 and Inbuilt=0 and ConfigType='" + escapeSql(configType) + "' " + softCondition + " Order By ConfigNo", ds, new string[] { Tables.ConfigMast });
                DbCommand dbCommand = db.getStoredProcCommand("GetConfigAll");
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@ruleSetId", DbType.String, ruleSetId);
                // A null configMastId and an inBuilt of 0 are passed to GetConfigAll alongside the
                // rule set id.
                db.addInParameter(dbCommand, "@configMastId", DbType.String, null);
                db.addInParameter(dbCommand, "@inBuilt", DbType.Int32, 0);
                db.FillDataset(con, dbCommand, ds, "ConfigAll");
            }
        }

        /// <summary>
        /// Returns the rule sets from the database that match
        /// <paramref name="commonCondiString"/>, ordered according to
        /// <paramref name="commonOrderString"/>.
        /// </summary>
        /// <param name="commonCondiString">
        /// The string containing condition based on which rule sets are to be
        /// returned.
        /// </param>
        /// <param name="commonOrderString">
        /// String specifying the order in which rule sets are to be returned.
        /// </param>
        /// <returns>
        /// Rule sets from the database based on the condition and ordering
        /// passed.
        /// </returns>
        public DataSet getRuleSetListByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string selectString;
            // commonCondiString is appended after the fixed R=0 and T=0 filters and
            // commonOrderString after ORDER BY exactly as given, without escaping, so both must
            // already be valid SQL fragments.
            selectString = "SELECT RuleSet.RuleSetID,RuleSet.RuleSetName,RuleSet.R,RuleSet.T " +
                              " FROM RuleSet " + Settings.dbNoLockString + " " +
                              " where RuleSet.R=0 and RuleSet.T=0 and " +
                              commonCondiString + " ORDER BY " + commonOrderString ?? "";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;

        }

        public DataSet getConfigMastDetbyID(string configMastId)
        {
            DataBase db = new DataBase();
            string selectString;
            // Returns the id and name of each live ConfigDet row that belongs to the given
            // ConfigMast.
            selectString = "SELECT ConfigDetID,Name " +
                             "FROM  ConfigDet " + Settings.dbNoLockString + " " +
                            " where ConfigDet.R=0 and ConfigDet.T=0 and " +
                            " ConfigDet.ConfigMastID='" + escapeSql(configMastId) + "'";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;

        }

        public DataSet getYesNo()
        {
            DataBase db = new DataBase();
            string selectString;
            // Yes/no choices come from PLCodeMast rows with entity '#YESNO' and type 2, ordered by
            // their integer code.
            selectString = "SELECT IntCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + " " +
                            " WHERE PLEntityId='#YESNO' AND type=2 ORDER BY IntCode";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }

        public DataSet getResponseType()
        {
            DataBase db = new DataBase();
            string selectString;
            selectString = "SELECT IntCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + " " +
                            " WHERE PLEntityId='#RESPONSETYPE' AND type=2 ORDER BY IntCode";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }
        public DataSet getValueType()
        {
            DataBase db = new DataBase();
            string selectString;
            // Unlike the two lookups above, this one returns StrCode rather than IntCode and sorts
            // it in descending order.
            selectString = "SELECT StrCode,PLCodeName FROM PLCodeMast " + Settings.dbNoLockString + " " +
                            " WHERE PLEntityId='#VALUETYPE' AND type=2 ORDER BY StrCode desc";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }

        public DataSet getConfigMastList()
        {
            return getConfigMastList(null);
        }

        public DataSet getConfigMastList(string softwareId)
        {
            DataBase db = new DataBase();

            string softCondition = string.Empty;
            if (softwareId != null && softwareId != string.Empty)
            {
                // Uses the same SoftwareIdList rule as fillAllByID: a row is kept if its list
                // contains the id followed by a comma or is NULL, and built-in masters are always
                // excluded.
                softCondition = " AND (SoftwareIdList LIKE '%" + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }

            string selectString;
            selectString = "SELECT ConfigMastID,ConfigName FROM ConfigMast " + Settings.dbNoLockString + " " +
                             " where ConfigMast.R=0 and ConfigMast.T=0 and ConfigMast.Inbuilt=0 " + softCondition;
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;

        }

        /// <summary>
        /// Function to return the rule set id by name
        /// </summary>
        /// <param name="ruleName">Name of the rule</param>
        public String getByRuleName(String ruleName)
        {
            DataBase db = new DataBase();
            string selectString;
            selectString = "SELECT RuleSetID,RuleSetName FROM RuleSet " + Settings.dbNoLockString + " " +
                             " where RuleSet.R=0 and RuleSet.T=0 and RuleSet.RuleSetName='" + escapeSql(ruleName) + "' ";

            String id;
            using (IDbConnection con = db.GetConnection())
            {
                // The scalar result is taken as the RuleSetID, the first selected column; the cast
                // requires that value to be a string.
                id = (String)db.ExecuteScalar(con, CommandType.Text, selectString);
            }
            return id;
        }
        public string getValueTypeByConfigDetID(string configDetID)
        {
            DataBase db = new DataBase();
            string selectString;
            selectString = "SELECT ValueType,Name FROM ConfigDet " + Settings.dbNoLockString + " " +
                             " where ConfigDet.R=0 and ConfigDet.T=0 and " +
                             "ConfigDet.ConfigDetID='" + escapeSql(configDetID) + "'";

            String id;
            using (IDbConnection con = db.GetConnection())
            {
                // The scalar result is taken as ValueType, the first selected column, even though
                // the local variable is named id.
                id = (String)db.ExecuteScalar(con, CommandType.Text, selectString);
            }
            return id;

        }
        
        /// <summary>
        /// Assigns the new tran no to RuleSet and Userconfigurations since both of them use the same tran no.
        /// </summary>
        /// <param name="ds">ConfigRuleDS object.</param>
        private void replanceTranNo(ConfigRuleDS ds)
        {
            string tNo;
            // One tran no is fetched and shared, so the first RuleSet row and every UserConfig row
            // end up with the same value; an empty UserConfig table leaves only the RuleSet row
            // changed.
            tNo = TranDB.getTranNo();

            ds.Tables[Tables.RuleSet].Rows[0]["tno"] = tNo;
            foreach (DataRow dr in ds.Tables[Tables.UserConfig].Rows)
            {
                dr["tno"] = tNo;
            }
        }

        public DataSet getConfigAllByConfigMastId(string configMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand("GetConfigAll");
                dbCommand.CommandType = CommandType.StoredProcedure;
                // The rule set comes from the logged-in user's settings rather than from a
                // parameter, so the result depends on who is signed in.
                db.addInParameter(dbCommand, "@ruleSetId", DbType.String, Settings.userInfo.ruleSetId);
                db.addInParameter(dbCommand, "@configMastId", DbType.String, configMastId);
                db.addInParameter(dbCommand, "@inBuilt", DbType.String, null);
                // The dataset is returned from inside the using block, and the connection is
                // disposed after ExecuteDataset has finished.
                return db.ExecuteDataset(con, dbCommand); 

            }
        }

        public void fillFeatureRoleByID(DataSet ds, string ruleSetId)
        {
            fillFeatureRoleByID(ds, ruleSetId, null);
        }

        public void fillFeatureRoleByID(DataSet ds, string ruleSetId, string softwareId)
        {
            DataBase db = new DataBase();

            string softCondition = string.Empty;
            if (softwareId != null && softwareId != string.Empty)
            {
                softCondition = " AND (SoftwareIdList LIKE '%" + escapeSql(softwareId) + ",%' OR SoftwareIdList IS NULL)";
            }

            using (IDbConnection con = db.GetConnection())
            {
                // A FeatureRole row is kept only when both RuleSetId and MastRuleSetId equal
                // ruleSetId, and the optional SoftwareIdList condition is added as well.
                db.FillDataset(con, CommandType.Text, "Select * from FeatureRole " + Settings.dbNoLockString + " " +
                                " where RuleSetId='" + escapeSql(ruleSetId) + "' AND MastRuleSetId='" + escapeSql(ruleSetId) + "' " + softCondition, ds, new string[] { Tables.FeatureRole });

            }
        }

        public DataSet getentityproperty(string configMastID)
        {
            return new DataSet();

        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            // A null value stays null; for example, the name O'Brien becomes O''Brien, which SQL
            // reads back as O'Brien inside the quoted literal.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
