/*
 * Reads and saves configuration rows for the ConfigMast, UserConfig, ConfigSub and SMSMast tables.
 * Each fill method opens its own connection and loads one table into the caller's DataSet under a
 * fixed table name. The ConfigMast loads also keep only rows meant for the current software id, or
 * rows with no software list. post and postConfigSub write a prepared DataSet inside a
 * ReadCommitted transaction. post and setSMSMailLastEdtTNo wrap failures in DALException, while
 * postConfigSub rethrows them.
 */
using System;
using System.Data;
using Common;
using System.Data.Common;

namespace DataAccess
{
    public class UserConfigDB
    {
        public UserConfigDB()
        {
        }
        /// <summary>
        /// The order matters: the DataSet is prepared outside the transaction, then change
        /// tracking, the update and the UpdateDataForHO step all run in one transaction. A failure
        /// in any of them therefore leaves nothing committed.
        /// </summary>
        public Boolean post(DataSet userConfigDS, EntryEnum entry,
                       string strLocID, string strActivePHID, string strUserID)
        {
            DataBase dataBase;
            IDbTransaction tran = null;
            try
            {
                dataBase = new DataBase();                
                // Uses the DataBase entry date and an empty string for the preparation step. This
                // has to happen before the transaction starts.
                dataBase.prepareDsForUpdation(userConfigDS, entry, dataBase.GetEntrydt(), string.Empty);
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(userConfigDS, entry, tran, "ConfigMast", strUserID, "#B39", strLocID, strActivePHID);
                    dataBase.UpdateDataset(userConfigDS, entry, tran);
                    dataBase.UpdateDataForHO(userConfigDS, entry, tran, "ConfigMast", "ConfigMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, userConfigDS);
            }
        }

        public void fillConfigMast(DataSet ds, String parentID)
        {
            DataBase dataBase = new DataBase();
            string strFilterString = string.Empty;
            // Matches rows whose SoftwareIdList contains the current software id followed by a
            // comma, or rows with no list. For example, with id 5, "3,5," matches, and so does a
            // null list. Each id in the list therefore needs a trailing comma to be found.
            strFilterString = " AND (SoftwareIdList LIKE '%" + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 and ParentId='" + (parentID ?? string.Empty).Replace("'", "''") + "' "
                                                      + strFilterString + " Order By ConfigNo", ds, new string[] { "ConfigMast" });
            }
        }
        /// <summary>
        /// filterString is inserted as a raw predicate before the software filter, so it must be
        /// valid SQL on its own, for example "ParentId='X'".
        /// </summary>
        public void fillConfigMastALL(DataSet ds, String filterString)
        {
            DataBase dataBase = new DataBase();
            String strFilterString = " (SoftwareIdList LIKE '%" + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, CommandType.Text, "Select * from ConfigMast where configmast.R=0 and configmast.T=0 and " + filterString
                                                        + " AND " + strFilterString + " Order By ConfigNo", ds, new string[] { "ConfigMast" });
            }
        }
        /// <summary>
        /// Loads the UserConfig rows for one ConfigMastID, oldest edt first.
        /// </summary>
        public void fillUserConfigByID(DataSet ds, string configMastID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, CommandType.Text, "Select * from UserConfig where R=0 and T=0 and "
                                                    + "ConfigMastID='" + (configMastID ?? string.Empty).Replace("'", "''")
                                                    + "' Order By edt " , ds, new string[] { "UserConfig" });
            }
        }

        /// <summary>
        /// Loads only Type 2 ConfigMast rows for this software, newest CDT first.
        /// </summary>
        public void fillConfigMast(DataSet ds)
        {
            DataBase dataBase = new DataBase();
            string strFilterString = string.Empty;
            strFilterString = " AND (SoftwareIdList LIKE '%" + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, CommandType.Text, "Select * from ConfigMast where R=0 and T=0 AND TYPE = 2 " 
                                                      + strFilterString + " Order By CDT DESC", ds, new string[] { "ConfigMast" });
            }
        }

        /// <summary>
        /// Returns the selected UserConfig value columns for one ConfigMastId in a new DataSet.
        /// </summary>
        public DataSet getUserConfigByConfigMastID(String configMastID)
        {
            string cmdstr = "SELECT UserConfigId, AcMastID, NumValue," 
                + "  CharValue, DtValue, AcActID, AcSuperID, ConfigKindFieldName, ConfigKindFieldValue, CharSubValue " 
                + ", ConfigLocId,ConfigSecId,ConfigDt FROM UserConfig " 
                + "  WHERE R = 0 AND T = 0 AND ConfigMastId ='" + (configMastID ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdstr);
            }
            return ds;
        }

        public void fillConfigSub(DataSet ds, String configMastID)
        {
            // Loads the ConfigSub rows in PRINTORDER sequence. Quotes in the id are doubled.
            string cmdStr = "SELECT * FROM ConfigSub WHERE R = 0 AND T = 0 AND ConfigmastID = '" + (configMastID ?? string.Empty).Replace("'", "''") + "' ORDER BY PRINTORDER";
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cnn, CommandType.Text, cmdStr, ds, new string[] { "ConfigSub" });
            }
        }
        public Boolean postConfigSub(DataSet ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // This sets the PrepareDSForUpdation extended property in place of calling
                // prepareDsForUpdation. The Contains check is needed because
                // ExtendedProperties.Add throws on a key that is already present.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.UpdateDataset(ds, entry, tran, "ConfigSub", "ConfigSubId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                // Runs after commit and after failure, so the transaction is disposed in both
                // cases.
                if (tran != null)
                    tran.Dispose();
            }
        }

        public void setSMSMailLastEdtTNo(String strNewTNo, String strCondi)
        {

            String cmdStr;
            IDbTransaction tran = null;
            DataBase dataBase = new DataBase();
            try
            {
                // Stamps the matching SMSMast rows with the server's getdate() and the new number.
                // strCondi is appended as a raw predicate after R=0.
                cmdStr = "Update SMSMast Set InnerLEDt=getdate(), InnerLTNo='" + (strNewTNo ?? string.Empty).Replace("'", "''") + "' where SMSMast.R=0 and " + strCondi;

                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
                    tran.Commit();

                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, null);
            }
        }
    }
}
