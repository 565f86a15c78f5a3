/*
 * Reports the synchronization status of each location from SyncMast and PhSyncMast, and lists
 * VpnSync rows for one id. For each location, the status queries keep only the row with the latest
 * Tdt among the rows matching the caller's condition, joined to LocSec for the location name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using Common;

namespace DataAccess
{
 public class IntegStatusDB
 {
  public IntegStatusDB()
  {
  }

  public DataSet getIntegrationStatusByCondi(string commonCondiString)
  {
   DataBase objBase = new DataBase();
   // Each key is the locid followed by Tdt in style 120, which sorts as text in time order. The
   // inner MAX per locid therefore picks the latest row. commonCondiString is applied both outside
   // and inside the subquery.
   string sqlSelect = "SELECT SyncMast.LocId, LocSec.Name, CAST(SyncMast.Tdt AS VARCHAR) AS ToDate, LastBackupdt as Last_Backup_Date, IsViaVPN as ViaVPN " +
            " FROM SyncMast " +
            " INNER JOIN LocSec ON SyncMast.LocId=LocSec.LocSecId and LocSec.R=0 and LocSec.T=0 " +
            " WHERE SyncMast.R=0 and SyncMast.T=0 and " + commonCondiString +
            " and SyncMast.locid+convert(char(20), SyncMast.tdt,120)  in ( Select locid+max(convert(char(20), SyncMast.tdt,120))  from SyncMast where SyncMast.r=0 and SyncMast.t=0 and " +
           commonCondiString + " group by locid ) order by SyncMast.tdt, SyncMast.LocId, locsec.name, SyncMast.fdt ";
   using (System.Data.IDbConnection conn = objBase.GetConnection())
   {
    return objBase.ExecuteDataset(conn, CommandType.Text, sqlSelect);
   }
  }
  public DataSet getIntegrationStatus_P_ByCondi(string commonCondiString)
  {
   DataBase objBase = new DataBase();
   string sqlSelect = "SELECT {DB}.LocSec.Name, CAST(PhSyncMast.Tdt AS VARCHAR) AS ToDate, IsViaVPN as ViaVPN  " +
            " FROM PhSyncMast  " +
            " INNER JOIN {DB}.LocSec ON PhSyncMast.LocId={DB}.LocSec.LocSecId AND {DB}.LocSec.R=0 AND {DB}.LocSec.T=0 " +
            " WHERE PhSyncMast.R=0 AND PhSyncMast.T=0 and " + commonCondiString +
            " and PhSyncMast.locid+convert(char(20),PhSyncMast.tdt,120)  in ( Select locid+max(convert(char(20),PhSyncMast.tdt,120))  from PhSyncMast where PhSyncMast.r=0 and PhSyncMast.t=0 and " +
           commonCondiString + " group by locid ) order by PhSyncMast.tdt, {DB}.locsec.name, PhSyncMast.fdt ";
   using (System.Data.IDbConnection conn = objBase.GetConnection())
   {
    string mainDB=conn.Database;
    // {DB} becomes the main database name plus ".DBO", so LocSec is still read from the main
    // database after any switch.
    sqlSelect = sqlSelect.Replace("{DB}", mainDB +".DBO");
    // When IsPDataInSameDB is 0, the connection is switched to the database named after the main
    // one with "_P" added, where PhSyncMast is queried.
    if (Settings.softwareInfo.IsPDataInSameDB == 0)
    {
     conn.ChangeDatabase(mainDB + "_P");
    }
    return objBase.ExecuteDataset(conn, CommandType.Text, sqlSelect);
   }
  }
  public DataSet getVpnSyncStatusByLocId(string strLocId)
  {
   DataBase objBase = new DataBase();
   // An IsDataP of 1 is shown as 'Main DB'; any other value is shown as 'Photo DB'.
   string sqlSelect = " SELECT BranchPhID, LastBrCDt as UpdateDT, LgnDtAtHo as HOLoginDT, LgnDtAtBr as BranchLoginDT, case (IsDataP) when 1 then 'Main DB' else 'Photo DB' end as DatabaseType from VpnSync where R=0 and T=0 and PhId=@phId";
   using (System.Data.IDbConnection conn = objBase.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqlSelect);
    objBase.addInParameter(cmd, "@phId", DbType.String, strLocId);
    return objBase.ExecuteDataset(conn, cmd);
   }
  }

 }
}
