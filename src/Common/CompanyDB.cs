/*
 * Reads the branch id and customer id of the first company row with R = 0 and T = 0, on a
 * connection that is opened for the query and disposed after it.
 */
using System.Data;
using Common;

namespace DataAccess
{
    public class CompanyDB
    {
        /// <summary>
        /// The branch and the customer id of the company that this database holds.
        /// </summary>
        public void setAppCustID(out string branchId, out string aisCustId)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, "SELECT TOP 1 BranchId, AisCustId FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0");
            }
            // Both values stay empty strings when no row matches, and a DBNull field also gives an
            // empty string through ToString.
            branchId = string.Empty;
            aisCustId = string.Empty;
            if (ds.Tables[0].Rows.Count > 0)
            {
                branchId = ds.Tables[0].Rows[0]["BranchId"].ToString();
                aisCustId = ds.Tables[0].Rows[0]["AisCustId"].ToString();
            }
        }
    }
}
