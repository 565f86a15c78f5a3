/*
 * Saves and reads InstallerNote rows. post prepares the dataset with
 * prepareDsForUpdationWithoutEDT and writes it through updateDataSetDirect under a ReadCommitted
 * transaction. The transaction is disposed in finally whether or not it committed, and failures
 * are rethrown as a DALException. The read methods list all notes, select one by id, or find the
 * most recently created note by CDT.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;

namespace DataAccess
{
   public class InstallerNoteDB
   {
       public bool post(InstallerNoteDS ds, EntryEnum entry)
       {
           DataBase objBase = new DataBase();
           IDbTransaction idbt = null;
           try
           {
               objBase.prepareDsForUpdationWithoutEDT(ds);
               using (IDbConnection conn = objBase.GetConnection())
               {
                   idbt = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                   objBase.updateDataSetDirect(ds, entry, idbt);
                   idbt.Commit();
                   // Returning inside the using block still disposes the connection, and the
                   // finally block still disposes the transaction.
                   return true;
               }
           }
           catch (Exception err)
           {
               throw new DALException(err.Message + " [Updatefailure]", err, ds);
           }
           finally
           {
               if (idbt != null)
               {
                   idbt.Dispose();
               }
           }
       }
       public DataSet getInstallerNoteList()
       {
           DataBase objBase = new DataBase();
           string sqlStr = "SELECT InstallerNoteId, ModuleId, DevDesc from InstallerNote ";
           DataSet dsTemp;
           using (IDbConnection conn = objBase.GetConnection())
           {
               dsTemp = objBase.ExecuteDataset(conn, CommandType.Text, sqlStr);
           }
           return dsTemp;
       }
       /// <summary>
       /// Fills the InstallerNote table of the caller's typed dataset. fillDsByID runs the same
       /// lookup but returns a new DataSet instead.
       /// </summary>
       public void fillByID(InstallerNoteDS installerNoteDS, string installerNoteId)
       {
           DataBase objBase = new DataBase();
           using (IDbConnection conn = objBase.GetConnection())
           {
               string sqlstr = "select * from InstallerNote where InstallerNoteId=@installerNoteId";
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqlstr);
               objBase.addInParameter(cmd, "@installerNoteId", DbType.String, installerNoteId);
               objBase.FillDataset(cmd, installerNoteDS, "InstallerNote");
           }
       }
       public DataSet fillDsByID(string installerNoteId)
       {
           DataBase objBase = new DataBase();
           string sqltr = "SELECT * from InstallerNote where InstallerNoteId=@installerNoteId";
           DataSet dstemp;
           using (IDbConnection conn = objBase.GetConnection())
           {
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqltr);
               objBase.addInParameter(cmd, "@installerNoteId", DbType.String, installerNoteId);
               dstemp = objBase.ExecuteDataset(conn, cmd);
           }
           return dstemp;
       }
       public string getLastInstallerNoteId()
       {
           // Takes the single row with the latest CDT. It returns an empty string when the table
           // is empty or the id is DBNull.
           string sqlStr = "SELECT top 1 InstallerNoteId From InstallerNote  " + Settings.dbNoLockString + " order by CDT desc";
           object objId = null;
           DataBase objBase = new DataBase();
           using (IDbConnection conn = objBase.GetConnection())
           {
               objId = objBase.ExecuteScalar(conn, CommandType.Text, sqlStr);
               if (objId == null || objId == System.DBNull.Value)
               {
                   return "";
               }
           }
           return objId.ToString();
       }
       public DataSet getEntityProperty(string strInstallerNoteId)
       {
           DataBase objBase = new DataBase();
           // Runs the same id lookup as fillDsByID.
           string sqlGet = "SELECT * FROM InstallerNote WHERE InstallerNote.InstallerNoteId=@installerNoteId";
           DataSet dsTemp;
           using (IDbConnection conn = objBase.GetConnection())
           {
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqlGet);
               objBase.addInParameter(cmd, "@installerNoteId", DbType.String, strInstallerNoteId);
               dsTemp = objBase.ExecuteDataset(conn, cmd);
           }
           return dsTemp;
       }
   }
}
