/*
 * Reads stock quantities and item-location settings. Each method builds one SQL statement, opens a
 * connection from a new DataBase instance inside a using block, runs the statement once and
 * returns a decimal, string or DataSet. The stock methods sum quantity columns from Trig_CurItem,
 * ITREFDET or Trig_DayItem under a condition the caller supplies, and turn a NULL sum into 0. The
 * ItMastLoc lookups quote their two id arguments through sqlSafe. The class has no fields, so no
 * state carries from one call to the next.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	public class ITStockDB
	{
		#region getting Stock from Trig_CurrItem

		/// <summary>
		/// Returns the total PhyBalQty of the Trig_CurItem rows matched by filterCondiString. The
		/// condition is placed verbatim after WHERE, so it must be a complete, non-empty SQL
		/// condition.
		/// </summary>
		public decimal getCurrentItStock(string filterCondiString)
		{
			string strQuery = "SELECT SUM(PhyBalQty) AS PhyBalQty FROM Trig_CurItem " + Settings.dbNoLockString
				+ " WHERE " + filterCondiString;

			decimal returnVal = 0 ;

			object valuereturned ;
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			// SUM over no matching rows yields NULL, which arrives as DBNull; the method then
			// returns the default 0 instead of parsing.
			if (valuereturned != DBNull.Value)
			{
				returnVal = decimal.Parse(valuereturned.ToString());
			}
			return returnVal;
		}
		
		/// <summary>
		/// Returns one row per LocId with its summed PhyBalQty and the LocSec name. The inner join
		/// drops any location without a LocSec row where R = 0, so that location's stock is left
		/// out rather than listed without a name.
		/// </summary>
		public DataSet getCurrentItStockLocWise(string filterCondiString)
		{
			string strQuery = "SELECT Trig_CurItem.LocId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty"
				+ " , LocSec.name AS LocName "
				+ " FROM Trig_CurItem " + Settings.dbNoLockString  
				+ " INNER JOIN  LocSec ON Trig_CurItem.LocId = LocSec.LocSecId AND LocSec.R = 0 "
				+ " WHERE " + filterCondiString + " GROUP BY Trig_CurItem.LocId,LocSec.name";
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}
		
		#endregion
		#region Getting Stock from ItRefDet
		/// <summary>
		/// Sums the per-row difference PHYPURCHQTY - PHYSALESQTY over ITREFDET rows with R=0 and
		/// T=0 that also match the caller's condition, which is appended after AND. For rows (10,
		/// 4) and (3, 0) the result is 6 + 3 = 9.
		/// </summary>
		public decimal getItStock(string filterCondiString)
		{
            string strQuery = "SELECT SUM(PHYPURCHQTY-PHYSALESQTY) AS PHYQTY FROM ITREFDET "
				+" WHERE R=0 AND T=0 AND " + filterCondiString;
            decimal returnVal = 0;

            object valuereturned;
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            if (valuereturned != DBNull.Value)
            {
                returnVal = decimal.Parse(valuereturned.ToString());
            }
            return returnVal;
		}

		#endregion

		#region getting Stock from Trig_DayItem


		/// <summary>
		/// Subtracts total SalesQty from total PurchQty in Trig_DayItem. For example, purchases of
		/// 10 and 5 with sales of 3 give 15 - 3 = 12. No matching rows gives 0.
		/// </summary>
		public decimal getItAcStock(string filterString) 
		{
			string strQuery = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Trig_DayItem "
				+ Settings.dbNoLockString	+ " WHERE " + filterString;
			decimal returnVal = 0 ;
			object valuereturned ;
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			if (valuereturned != DBNull.Value)
			{
				returnVal = decimal.Parse(valuereturned.ToString());
			}
			return returnVal;
		}

        /// <summary>
        /// Computes the same purchase-minus-sales balance as getItAcStock, but reads it from
        /// Itrefdet, with R=0 AND T=0 placed ahead of the caller's condition.
        /// </summary>
        public decimal getItAcStockWithBatch(string filterString)
        {
            string strQuery = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Itrefdet "
                + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND " + filterString;
            decimal returnVal = 0;
            object valuereturned;
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            if (valuereturned != DBNull.Value)
            {
                returnVal = decimal.Parse(valuereturned.ToString());
            }
            return returnVal;
        }

		/// <summary>
		/// Physical counterpart of getItAcStock: total PhyPurchQty minus total PhySalesQty over
		/// Trig_DayItem.
		/// </summary>
		public decimal getItPhStock(string filterString) 
		{
			string strQuery = "SELECT SUM(PhyPurchQty)-SUM(PhySalesQty) As BalQty FROM Trig_DayItem "
				+ Settings.dbNoLockString + " WHERE " + filterString;
			decimal returnVal = 0 ;
			object valuereturned ;
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			if (valuereturned != DBNull.Value)
			{
				returnVal = decimal.Parse(valuereturned.ToString());
			}
			return returnVal;
		}

        /// <summary>
        /// Physical balance from Itrefdet, restricted the same way as getItAcStockWithBatch.
        /// </summary>
        public decimal getItPhStockWithBatch(string filterString)
        {
            string strQuery = "SELECT SUM(phyPurchQty)-SUM(PhySalesQty) As BalQty FROM Itrefdet "
                + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND " + filterString;
            decimal returnVal = 0;
            object valuereturned;
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                valuereturned = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
            }
            if (valuereturned != DBNull.Value)
            {
                returnVal = decimal.Parse(valuereturned.ToString());
            }
            return returnVal;
        }
        #endregion

		/// <summary>
		/// Returns PgNo of the first ItMastLoc row that matches both the item and PgLocId. A null
		/// result or a DBNull PgNo gives string.Empty.
		/// </summary>
		public string getPgNoByItMastLocId(string itmastID, string locID)
		{
			object pgNoretValue = null;
			string strQuery = "SELECT PgNo FROM ItMastLoc " + Settings.dbNoLockString
				+ " WHERE ItMastLoc.R=0 and ItMastLoc.T=0 and ItMastLoc.ItMastId='" + sqlSafe(itmastID) 
				+ "' and ItMastLoc.PgLocId ='" + sqlSafe(locID) + "'";

			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				pgNoretValue = dataBase.ExecuteScalar(cn, CommandType.Text, strQuery);
			}
			if (pgNoretValue != null  && pgNoretValue != DBNull.Value)
			{
				return pgNoretValue.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns every ItMastLoc column under the same item and location filter as
		/// getPgNoByItMastLocId.
		/// </summary>
		public DataSet getDataByItMastLocId(string itmastID, string locID)
		{
			// This empty DataSet is replaced by the query result inside the using block.
			DataSet pgNoretValue = new DataSet();
			string strQuery = "SELECT * FROM ItMastLoc " + Settings.dbNoLockString
				+ " WHERE ItMastLoc.R=0 and ItMastLoc.T=0 and ItMastLoc.ItMastId='" + sqlSafe(itmastID)
				+ "' and ItMastLoc.PgLocId ='" + sqlSafe(locID) + "'";

			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				pgNoretValue = dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
            
				return pgNoretValue;
			
		}

		/// <summary>
		/// Doubles each single quote, so ab'c becomes ab''c and stays one literal between the
		/// surrounding quotes. A null value is returned as null, and it concatenates as an empty
		/// string.
		/// </summary>
		private static string sqlSafe(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
      }
}
