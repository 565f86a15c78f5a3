/*
 * Looks up rows of IFSCCodeList, either by an exact match on any of four columns or by a prefix
 * search that falls back from one column to the next. Each method makes its own helper and
 * connection and puts Settings.dbNoLockString after the table name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using Common;

namespace DataAccess
{
 public class IFSCCodeDB
 {
  public DataSet getIFSCCodeByTypedText(string strTypedText)
  {
   DataBase objBase = new DataBase();
   string sqlGet = "SELECT IFSCCodeList.* FROM IFSCCodeList  " + Settings.dbNoLockString +" WHERE ifscmastid =@typedText OR BKName =@typedText OR branchName =@typedText OR micrcode =@typedText";
   DataSet dsTemp;
   using (IDbConnection conn = objBase.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqlGet);
    objBase.addInParameter(cmd, "@typedText", DbType.String, strTypedText);
    dsTemp = objBase.ExecuteDataset(conn, cmd);
   }
   return dsTemp;
  }
  /// <summary>
  /// Tries IFSCMASTID, then BKName, BranchName and MICRCODE, and stops at the first column that
  /// returns rows. That column's name goes to seachedcolname. filterString is joined with AND to
  /// each attempt. An empty typedString returns a new DataSet with no tables.
  /// </summary>
  public DataSet getIFSCCODELIST(string typedString, string filterString, out string seachedcolname)
  {
   DataBase objBase = new DataBase();
   seachedcolname = string.Empty;
   string strsql = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString;
   DataSet ds = new DataSet();
   using (IDbConnection conn = objBase.GetConnection())
   {
    if (typedString != string.Empty)
    {
     seachedcolname = "IFSCMASTID";
     System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(strsql + " WHERE " + filterString + " AND IFSCCodeList.IFSCMASTID like @typedString ORDER BY IFSCMASTID");
     // The trailing % makes this a prefix match: "AB" finds every value that starts with "AB".
     objBase.addInParameter(cmd, "@typedString", DbType.String, typedString + "%");
     ds = objBase.ExecuteDataset(conn, cmd);
     if (ds.Tables[0].Rows.Count == 0)
     {
      cmd = objBase.getSqlStringCommand(strsql + " WHERE " + filterString + " AND IFSCCodeList.BKName like @typedString ORDER BY BKNAME");
      objBase.addInParameter(cmd, "@typedString", DbType.String, typedString + "%");
      ds = objBase.ExecuteDataset(conn, cmd);
      seachedcolname = "BKNAME";
     }
     if (ds.Tables[0].Rows.Count == 0)
     {
      cmd = objBase.getSqlStringCommand(strsql + " WHERE " + filterString + " AND IFSCCodeList.BranchName like @typedString ORDER BY BranchName");
      objBase.addInParameter(cmd, "@typedString", DbType.String, typedString + "%");
      ds = objBase.ExecuteDataset(conn, cmd);
      seachedcolname = "BRANCHNAME";
     }
     if (ds.Tables[0].Rows.Count == 0)
     {
      cmd = objBase.getSqlStringCommand(strsql + " WHERE " + filterString + " AND IFSCCodeList.MICRCODE like @typedString ORDER BY MICRCODE");
      objBase.addInParameter(cmd, "@typedString", DbType.String, typedString + "%");
      ds = objBase.ExecuteDataset(conn, cmd);
      seachedcolname = "MICRCODE";
     }
     // When all four searches find nothing, the reported column is cleared to an empty string.
     if (ds.Tables[0].Rows.Count == 0)
     {
      seachedcolname = string.Empty;
     }
    }
   }
   return ds;
  }

  public DataSet getIFSCCODELISTByCondi(string filterString)
  {
   string strsql = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString + " WHERE " + filterString;
   DataSet ds;
   DataBase objBase = new DataBase();
   using (IDbConnection conn = objBase.GetConnection())
   {
    ds = objBase.ExecuteDataset(conn, CommandType.Text, strsql);
   }
   return ds;
  }
 }
}
