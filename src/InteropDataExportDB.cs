/*
 * Saves export definitions held in IntExportMast and reads them back along with their IntExportDet
 * rows. post prepares the dataset, then under one ReadCommitted transaction it tracks the change,
 * copies the master Name into the log row, writes the dataset and the head-office copy, and
 * commits. The transaction is disposed in finally in every case.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;

namespace DataAccess
{
   public class InteropDataExportDB
   {
       public bool post(InteropDataExportDS ds, EntryEnum entry)
       {
           DataBase objBase = new DataBase();
           IDbTransaction idbt = null;
           try
           {
               objBase.prepareDsForUpdation(ds, "IntExportMast", entry);
               using (IDbConnection conn = objBase.GetConnection())
               {
                   idbt = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                   objBase.TrackUpdate(ds, entry, idbt, "IntExportMast", "IntExportMastId");
                   // Runs after TrackUpdate and before UpdateDataset. It needs at least one row in
                   // both LogMast and IntExportMast, and only the first row of each is used.
                   ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["IntExportMast"].Rows[0]["Name"];
                   objBase.UpdateDataset(ds, entry, idbt, "IntExportMast", "IntExportMastId");
                   objBase.UpdateDataForHO(ds, entry, idbt, "IntExportMast", "IntExportMastId");
                   idbt.Commit();
                   return true;
               }
           }
           catch (Exception err)
           {
               // Failures go to the caller unwrapped, unlike the other post methods, which wrap
               // them in DALException.
               throw err;
           }
           finally
           {
               if (idbt != null)
               {
                   idbt.Dispose();
               }
           }
       }

       public DataSet getExportMasterList()
       {
           string strsql = " SELECT IntExportMastID, Name from IntExportMast where IntExportMast.R =0 and IntExportMast.T = 0 ";
           DataSet dsTemp;
           DataBase objBase = new DataBase();
           using (System.Data.IDbConnection conn = objBase.GetConnection())
           {
               dsTemp = objBase.ExecuteDataset(conn, CommandType.Text, strsql);
           }
           return dsTemp;
       }
       public DataSet getExportMasterListByID(string exportMastID)
       {
           string strsql = "SELECT * FROM IntExportMast WHERE R=0 AND T=0 AND IntExportMastID =@exportMastID";
           DataSet dsTemp;
           DataBase objBase = new DataBase();
           using (System.Data.IDbConnection conn = objBase.GetConnection())
           {
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(strsql);
               objBase.addInParameter(cmd, "@exportMastID", DbType.String, exportMastID);
               dsTemp = objBase.ExecuteDataset(conn, cmd);
           }
           return dsTemp;
       }
       public DataSet getExportMapDetList(string exportMapMastID)
       {
           // Returns the live detail rows of one export definition, sorted by ColOrder.
           string strsql = "SELECT * FROM IntExportDet WHERE R=0 AND T=0 and IntExportMastID=@exportMapMastID order by ColOrder";
           DataSet dsTemp;
           DataBase objBase = new DataBase();
           using (System.Data.IDbConnection conn = objBase.GetConnection())
           {
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(strsql);
               objBase.addInParameter(cmd, "@exportMapMastID", DbType.String, exportMapMastID);
               dsTemp = objBase.ExecuteDataset(conn, cmd);
           }
           return dsTemp;
       }
       public void fillByID(InteropDataExportDS ds, string exportMapMastID)
       {
           DataBase objBase = new DataBase();
           using (IDbConnection conn = objBase.GetConnection())
           {
               // Fills the caller's typed dataset by matching IntExportMastID through
               // FillDatasetByID.
               objBase.FillDatasetByID(ds, conn, "IntExportMastID", exportMapMastID);
           }
       }
   }
}
