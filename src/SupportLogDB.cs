/*
 * Saves SupportLog records. post first prepares the typed DataSet with db.prepareDsForUpdation. It
 * then writes the DataSet with UpdateDataset and UpdateDataForHO, both keyed on SupportLogId,
 * inside a ReadCommitted transaction. Any failure is wrapped in a DALException that carries the
 * DataSet.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for SupportLogDB.
    /// </summary>
    public class SupportLogDB
    {
        public bool post(SupportLogDS supportLogDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction dbTran = null;
            try
            {
                db.prepareDsForUpdation(supportLogDS, "SupportLog", entry);
                using (System.Data.IDbConnection dbCon = db.GetConnection())
                {
                    dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    // Only EntryEnum.Add writes and commits. For any other entry value, nothing is
                    // written and the method still returns true.
                    if (entry == EntryEnum.Add)
                    {
                        db.UpdateDataset(supportLogDS, entry, dbTran, "SupportLog", "SupportLogId");
                        db.UpdateDataForHO(supportLogDS, entry, dbTran, "SupportLog", "SupportLogId");

                        dbTran.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updataion failure", e, supportLogDS);
            }
            finally
            {
                if (dbTran != null)
                {
                    dbTran.Dispose();
                }
            }
            return true;
        }

    }
}
