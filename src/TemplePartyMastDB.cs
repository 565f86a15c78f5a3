/*
 * Data access for PartyMastTemple party records. post gives a new record a transaction number and
 * prepares the DataSet. It then tracks, writes and copies the record for HO in one ReadCommitted
 * transaction, and wraps any failure in a DALException. The other methods load a record by id,
 * list parties matching a raw condition, find the places linked to a party through addresstemple
 * and Village, and map a party number to its id.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for TemplePartyMastDB.
    /// </summary>
    public class TemplePartyMastDB
    {
        public TemplePartyMastDB()
        {
        }
        /// <summary>
        /// true is returned from inside the using block, only after Commit has succeeded.
        /// </summary>
        public bool post(TemplePartyMastDS ds, EntryEnum entry)
        {
            try
            {
                DataBase db = new DataBase();
                if (entry == EntryEnum.Add)
                {
                    // Only new records get a TranNo, written to the first PartyMastTemple row. ds
                    // must already contain that row.
                    replanceTranNo(ds);
                }
                db.prepareDsForUpdation(ds, "PartyMastTemple", entry);
                using (System.Data.IDbConnection dbCon = db.GetConnection())
                {
                    IDbTransaction dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, dbTran, "PartyMastTemple", "PartyMastTempleId");
                    db.UpdateDataset(ds, entry, dbTran, "PartyMastTemple", "PartyMastTempleId");
                    db.UpdateDataForHO(ds, entry, dbTran, "PartyMastTemple", "PartyMastTempleId");
                    dbTran.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException("Updation failure", e, ds);
            }
        }

        public void fillByID(TemplePartyMastDS ds, string PartyMastTempleId)
        {
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                db.FillDatasetByID(ds, dbCon, "PartyMastTempleId", PartyMastTempleId);
            }
        }

        /// <summary>
        /// condi is appended after "R = 0 AND" as raw SQL and must be non-empty. Rows with any T
        /// value are included.
        /// </summary>
        public DataSet partyListByCondi(string condi)
        {
            DataBase db = new DataBase();
            DataSet tDs;
            string strCmd = "SELECT PartyMastTempleId,PartyNo,Name FROM dbo.PartyMastTemple WHERE R = 0 AND " + condi;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }

        private void replanceTranNo(TemplePartyMastDS ds)
        {
            string tranno = TranDB.getTranNo();
            ds.Tables["PartyMastTemple"].Rows[0]["TranNo"] = tranno;
        }

        /// <summary>
        /// The inner join returns only the places that have a matching Village row. Only live
        /// addresstemple rows (R = 0, T = 0) for the party are used.
        /// </summary>
        public DataSet getPlaceByPartyId(string paraPartyMastId)
        {
            DataBase db = new DataBase();
            string strCmd = " SELECT addressTemple.PlaceMastId,Village.PlaceName FROM"
                            + " addresstemple INNER JOIN Village  ON addresstemple.PlaceMastId = Village.PlaceMastId  WHERE"
                            + " addresstemple.R = 0 AND addresstemple.T = 0 AND addresstemple.PartyMastId = '" + (paraPartyMastId ?? string.Empty).Replace("'", "''") + "'";
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }
        /// <summary>
        /// Returns the id of the live party with this PartyNo. The (string) cast needs the scalar
        /// to be a string or null.
        /// </summary>
        public string getByPartyNo(string paraPartyNo)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT PartyMastTemple.PartyMastTempleId FROM PartyMastTemple WHERE " +
                            "PartyMastTemple.R=0 AND PartyMastTemple.T=0 AND PartyMastTemple.PartyNo ='" + (paraPartyNo ?? string.Empty).Replace("'", "''") + "'";
            string partymtid;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                partymtid = (string)db.ExecuteScalar(dbCon, CommandType.Text, strCmd);
            }
            return partymtid;
        }
    }
}
