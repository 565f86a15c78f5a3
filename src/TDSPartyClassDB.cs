/*
 * Lists the live TDSPartyClass rows of TYPE 2, with their class name and party type code, sorted
 * by ClassName.
 */
namespace DataAccess
{
    using Common;
    using System.Data;


    /// <summary>
    /// Summary description for TDSPartyClassDB.
    /// </summary>
    public class TDSPartyClassDB
    {
        /// <summary>
        /// filterCondiString is appended after AND as raw SQL, so it must be a non-empty condition.
        /// Use "1=1" when no filter is needed.
        /// </summary>
        public DataSet getTDSPartyClassList(string filterCondiString)
        {
            string strCmd = "SELECT TDSPartyClassID, ClassName, TDSPartyTypeCode  FROM  TDSPartyClass " +
                            " " + Settings.dbNoLockString + "  WHERE R = 0 AND T = 0 AND TYPE = 2  AND " +
                            " " + filterCondiString + " ORDER BY ClassName";

            DataSet tDs;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }
    }
}
