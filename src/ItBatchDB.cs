using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for ItBatchDB.
    /// </summary>
    public class ItBatchDB
    {
        public ItBatchDB()
        {
            
        }
        
        /// <summary>
        /// to get the ItBacthList
        /// </summary>      
        public DataSet getItBacthList()
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt " +
                            " FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 ";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }
            
        }
                
        /// <summary>
        /// To get the expiary no only
        /// </summary>
        /// <param name="condition">The condition</param>
        public DataSet getItBacthListByCondi(string condition)
        {      
                // Create an instance of the Database
                DataBase dBase = new DataBase();         
                // condition is appended after AND as SQL text. T is selected rather than filtered,
                // so callers see rows of every T value, newest TNO first.
                string itmQry = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt,T FROM ItSub WHERE ItSub.R = 0 AND "
                                + condition + " order BY TNO desc";

                // Fill the dataset 
                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                    
                }            
        }

        /// <summary>
        /// to get the Batch No
        /// </summary>        
        public DataSet getItBatchNoList()
        {
            
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = "SELECT ItSub.ItSubId,ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T = 0";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }
            
        }
        
        /// <summary>
        /// To Get the BatchID by BatchNo
        /// </summary>
        /// <param name="batchno">The batch no</param>
        public string getByBatchNo(string batchno)
        {
            
                // Create an instance of the Database
                DataBase dBase = new DataBase();

                string itmQry = "SELECT ItSub.ItSubId FROM ItSub WHERE ItSub.R = 0 AND ItSub.BatchNo ='"
                                + EscapeSqlValue(batchno) + "'";

                // Fill the dataset 
                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    // Only the first ItSubId is returned if a batch number repeats, and no row
                    // gives an empty string. Only R is filtered.
                    object objretVal = dBase.ExecuteScalar(dbConn, CommandType.Text ,itmQry);

                    // If return value not null then return as string
                    if (objretVal != null)
                    {
                        return objretVal.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            
        }


        /// <summary>
        /// To get the BatchListBy ItMastID
        /// </summary>
        /// <param name="itMastId">The ItMastID</param>
        public DataSet getBatchListByItMastId(string itMastId)
        {
            
                // Create an instance of the Database
                DataBase dBase = new DataBase(); 

                string itmQry = "SELECT ItSub.ItSubId, ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 "
                                + " AND ItSub.T =0 " +
                                " AND ItSub.ItMastID ='" + EscapeSqlValue(itMastId) + "'";

                // Fill the dataset 
                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    return dBase.ExecuteDataset(dbConn ,CommandType.Text ,itmQry);                    
                }            
        }



        /// <summary>
        /// To Get the ItemMast property from itsubId
        /// </summary>
        /// <param name="itSubID">The ItSubID</param>
        /// <returns>Return the Result As DataSet</returns>
        public DataSet getentityproperty(string itSubID)
        {
            DataBase dBase = new DataBase();
            string itmQry = "SELECT ItSub.ItMastID, ItSub.BatchNo, ItSub.ExpDt FROM ItSub WHERE (ItSub.R = 0) AND ItSub.ItSubId='" + EscapeSqlValue(itSubID) + "'";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);
            }            
        }



        /// <summary>
        /// Callled when get data from barcode
        /// </summary>
        /// <param name="itmastId">The Itmast Id</param>
        /// <param name="locId">The Location Id</param>
        /// <param name="trackNo">The track no</param>
        public DataSet getItTrackNoList(string itmastId, string locId, string trackNo)
        {

            //Trigger balance
            string batchbal = "(SELECT ItRefmastId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty " +
                  "FROM Trig_CurItem WHERE ItmastId = '" + EscapeSqlValue(itmastId) + "' AND LocId = '" + EscapeSqlValue(locId) + "'"
                  + " GROUP BY ItRefmastId " +
            ") AS BatchBalance";

            // The balance subquery is limited to locId, but the batch list is not. Batches stocked
            // only elsewhere still appear, with a balance of 0.
            string itrefQry = "SELECT ItRefmast.ItRefmastId,ItRefmast.ItmastId, ItRefmast.TrackNo,ItRefmast.SaleRate,ItRefmast.ExpDt" +
            ",ISNULL(BatchBalance.PhyBalQty,0) AS PhyBalQty " +
            " FROM ItRefmast LEFT OUTER JOIN " + batchbal + " ON ItRefmast.ItRefmastId = BatchBalance.ItRefmastId " +
            " WHERE ItRefmast.ItmastId ='" + EscapeSqlValue(itmastId) + "' AND ItRefMast.R = 0 AND ItRefMast.T = 0";

            DataSet retDs = null;
            DataBase dBase = new DataBase();

            using (IDbConnection dbConn = dBase.GetConnection())
            {
                // A track number narrows the list first; null or empty skips straight to the full
                // list.
                if (!string.IsNullOrEmpty(trackNo))
                {
                    // Batches with stock sort first and zero balances last, each group oldest Dt
                    // first.
                    retDs = dBase.ExecuteDataset(dbConn, CommandType.Text ,itrefQry + " AND ItRefmast.TrackNO ='" + EscapeSqlValue(trackNo) + "' ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");
                }
                
                // Also falls back when the track number matched nothing, so an unmatched track
                // number still yields all of the item's batches.
                if (retDs==null || retDs.Tables[0].Rows.Count == 0)
                {
                    retDs = dBase.ExecuteDataset(dbConn, CommandType.Text , itrefQry + " ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");                    
                }

            }
            return retDs;
        }

        /// <summary>
        /// To Get itemTrack No List By Track No
        /// </summary>
        public DataSet getItTrackNoListByTrackNo(string itmastid, string locId, string trackno)
        {
            // Track number, item and location must all match; rows with R or T other than 0 are
            // excluded.
            string itrefQry = "SELECT ITREFMASTID,TRACKNO FROM ITREFMAST " + Common.Settings.dbNoLockString 
            + " WHERE TRACKNO ='" + Common.Utility.CleanString(trackno) + "'" 
            + " AND R= 0 AND T=0 AND Itmastid ='" + EscapeSqlValue(itmastid) + "' AND LocId ='" + EscapeSqlValue(locId) + "'";
            
            DataBase dBase = new DataBase();
            
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text , itrefQry);                
            }

        }

        /// <summary>
        /// Escapes single quotes in a value placed inside a quoted sql literal
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes, e.g. 5' becomes 5''. Null stays null and concatenates as an
            // empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

       
    }
}
