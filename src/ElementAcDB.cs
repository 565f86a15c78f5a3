/*
 * Saves and lists ElementAc rows, which link an ElementId to account IDs such as AcSuperId and
 * VoAcMastID. post writes change tracking, saves the rows and adds the DataForHO entry inside one
 * ReadCommitted transaction. The read methods each use a connection of their own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
    public class ElementAcDB
    {
        public Boolean post(DataSet ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
               
                // The PrepareDSForUpdation extended property is added only when it is absent,
                // because Add on an existing key of the property collection would throw on a
                // repeated post.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "ElementAc", "ElementAcId");
                    dataBase.UpdateDataset(ds, entry, tran, "elementac", "ElementACId");
                    
                    dataBase.UpdateDataForHO(ds, entry, tran, "elementac", "ElementACId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception exp)
            {
                throw new DALException(exp.Message + " [Updatefailure]", exp, ds);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }
        }
        public void fillByAcSuperIDList(DataSet ds , string acSuperIDInList)
        {
           
            // acSuperIDInList is placed inside IN(...) unchanged, so it must already be a
            // comma-separated list of quoted IDs, for example 'A1','A2'.
            string strSql = "SELECT * FROM ElementAc WHERE R = 0 AND T = 0  AND AcSuperID IN(" + acSuperIDInList + ")";
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDataset(conn, CommandType.Text, strSql,ds,new string[] {"ElementAc"});
            }
        }
        public DataSet getElementList()
        {
          // Because the where clause tests element.r and element.t, only ElementAc rows that have
          // a matching live Element row are returned.
          string strSql = " SELECT elementAcId, ELEMENT.ELEMENTNAME,elementAc.ElementID, ElementAC.AcSuperId,ElementAc.VoAcMAstID,elementAc.T from ElementAc" +
                          " left join element on ElementAc.ElementId = element.ElementId " +
                          " where element.r =0 and element.t = 0 and elementac.r = 0 and elementac.t = 0 ";
            DataSet dsResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
               dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
    }
}
