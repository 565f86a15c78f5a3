/*
 * Returns TDSNatureID and TDSNname from the TDSNature rows that are live (R = 0, T = 0), of TYPE
 * 2, and belong to the given TDSNEntityId. A null id is treated as empty, and single quotes are
 * doubled before the id is embedded in the query.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for TDSNatureDB.
    /// </summary>
    public class TDSNatureDB
    {
        public DataSet getByTDSNentityID(string tDSNEntityID)
        {
            string strCmd = "SELECT  TDSNatureID, TDSNname  FROM TDSNature  " + Settings.dbNoLockString + "  WHERE R = 0 AND T = 0  AND TYPE = 2  AND TDSNEntityId ='" + (tDSNEntityID ?? string.Empty).Replace("'", "''") + "'";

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
