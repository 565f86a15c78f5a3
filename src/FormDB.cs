/*
 * Loads, saves and looks up Form records. post stamps every non-deleted Form row with one new
 * transaction number and prepares the dataset. It then runs tracking, the dataset update and the
 * head-office update under one ReadCommitted transaction and wraps any failure in a DALException.
 * The lookup methods read only rows whose R and T are zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;

namespace DataAccess
{
   public class FormDB
   {
       public FormDB()
       {
       }
       public void fillByID(DataSet ds, string formId)
       {
           DataBase objBase = new DataBase();
           using (IDbConnection conn = objBase.GetConnection())
           {
               objBase.FillDatasetByID(ds, conn, "FormId", formId);
           }
       }

       public bool post(FormDS formDS, EntryEnum entry)
       {
           try
           {
               DataBase objBase = new DataBase();
               replanceTranNo(formDS);
               objBase.prepareDsForUpdation(formDS, "Form", entry);
               using (IDbConnection conn = objBase.GetConnection())
               {
                   IDbTransaction idbt = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                   // All three calls share idbt, so the single Commit covers the tracking, the
                   // update and the head-office copy together.
                   objBase.TrackUpdate(formDS, entry, idbt, "Form", "FormId");
                   objBase.UpdateDataset(formDS, entry, idbt, "Form", "FormId");
                   objBase.UpdateDataForHO(formDS, entry, idbt, "Form", "FormId");
                   idbt.Commit();
               }
               return true;
           }
           catch (Exception err)
           {
               throw new DALException("Updataion failure", err, formDS);
           }
       }
       /// <summary>
       /// Gets one number from TranDB, so all rows in a post share it. Deleted rows are skipped
       /// because writing to a deleted DataRow throws.
       /// </summary>
       private void replanceTranNo(DataSet ds)
       {
           string strLogNo = string.Empty;
           strLogNo = TranDB.getTranNo();
           foreach (DataRow dr in ds.Tables["Form"].Rows)
           {
               if (dr.RowState != DataRowState.Deleted)
               {
                   dr["TNO"] = strLogNo;
               }
           }
       }
       public string getFormIDIsExist(string formId)
       {
           DataBase objBase = new DataBase();
           string sqlStr = "SELECT FormId,Remark FROM Form where Form.R=0 and Form.T=0 and Form.FormId=@formId";
           string formIdExist = string.Empty;
           using (IDbConnection conn = objBase.GetConnection())
           {
               System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sqlStr);
               objBase.addInParameter(cmd, "@formId", DbType.String, formId);
               ((IDbCommand)cmd).Connection = conn;
               // ExecuteScalar returns the first column, FormId. The cast expects that value to be
               // a string.
               object o = cmd.ExecuteScalar();
               if (o != null && o != System.DBNull.Value)
               {
                   formIdExist = (string)o;
               }
           }
           return formIdExist;
       }
       public DataSet getByCondi(string condi)
       {
           DataBase objBase = new DataBase();
           // FormID is selected twice, the second time under the name FormName.
           string sqlStr = "SELECT FormID,FormID as FormName,Remark FROM Form where Form.R=0 and Form.T=0 and " + condi;
           using (IDbConnection conn = objBase.GetConnection())
           {
               return objBase.ExecuteDataset(conn, CommandType.Text, sqlStr);
           }
       }
   }
}
