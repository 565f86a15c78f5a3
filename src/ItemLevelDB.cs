/*
 * Loads, saves and queries ItemLevelMast records and their ItemLevelDet lines, which hold
 * per-item, per-location minimum and maximum quantities with dates. fillByID fills a typed
 * ItemLevelDS by id. post writes the dataset back in one transaction, assigning a new TNo first
 * when adding. Each remaining method runs a single query and quotes its scalar arguments through
 * sqlSafe. The two list methods return, for each item and location, the newest ItemLevelDet row as
 * of a date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	public class ItemLevelDB
	{
        public ItemLevelDB()
		{
		}

		#region Fill
		/// <summary>
		/// Fills ds by matching the ItemLevelMastID column to strItemLevelMastID, on one connection
		/// that is disposed when the fill returns.
		/// </summary>
		public void fillByID(ItemLevelDS ds, string strItemLevelMastID)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds, cn, "ItemLevelMastID", strItemLevelMastID);
			}
		}
		#endregion


		#region API

		
		/// <summary>
		/// Overwrites TNo on the first ItemLevelMast row with the value from TranDB.getTranNo, so
		/// the dataset must already hold that row.
		/// </summary>
		private void replanceTranNo(ItemLevelDS ds)
		{
			string maxTranNo = TranDB.getTranNo();
			ds.Tables["ItemLevelMast"].Rows[0]["TNo"] = maxTranNo;
		}

		/// <summary>
		/// Saves ds in one ReadCommitted transaction and returns true; failure is never reported as
		/// false, only as a DALException. The steps run in this order: new TNo for Add,
		/// prepareDsForUpdation, TrackUpdate, LogDesc, UpdateDataset, UpdateDataForHO, Commit. A
		/// throw at any step means Commit is never reached.
		/// </summary>
		public bool post(ItemLevelDS ds, EntryEnum entry)
		{
			try
			{
				// Only additions get a fresh TNo; edits keep the stored one.
				if (entry == EntryEnum.Add)
				{
					replanceTranNo(ds);
				}
				DataBase dataBase = new DataBase();
				dataBase.prepareDsForUpdation(ds, "ItemLevelMast", entry);

				using (IDbConnection cn = dataBase.GetConnection())
				{
					IDbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
					dataBase.TrackUpdate(ds, entry, tran, "ItemLevelMast", "ItemLevelMastId");
					// Copies the first master row's ItemLevelMastId into LogDesc of the first
					// LogMast row, so ds must contain a LogMast row. This runs after TrackUpdate
					// and before the dataset is written.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["ItemLevelMast"].Rows[0]["ItemLevelMastId"];
					dataBase.UpdateDataset(ds, entry, tran, "ItemLevelMast", "ItemLevelMastID");
					dataBase.UpdateDataForHO(ds, entry, tran, "ItemLevelMast", "ItemLevelMastID");
					tran.Commit();
					return true;
				}
			}
			catch (Exception e)
			{
					// Every exception, including a missing table or row, is wrapped: "
					// [Updatefailure]" is appended to its message and the dataset is attached.
					throw new DALException(e.Message + " [Updatefailure]", e, ds);
			}
		}
		#endregion
        
		#region Custom Methods
		/// <summary>
		/// Returns the id and MId of one ItemLevelMast row with R=0 and T=0, or an empty table when
		/// none matches.
		/// </summary>
		public DataSet getentityproperty(string ItemLevelMastID)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT ItemLevelMast.ItemLevelMastId,ItemLevelMast.MId FROM ItemLevelMast WHERE (ItemLevelMast.T = 0) AND (ItemLevelMast.R = 0) AND ItemLevelMast.ItemLevelMastid='" + sqlSafe(ItemLevelMastID) + "'";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		/// <summary>
		/// Lists ItemLevelMast headers with R=0, newest Dt first. T is selected but not filtered.
		/// </summary>
		public DataSet getItemLevelList()
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT ItemLevelMastId,locid,Dt,Refno,T FROM ItemLevelMast WHERE  (R = 0) order by Dt desc ";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		/// <summary>
		/// condiString goes verbatim after AND and must be a complete condition.
		/// </summary>
		public DataSet getItemLevelListByCondi(string condiString)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT ItemLevelMastId,locid,Dt,Refno,T FROM ItemLevelMast "
				+ " WHERE  (R = 0) AND " + condiString + " order by Dt desc ";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}



		/// <summary>
		/// Lists item id, ItName and CitCode for the lines of one ItemLevelMast. The WHERE tests on
		/// Itmast.R and Itmast.T discard lines without a matching ItMast row, so the LEFT JOIN
		/// keeps only matched lines.
		/// </summary>
		public DataSet getItemnNoValueListByItemLevelMastId(string strItemLevelMastID)
		{
			DataBase dataBase = new DataBase();
			string strQuery = " SELECT ItemLevelDet.ItmastId, ItMast.ItName, ItMast.CitCode "
				+ " FROM ItemLevelDet LEFT JOIN ItMast ON ItemLevelDet.ItmastId = ItMast.ItMastID "
				+ " WHERE ItemLevelDet.R = 0 AND ItemLevelDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0 " 
				+ " AND ItemLevelDet.ItemLevelMastId = '" + sqlSafe(strItemLevelMastID) + "'";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		public DataSet getCitListByItemLevelMastId(string strItemLevelMastID)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT ItemLevelDet.Itmastid,Itmast.citcode FROM ItemLevelDet"
				+ " INNER JOIN Itmast " 
				+ " ON ItemLevelDet.itmastid = Itmast.itmastid"
				+ " WHERE Itmast.T = 0 AND Itmast.R = 0 AND ItemLevelDet.T = 0 "
				+ " AND ItemLevelDet.ItemLevelMastId ='" + sqlSafe(strItemLevelMastID) + "'";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		/// <summary>
		/// Returns MinQty and MinRatePer from the item and location's ItemLevelDet row with the
		/// latest dt. The table is empty when nothing matches.
		/// </summary>
		public DataSet getMinStockLevel(string itmastID, string locID)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT TOP 1 MinQty, MinRatePer FROM ItemLevelDet WHERE (R = 0) AND (T = 0)"
				+ " AND ItMastID = '" + sqlSafe(itmastID) + "' AND locId ='" + sqlSafe(locID) + "'"
				+ "ORDER BY dt DESC";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}

		}

		/// <summary>
		/// Returns MaxQty and MaxRatePer, chosen the same way as in getMinStockLevel.
		/// </summary>
		public DataSet getMaxStockLevel(string itmastID, string locID)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT TOP 1 MaxQty, MaxRatePer FROM ItemLevelDet WHERE (R = 0) AND (T = 0) "
				+ " AND ItMastID = '" + sqlSafe(itmastID) + "' AND LocId = '" + sqlSafe(locID) + "'"
				+ " ORDER BY dt DESC";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}

		}

		/// <summary>
		/// Keeps, for each location and item, the row whose dt is latest among those on or before
		/// dt, with edt breaking ties. Style 120 renders dates as yyyy-mm-dd hh:mi:ss, which sorts
		/// as text in time order. MAX over itmastid + dt + edt therefore picks the latest dt, and
		/// among equal dt the latest edt. A row is kept when its own concatenation equals that
		/// maximum. locIdList is inserted raw and must be a comma-separated list of already quoted
		/// ids.
		/// </summary>
		public DataSet getMinStockLevelList(string locIdList, string dt)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT locId,itmastid,minqty,minrateper FROM itemleveldet where R=0 and t=0 "
				+ " and locid IN(" + locIdList + ") AND dt<='" + sqlSafe(dt) + "' AND itmastid"
				+ " + CONVERT(CHAR(20),itemleveldet.dt,120) + CONVERT(CHAR(20),itemleveldet.edt,120) IN"
				+ " (SELECT  ilMaxedt.itmastid + MAX(CONVERT(CHAR(20),ilMaxedt.dt,120) + CONVERT(CHAR(20),ilMaxedt.edt,120))"
				+ " FROM itemleveldet ilMaxedt WHERE ilMaxedt.r = 0 AND ilMaxedt.t = 0 " 
				+ " AND ilMaxedt.locid IN (" + locIdList + ") AND ilMaxedt.dt <='" + sqlSafe(dt) + "'"
				+ " GROUP BY ilMaxedt.locId,ilMaxedt.itmastid )";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		/// <summary>
		/// Same selection as getMinStockLevelList, returning MaxQty and MaxRatePer instead.
		/// </summary>
		public DataSet getMaxStockLevelList(string locIdList, string dt)
		{
			DataBase dataBase = new DataBase();
			string strQuery = "SELECT locId,itmastid,MaxQty,MaxRatePer FROM itemleveldet where R=0 and t=0 "
				+ " and locid IN (" + locIdList + ") AND dt<='" + sqlSafe(dt) + "' AND itmastid "
				+ "+ CONVERT(CHAR(20),itemleveldet.dt,120) + CONVERT(CHAR(20),itemleveldet.edt,120) IN "
				+ "(SELECT ilMaxedt.itmastid + MAX(CONVERT(CHAR(20),ilMaxedt.dt,120) + CONVERT(CHAR(20),ilMaxedt.edt,120))"
				+ " FROM itemleveldet ilMaxedt WHERE ilMaxedt.r = 0 AND ilMaxedt.t = 0 " 
				+ " AND ilMaxedt.locid IN (" + locIdList + ") AND ilMaxedt.dt <='" + sqlSafe(dt) + "'"
				+ " GROUP BY ilMaxedt.locId,ilMaxedt.itmastid )";
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}
		#endregion

		/// <summary>
		/// Doubles single quotes so each value stays inside its literal; a null value is returned
		/// as null.
		/// </summary>
		private static string sqlSafe(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
        
    }
}
