/*
 * Returns the id and name of each GodCategory row whose R and T are zero, closing its connection
 * before the DataSet is returned.
 */
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using Common;

namespace DataAccess
{
    public class GodDB
    {
        public GodDB()
        {
        }

        public DataSet getGodCategory()
        {
            DataBase objBase = new DataBase();
            DataSet dsTemp;
            string sqlGet = " SELECT GodCategory.GodCategoryid,GodCategory.name FROM GodCategory WHERE GodCategory.R=0 and GodCategory.T=0 ";
            using (IDbConnection conn = objBase.GetConnection())
            {
                dsTemp = objBase.ExecuteDataset(conn, CommandType.Text, sqlGet);
            }
            return dsTemp;
        }
    }
}
