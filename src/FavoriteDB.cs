/*
 * Reads and saves Favorite rows, each of which ties an AppUserId to a MenuItemId with a
 * Printorder. Values placed into SQL text pass through quoteValue, which doubles single quotes.
 * post stamps new rows with a TNO from TranDB and prepares the data set. It then saves the rows
 * and writes a DataForHO entry in one ReadCommitted transaction.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class FavoriteDB
    {

        public FavoriteDB()
		{
		}
		
		public DataSet fillByID(DataSet ds,string appUserID)
		{
			DataBase dataBase=new DataBase();
			// Rows are loaded into the caller's data set as table Favorite, ordered by Printorder,
			// and the same data set is returned.
			string strsql = "SELECT * FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='"+ quoteValue(appUserID) +"' order by Printorder";
			
			using(IDbConnection conn=dataBase.GetConnection())
			{				
				dataBase.FillDataset(conn,CommandType.Text, strsql ,ds,new string [] {"Favorite"});
				return ds;
			}
		}
		public DataSet getFavoriteByappUserID(string appUserId, string softwareId)
		{
			DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
			string strsql ="";

            strsql = "SELECT     Favorite.FavoriteId, Favorite.MenuItemId, Favorite.AppUserId, MenuItem.SoftwareId ";
            strsql += " FROM         Favorite " +
                          " INNER JOIN ";
            // The software filter sits in the join condition, so only favorites whose live menu
            // item belongs to softwareId are returned.
            strsql = strsql + " MenuItem ON Favorite.MenuItemId = MenuItem.MenuItemId AND MenuItem.R = 0 AND MenuItem.T = " +
                "0 AND MenuItem.SoftwareId='" + quoteValue(softwareId) + "'";
            strsql = strsql + " where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='" + quoteValue(appUserId) + "' order by Favorite.Printorder";

			using(IDbConnection conn=dataBase.GetConnection())
			{				
				dataBase.FillDataset(conn,CommandType.Text, strsql ,ds,new string [] {"Favorite"});
				return ds;
			}
		}
		
		
		public bool post(DataSet favoriteDS, EntryEnum entry)
		{
			try
			{
				// Only Add gets a fresh transaction number; edited rows keep their existing tno.
				if(entry==EntryEnum.Add)
				{
					replanceTranNo(favoriteDS);
				}
				DataBase dataBase=new DataBase();
				dataBase.prepareDsForUpdation(favoriteDS,"Favorite",entry);		
				using(IDbConnection conn=dataBase.GetConnection())
				{
					// Both the save and the DataForHO step must succeed before Commit; if either
					// throws, the work is not committed and the error is wrapped as DALException.
					IDbTransaction tran=conn.BeginTransaction(IsolationLevel.ReadCommitted);
					dataBase.UpdateDataset(favoriteDS, entry,tran,"Favorite","FavoriteId");
					dataBase.UpdateDataForHO(favoriteDS, entry, tran, "Favorite", "FavoriteId");
					tran.Commit();
					return true;
				}
			}
            catch (Exception exp)
            {
                throw new DALException(exp.Message + " [Updatefailure]", exp, favoriteDS);
            }
		}
		
		private static string quoteValue(string value)
		{
			// Null stays null, which concatenates into the SQL as an empty literal.
			return value == null ? null : value.Replace("'", "''");
		}

		private void replanceTranNo(DataSet ds)
		{
			// One number is fetched and shared by every row that is not deleted, so favorites
			// saved together carry the same tno; deleted rows are skipped because writing to them
			// throws.
			string tNo=TranDB.getTranNo();
			foreach(DataRow row in ds.Tables["Favorite"].Rows)
			{
				if(row.RowState!=DataRowState.Deleted)
					row["tno"]=tNo;
			}
		}
		
        public string getByMenuItemId(string menuItemId)
        {
            DataBase dataBase = new DataBase();
            string strsql = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='" + quoteValue(menuItemId) + "' order by Printorder";
            string result;

            using (IDbConnection conn = dataBase.GetConnection())
            {            
                // ExecuteScalar returns the first column of the first row, so only the FavoriteId
                // with the lowest Printorder comes back; with no match the result is null.
                result = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strsql);
            }

            return result;
        }
        public string getFavoriteMenuIsExist(string menuItemId, string appuserId)
        {
            DataBase dataBase = new DataBase();
            
            string strsql = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='" + quoteValue(menuItemId)
                            +"' and Favorite.AppUserId='" +quoteValue(appuserId) +"' order by Printorder";
            string strReturn = string.Empty;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                object objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strsql);
                // Null, DBNull and empty text all mean the menu item is not a favorite for that
                // user, and each gives an empty string.
                if (objResult == null || objResult == DBNull.Value || (string)objResult=="")
                {
                    strReturn = string.Empty;
                }
                else
                    strReturn = objResult.ToString();
            }

            return strReturn;
        }
	}
}
