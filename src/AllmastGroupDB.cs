/*
 * Reads Allmast group rows (type 1) through string-built queries and writes a whole AllmastDS back
 * in one transaction. post assigns a transaction number to new rows and prepares the DataSet. It
 * then runs tracking, the main update and the HO update on one transaction before committing. Each
 * read method opens its own connection and returns a DataSet, an id or a name, turning missing
 * values into null or an empty string as each method shows.
 */
using System;
using System.Data;
using Common;


namespace DataAccess
{
    public class AllmastGroupDB
    {
        public AllmastGroupDB() { }
         
        /// <summary>
        /// Returns true only after Commit. Every failure is rethrown as DALException, carrying the
        /// message with " [Updatefailure]" appended, the original exception and ds, so this method
        /// never returns false.
        /// </summary>
        public bool post(AllmastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                AllListDS allListDS = new AllListDS();
                if (entry == EntryEnum.Add)
                {
                    // TNo must be set before prepareDsForUpdation and the updates read the row,
                    // and only the first Allmast row receives it.
                    replanceTranNo(ds);
                }
                db.prepareDsForUpdation(ds, "Allmast",entry);

                using (IDbConnection cn = db.GetConnection())
                {
                    // All three writes run on this transaction, so a failure in any of them jumps
                    // past Commit.
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, tran, "Allmast", "AllmastId");
                    // Copies the group name into the first LogMast row as its description. ds must
                    // hold a LogMast row by this point, or Rows[0] throws and the post is reported
                    // as an update failure.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"]; 
                    db.UpdateDataset(ds, entry, tran, "AllMast", "AllMastId");
                    db.UpdateDataForHO(ds, entry, tran, "AllMast", "AllMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // tran is still null when the failure happened before BeginTransaction, for
                // example in prepareDsForUpdation.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        private void replanceTranNo(AllmastDS ds)
        {
            // Overwrites TNo on the first Allmast row with a new number from TranDB.
            ds.Tables["Allmast"].Rows[0]["TNo"] = TranDB.getTranNo();
        }
        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        public void fillByID(AllmastDS ds, string allmastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(ds, cn, "allmastId", allmastId);
            }
        }
        public DataSet getByEntityID(string entityID)
        {
            DataBase db = new DataBase();
            // Filters on type 1 and R=0 but not on T, so rows with any T value are returned.
            string strSql = " SELECT Allmast.AllMastId,Allmast.Name from Allmast "+Settings.dbNoLockString+" WHERE Allmast.R = 0 And Allmast.type=1 and Allmast.EntityId ='" + escapeQuotes(entityID) + "'";
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds= db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return ds;
        }
        public DataSet getByParentID(string parentID)
        {
            DataBase db = new DataBase();
            // T is returned as a column because this query does not filter on it; the repeated
            // type=1 test has no extra effect.
            string strSql = " SELECT Allmast.AllMastId,Allmast.Name,ALLMAST.AllGrpCode,Allmast.T from Allmast "+Settings.dbNoLockString+"  WHERE Allmast.type = 1 AND Allmast.R=0 " +
              " And Allmast.type=1 and Allmast.AllParentId ='" + escapeQuotes(parentID) + "'";
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return ds;
        }
        public DataSet getAllGroupList(int T)
        {
            DataBase db = new DataBase();
            // T is an int, so it is concatenated without quotes.
            string strSql = "SELECT AllMast.AllMastId, AllMast.Name FROM AllMast " + Settings.dbNoLockString + " WHERE AllMast.type =1 AND AllMast.R = 0 " +
                " AND AllMast.T = " + T;

            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return ds;
        }
        public string  getByName(string name, string entityID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Allmast.AllMastId,Allmast.Name from Allmast "+Settings.dbNoLockString+" where Allmast.type = 1 " +
            "AND Allmast.R=0 and Allmast.Name='" + escapeQuotes(name) + "'";
            // An empty entityID searches every entity. A null one is not equal to string.Empty,
            // and escapeQuotes(null) adds no text, so the filter becomes an empty-string EntityId
            // match.
            if (entityID != string.Empty)
            {
                strSql = strSql + " AND Allmast.EntityId ='" + escapeQuotes(entityID) + "'";
            }
            string  allgrpId;
            using (IDbConnection cn = db.GetConnection())
            {
                // Returns the AllMastId of the first matching row, or null when no row matches.
                allgrpId = (string)db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return allgrpId;
        }
        private string getParentById(string allmastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Allmast.AllParentId FROM Allmast " + Settings.dbNoLockString +" where Allmast.type =1  " +
                  "AND Allmast.R=0 " +
                  "AND Allmast.AllMastId='" + escapeQuotes(allmastID) + "'";
            object parent;
            using (IDbConnection cn = db.GetConnection())
            {
                parent = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            // A DBNull AllParentId also becomes an empty string here, because DBNull.ToString
            // returns string.Empty.
            if (parent != null)
            {
                return parent.ToString();
            }
            return string.Empty;
        }
        public DataSet getentityproperty(string allmastID)
        {
            DataBase db = new DataBase();
            // Filters on R only, so rows of any type and any T value are returned.
            string strSql = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId, AllMast.EntityId, AllMast.NoMastId " +
              "FROM AllMast "+Settings.dbNoLockString+" WHERE (R = 0) AND AllMast.AllMastId='" + escapeQuotes(allmastID) + "'";
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return ds;
        }
        public DataSet getByCondi(string dCondi)
        {
            DataBase db = new DataBase();
            // dCondi is appended after AND, so it must be a complete, non-empty SQL condition
            // written against AllMast columns.
            string strSql = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.AllparentId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId, " +
               "Allmast.T FROM  AllMast "+Settings.dbNoLockString+" WHERE  Allmast.R=0 and Allmast.type = 1  AND " +  dCondi + " ORDER BY Allmast.Name";
            DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return ds;
        }
        public string getGroupNameByID(string allmastID)
        {
            string strSql = "SELECT Allmast.Name FROM ALLMAST " + Settings.dbNoLockString + " WHERE ALLMAST.ALLMASTID ='" + escapeQuotes(allmastID) + "' AND R = 0 " +
                "AND T = 0 ";
            object groupnameValue;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                groupnameValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            // A missing row and a null name both come back as an empty string.
            if (groupnameValue != null && groupnameValue != DBNull.Value)
            {
                return groupnameValue.ToString();
            }
            return string.Empty;
        }
        public DataSet getBillGroups(string filterCondiString)
        {
            // VoucherbilltypeId is aliased as AllMastId, so the result has the same id column name
            // as the Allmast lists. filterCondiString is the whole WHERE clause and must not be
            // empty.
            string strSql = "SELECT VoucherbilltypeId AS AllMastId,Allgrpcode, Name FROM VoucherBillTypeGrp " + Settings.dbNoLockString + " WHERE " + filterCondiString + " ORDER BY Name";
            DataSet dsBillGrps;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                dsBillGrps =db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return dsBillGrps;
        }


    }
}
