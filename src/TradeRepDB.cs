/*
 * Builds report DataSets from sales bill tables. Each method opens its own DataBase connection and
 * returns a new or extended DataSet. The ByCondi methods and cmdRun take caller-written SQL text:
 * cmdRun a whole statement, the others a predicate appended after AND. The fill methods take the
 * caller's DataSet, add result columns to its first table if those columns are missing, and run
 * one database call per row to fill them in. The same DataSet is then returned.
 */
using System;
using System.Data;
using Common;
using System.Data.Common;

namespace DataAccess
{
    public class TradeRepDB
    {
        public TradeRepDB()
        {
        }
        /// <summary>
        /// Runs cmdstring exactly as given and returns whatever tables it produces.
        /// </summary>
        public DataSet cmdRun(string cmdstring)
        {
            DataBase dataBase = new DataBase(); DataSet ds;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdstring);
            }
            return ds;
        }
        /// <summary>
        /// condi is appended after "AND", so it must be a complete SQL predicate, for example
        /// "BillMastId = 'X'". Settings.dbNoLockString is placed straight after the table name.
        /// </summary>
        public DataSet getBillDetByCondi(String condi)
        {
            DataBase dataBase = new DataBase();
            string cmdStr = "SELECT BillDet.ItmastId,BillDet.LocId FROM BillDet " + Settings.dbNoLockString
                + "  WHERE (R = 0) AND (T = 0) AND " + condi;
            DataSet ds;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdStr);
            }
            return ds;
        }
        /// <summary>
        /// Returns one row per LocId and ItmastId pair, with Trancount holding the number of
        /// matching BillDet rows. Because GROUP BY follows condi, condi cannot contain its own
        /// clauses.
        /// </summary>
        public DataSet getBillDetItemCountByCondi(String condi)
        {
            DataBase dataBase = new DataBase();
            string cmdStr = "SELECT LocId,ItmastId,COUNT(ItmastId) AS Trancount FROM BillDet  " + Settings.dbNoLockString
            + "WHERE (R = 0) AND (T = 0) AND " + condi
                            + " GROUP BY LocId,ItmastId ";
            DataSet ds;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdStr);
            }
            return ds;
        }
        public DataSet fillCostValue(DataSet ds, String columnName)
        {
            DataBase dataBase = new DataBase();
            if (!ds.Tables[0].Columns.Contains(columnName))
            {
                ds.Tables[0].Columns.Add(columnName, typeof(Double));
            }
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("CostBySalesBillid");
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The same command object is reused for every row, so its parameters are
                    // cleared and added again before each call. Without this, the parameters would
                    // pile up from one row to the next.
                    cmd.Parameters.Clear();
                    dataBase.addOutParameter(cmd, "@Cost", DbType.Double, 18);
                    dataBase.addInParameter(cmd, "@BillMastId", DbType.String, dr["BillMastId"]);
                    dataBase.ExecuteNonQuery(cnn, cmd);
                    object obj;
                    obj = dataBase.getParameterValue(cmd, "@Cost");
                    // A null or DBNull cost is stored as 0, so every row ends with a number in
                    // columnName.
                    dr[columnName] = (obj == null || obj == DBNull.Value) ? 0 : obj;
                }
            }

            return ds;
        }
        /// <summary>
        /// For each row's acsubid, sums purchase bills dated exactly strToDate and writes the
        /// amount and quantity into the two named columns, adding those columns first if missing.
        /// All queries share one connection.
        /// </summary>
        public DataSet fillDSAsonDtPartyWisePurchase(DataSet ds,string strToDate, String endDtQtyColumnName, String endDtAmtColumnName)
        {
            DataBase dataBase = new DataBase();
            if (!ds.Tables[0].Columns.Contains(endDtQtyColumnName))
            {
             
                ds.Tables[0].Columns.Add(endDtQtyColumnName, typeof(double));
            }
            if (!ds.Tables[0].Columns.Contains(endDtAmtColumnName))
            {

                ds.Tables[0].Columns.Add(endDtAmtColumnName, typeof(double));
            }

            DataSet ds1;
            string strSubAcId;
            string strSafeToDate = (strToDate ?? string.Empty).Replace("'", "''");
            using (IDbConnection cnn = dataBase.GetConnection())
            {

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    strSubAcId = ds.Tables[0].Rows[i]["acsubid"].ToString().Replace("'", "''");
                    // sum(cr-dr)*-1 equals total debit minus total credit. For example, cr 100 and
                    // dr 250 give 150. Quotes in the date and the id are doubled before they are
                    // placed in the string literals.
                    string cmdStr = "SELECT  billmast.acsubid,sum(cr-dr)*-1 as crdr,sum(tqty) as tqty  " +
                    "from billmast  " + Settings.dbNoLockString +" inner join billdet  " + Settings.dbNoLockString + "  on billmast.bilLmastid = billdet.billmastid  " +
                    "where billmast.dt='" + strSafeToDate + "' and billmast.acsubid = '" + strSubAcId + "' and " +
                    "(billmast.vctypeid = '#4' or billmast.vctypeid = '#20' or billmast.vctypeid = '#124' )  " +
                    "and (billmast.R = 0) AND (billmast.T = 0) and (billdet.R= 0) and (billDet.T = 0)  " +
                    "GROUP BY billmast.acsubid ";
                    ds1 = dataBase.ExecuteDataset(cnn, CommandType.Text, cmdStr);
                    // When the party has no matching bills, the row is left alone, so newly added
                    // columns stay DBNull for it.
                    if (ds1.Tables[0].Rows.Count != 0)
                    {
                        ds.Tables[0].Rows[i][endDtAmtColumnName] = ds1.Tables[0].Rows[0]["crdr"];
                        ds.Tables[0].Rows[i][endDtQtyColumnName] = ds1.Tables[0].Rows[0]["tqty"];
                    }

                }
            }
            return ds;
        }

    }
}
