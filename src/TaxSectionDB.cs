/*
 * Lists the live TaxSection rows of TYPE 2, sorted by SectionName. The filter is appended after
 * AND as raw SQL, so it must be a non-empty condition such as "1=1".
 */
namespace DataAccess
{
    using Common;
    using System.Data;

    /// <summary>
    /// Summary description for TaxSectionDB.
    /// </summary>
    public class TaxSectionDB
    {
        public DataSet getTaxSectionList(string filterCondiString)
        {
            string strCmd = "SELECT TaxSectionID, SectionName FROM TaxSection  " + Settings.dbNoLockString + "  WHERE T = 0 AND R = 0 AND TYPE = 2 AND " + filterCondiString + " ORDER BY SectionName";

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
