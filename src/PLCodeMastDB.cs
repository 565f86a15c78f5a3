/*
 * Reads and saves Plcodemast rows through the shared DataBase helper. SQL text is built by
 * concatenation, and single quotes in ID and name values are doubled. post prepares the dataset
 * and opens one connection with a ReadCommitted transaction. Inside it, post rejects a name
 * already held by another live row, then runs the tracking, update and head-office steps and
 * commits. Query methods each open their own connection, and several append a caller's condition
 * as-is. getPLCodeList filters a static, load-once DataSet in memory.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Contains methods for getting data which is related to PLCode
    /// </summary>
    
    public class PLCodeMastDB
    {
        #region Fields
        /// <summary>
        /// Static, so every instance shares it. It holds type = 2 rows with R = 0 and T = 0.
        /// getPLCodeList fills it on first use, and nothing here reloads it, so rows posted later
        /// are not seen by getPLCodeList in the same process.
        /// </summary>
        private static DataSet plCodeDS;
        #endregion Fields

        #region Constructors
        public PLCodeMastDB()
        {

        }
        #endregion Constructors

        #region Posting Method 
        /// <summary>
        /// Saves the first Plcodemast row for the entry mode and returns true after commit. Every
        /// exception, including "DUPLICATE NAME", is rethrown.
        /// </summary>
        public bool post(PlCodeMastDS plCodeMastDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            
            try
            {
                // Runs before the connection opens, so a failure here leaves tran null for the
                // finally block.
                dataBase.prepareDsForUpdation(plCodeMastDS, "Plcodemast", entry);

                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The duplicate lookup runs on the same transaction as the writes that follow.
                    // Only row 0 is checked.
                    if(!validatePlcodeName(plCodeMastDS.Tables["Plcodemast"].Rows[0],entry,tran,dataBase))
                    {
                        throw new System.Exception("DUPLICATE NAME");   
                    }
                    dataBase.TrackUpdate(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");
                    // Needs a LogMast table with at least one row. If Rows[0] is missing, this
                    // throws before UpdateDataset, and the transaction is disposed uncommitted in
                    // finally.
                    plCodeMastDS.Tables["LogMast"].Rows[0]["LogDesc"] = plCodeMastDS.Tables["Plcodemast"].Rows[0]["PlcodeName"];
                    dataBase.UpdateDataset(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");
                    dataBase.UpdateDataForHO(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (System.Exception e)
            {                
                throw e;
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        #endregion Posting Method

        #region Fill DataSet By ID
        /// <summary>
        /// Fills the dataset by matching PlcodeMastId on a connection that is disposed when the
        /// call returns.
        /// </summary>
        public void fillByID(PlCodeMastDS plCodeMastDS, string plcodemastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(plCodeMastDS, cnn, "PlcodeMastId", plcodemastId);
            }
        }
        #endregion Fill DataSet By ID

        #region Private Methods
        /// <summary>
        /// Returns false for a taken name. An empty name always passes. On Add, any match fails.
        /// Otherwise a match fails only if its ID differs from the row's own PlcodemastId: when
        /// editing P1, a hit on P1 passes and a hit on P2 fails.
        /// </summary>
        private bool validatePlcodeName(DataRow myPlcodeMastRow, EntryEnum entry,IDbTransaction tran,DataBase dataBase)
        {
            bool result = true;
            if(myPlcodeMastRow["PlcodeName"].ToString() != string.Empty)
            {
                string resultID = getPlcodeMastIDByPlcodeName(myPlcodeMastRow["PlcodeName"].ToString(),tran,dataBase);

                if(resultID != null && resultID != string.Empty)
                {
                    if(entry == EntryEnum.Add)
                    {
                        result = false;
                    }
                    else
                    {
                        if(resultID != myPlcodeMastRow["PlcodemastId"].ToString())
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for a live (R = 0) row with this exact name through the caller's transaction. If
        /// several rows match, the query has no ORDER BY to choose between them.
        /// </summary>
        private string getPlcodeMastIDByPlcodeName(string plcodename,IDbTransaction tran,DataBase dataBase)
        {
            string sqlString = "SELECT PlcodemastId FROM Plcodemast " + Settings.dbNoLockString + " WHERE R = 0 AND Plcodename ='" + escapeSql(plcodename) + "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlString);
        }

        /// <summary>
        /// Doubles single quotes, so it's becomes it''s. A null passes through and concatenates as
        /// nothing, which produces ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion Private Methods

        #region PublicMethods
        public DataSet getentityproperty(string plCodeMastId)
        {
            string sqlString = "SELECT PlCodeMast.* FROM PlCodeMast " + Settings.dbNoLockString + " " +
                " WHERE PlCodeMast.R = 0  AND PlCodeMast.PlCodeMastId = '" + escapeSql(plCodeMastId) + "'";

            DataSet dsResult;
            DataBase dataBase = new DataBase();

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        /// <summary>
        /// Returns the name, or an empty string when no value comes back. A DBNull result also ends
        /// up empty, because its ToString is empty.
        /// </summary>
        public string getPlCodeNameByID(string plCodeMastID)
        {


            DataBase dataBase = new DataBase();

            string sqlString = "SELECT PlcodeMast.PlCodeName From PlCodemast " + Settings.dbNoLockString + " where PlcodeMast.R=0 and PlcodeMast.PlcodeMastId='"
                + escapeSql(plCodeMastID) + "'";
            object result;

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                result = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            if (result != null)
            {
                return result.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists TYPE = 1 rows with R = 0 and T = 0 for one PLEntityId, unsorted.
        /// </summary>
        public DataSet getPlParentListByPlEntityID(string plEntityID)
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT PLCodeMastId, PLCodeName FROM PLCodeMast " +
                " WHERE R= 0 AND T = 0 AND TYPE = 1 AND  PLEntityId = '" + escapeSql(plEntityID) + "'";

            DataSet dsResult;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        /// <summary>
        /// Uses the same filter, keyed on PlParentId. intstrcodeFldName goes in unquoted as the
        /// first column, so it must name a real column such as IntCode or StrCode.
        /// </summary>
        public DataSet getPlParentListByPlParentID(string plParentID, string intstrcodeFldName)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT " + intstrcodeFldName + ", PLCodeName FROM PLCodeMast " +
                " WHERE R= 0 AND T = 0 AND TYPE = 1 AND  PlParentId = '" + escapeSql(plParentID) + "'";

            DataSet dsResult;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// filterCondition follows AND without escaping or parentheses, so it must be a complete
        /// predicate. An empty value leaves a dangling AND, and the query fails.
        /// </summary>
        public DataSet getPLEntityList(string filterCondition)
        {
            string strSql = "SELECT PLCodeMastId, PLCodeName, PLParentId, PLEntityId, IsAllow, type " +
                " FROM PLCodeMast " +
                " WHERE R= 0 AND T = 0 AND TYPE = 1 AND " + filterCondition +
                " ORDER BY PLCodeName";

            DataSet dsResult;
            DataBase dataBase = new DataBase();

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return dsResult;
        }

        /// <summary>
        /// Gets PlCodeMast records matching a condition.
        /// </summary>
        /// <param name="filterCondiString">filter string passed to select records</param>
        /// <returns>PLCodeMast DataSet</returns>
        public DataSet getPLCodeMastListByCondi(string filterCondiString)
        {
            // Only R = 0 is fixed here, so rows of any T or type come back, with T included in the
            // output.
            string strSql = "SELECT PLCodeMastId, PLCodeName, PLParentId, IntCode, StrCode," +
                " DecValue, PLEntityId, remark,T " +
                " FROM  PLCodeMast " +
                " WHERE R= 0 AND " + filterCondiString +
                " ORDER BY PLCodeName";

            DataSet dsResult;
            DataBase dataBase = new DataBase();

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return dsResult;
        }

        /// <param name="strCondi">The String for passed as condition parameter to filter records from PLCode</param>
        /// <param name="strIntCodeOrStrCode">Determines Column which has to be returned in DataSet</param>
        /// <returns>PLCodeMast DataSet</returns>
        /// <remarks>
        /// It get PLCodeDS from method populatePLCodeDS and apply filter over it as per condition.
        /// The new result set is returned.
        /// </remarks>
        public DataSet getPLCodeList(string strCondi, string strIntCodeOrStrCode)
        {
            if (plCodeDS == null)
                plCodeDS = populatePLCodeDS();

            DataSet newDS = new DataSet();
            DataTable dt = new DataTable("PLCode");
            // The first column is named after strIntCodeOrStrCode and typed object. The name must
            // be a column populatePLCodeDS selects, such as IntCode or StrCode, or the row indexer
            // throws.
            dt.Columns.Add(strIntCodeOrStrCode, typeof(object));
            dt.Columns.Add("PLCodeName", typeof(string));
            // strCondi is a DataTable.Select expression, not SQL, and is run against the cache. An
            // empty string selects every row. Values are copied into the new table, so the cache
            // is unchanged.
            foreach (DataRow dr in plCodeDS.Tables[0].Select(strCondi))
                dt.Rows.Add(new object[] { dr[strIntCodeOrStrCode], dr["PLCodeName"] });
            newDS.Tables.Add(dt);

            return newDS;

        }

        private DataSet populatePLCodeDS()
        {
            DataBase dataBase = new DataBase();
            
            // The DataSet is returned from inside the using block, so the connection is disposed
            // after the fill.
            string sqlString = "SELECT PLCodeMast.PLCodeMastId,PLCodeMast.PLCodeName,PLCodeMast.PLParentId, " +
                                "PLCodeMast.IntCode,PLCodeMast.StrCode, PLCodeMast.DecValue, PLCodeMast.PLEntityId," +
                                "PLCodeMast.PLCode " +
                                " FROM  PLCodeMast " + Settings.dbNoLockString +
                                " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2 ORDER BY PLCodeName";
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// paraCondiString follows AND as-is. A missing row and a NULL NameK both yield an empty
        /// string.
        /// </summary>
        public string getNameKByCondi(string paraCondiString)
        {
            string sqlString = "SELECT PlcodeMast.NameK from PlCodeMAst " + Settings.dbNoLockString + " where plcodeMast.Type = 2 AND PlCodeMast.R=0  AND " + paraCondiString;
						object result;
            string returnNameK = string.Empty;

            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                result = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            if (result == null || result == System.DBNull.Value)
            {
                returnNameK = string.Empty;
            }
            else
            {
                returnNameK = result.ToString();
            }
						return returnNameK;
        }


        /// <summary>
        /// Returns name and strCode for type 2 rows whose PLEntityId is '#SALUTE'. strCondi follows
        /// AND directly, so it must be a full predicate.
        /// </summary>
        public DataSet getSaluteByPLGrpCode(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT PLCodeMast.PLCodeName,PLCodeMast.strCode " +
                                " FROM  PLCodeMast " + Settings.dbNoLockString +
                               " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) " +
                               " AND PLCodeMast.type = 2  AND PLCodeMast.PLEntityId='#SALUTE' AND "
                               + strCondi
                               + " Order by PLCodeMast.PLCodeName";
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
        }
        #endregion PublicMethods
    }
}
