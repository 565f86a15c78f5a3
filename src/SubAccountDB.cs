/*
 * Reads and writes sub-account records in AcMast, AcSub, AcExtra and related tables through the
 * DataBase helper. post and postEntryMode push a SubAccountDS inside one read-committed
 * transaction; on Add they allocate an account number before any rows are written. Every other
 * method builds one SQL text, opens its own connection from DataBase.GetConnection for that single
 * call, and returns a DataSet, a scalar turned into a string, int, Decimal or bool, or the raw
 * scalar. Caller-supplied conditions, ORDER BY text and IN lists are spliced in verbatim, and
 * "#ALL" is the usual value for "no location or section filter". Balance columns come from
 * database functions prefixed with Settings.dbFuncPfix, and the shorter overloads default the year
 * start to Settings.locationInfo.yearStartDt.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields: every method creates its own DataBase and connection, so no call depends on
    /// an earlier one. The only ordering rules are the ones inside the two posting methods.
    /// </summary>
    public class SubAccountDB
    {
        public SubAccountDB()
        {
        }

        /// <summary>
        /// Saves a sub-account dataset in one transaction and returns true only after Commit; any
        /// failure surfaces as a DALException instead, so false is never returned. On Add, the
        /// first AcMast row gets a new TNo and an account number, and AcExtra's AcSubBaseId is
        /// copied from AcmastId before the rows are written. Table lookups mix "Acmast" and
        /// "AcMast"; DataSet table names match without regard to case when only one table differs
        /// by case, so both reach the same table.
        /// </summary>
        public bool post(SubAccountDS subAccountDS, EntryEnum entry)
        {
            DataBase db = new DataBase();

            // Declared outside the try so the finally block can dispose it; it stays null if
            // anything fails before BeginTransaction.
            IDbTransaction trans = null;
            try
            {
                // The TNo replacement runs only on Add, before prepareDsForUpdation and outside
                // the transaction, so the transaction number is already set on the row when the
                // dataset is prepared.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(subAccountDS);
                }

                // Prepared before the connection opens, using the Acmast table and the entry mode;
                // an exception here goes straight to the catch block with no transaction to
                // dispose.
                db.prepareDsForUpdation(subAccountDS, "Acmast", entry);

                using (IDbConnection con = db.GetConnection())
                {
                    // Every write below is given this transaction, and nothing is committed until
                    // all of them have returned.
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (entry == EntryEnum.Add)
                    {
                        NomastDB nm = new NomastDB();
                        // The number is allocated through the same transaction and db, so it is
                        // committed together with the account rows. It works on row 0 only, so the
                        // dataset is expected to carry a single Acmast row.
                        nm.createNewAccountNumber(subAccountDS.Tables["Acmast"].Rows[0], trans, db);

                        // Placed after the account number is created and before the AcSubBaseId
                        // copy, so the copy on the next statement reads whatever AcmastId holds
                        // once FillLink has run.
                        Utility.FillLink(subAccountDS, "Acmast", "AcmastId", db.GetEntrydt());

                        //Fill the AcSubBaseId = AcmastId
                        subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = subAccountDS.Tables["Acmast"].Rows[0]["AcmastId"];
                    }

                    // Called with the transaction and the AcMast key column before UpdateDataset
                    // and before LogDesc is set, so it works on the dataset in its state before
                    // those two steps.
                    db.TrackUpdate(subAccountDS, entry, trans, "AcMast", "AcMastId");

                    //Update LogMast description
                    subAccountDS.Tables["LogMast"].Rows[0]["LogDesc"] = subAccountDS.Tables["AcMast"].Rows[0]["Account"];

                    // Writes the prepared dataset under the same transaction, keyed on AcMastId;
                    // LogMast row 0 already carries the account as its description at this point.
                    db.UpdateDataset(subAccountDS, entry, trans, "AcMast", "AcMastId");

                    // Runs after the main write with identical arguments; an exception here still
                    // prevents the Commit below, so both writes are committed together or not at
                    // all.
                    db.UpdateDataForHO(subAccountDS, entry, trans, "AcMast", "AcMastId");

                    // Reached only when every step above succeeded, so the return that follows
                    // always means the data was committed.
                    trans.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Wraps every exception, including those thrown before the connection opened, into
                // a DALException that carries the dataset, so callers handle one exception type.
                throw (new DALException("Updataion failure", ex, subAccountDS));
            }
            finally
            {
                // Disposes the transaction whether or not Commit ran; when the failure came before
                // BeginTransaction, trans is still null and is skipped.
                if (trans != null)
                    trans.Dispose();
            }
        }

        /// <summary>
        /// Like post, but FillLink and fillEntryModeFlag run for every entry mode before
        /// preparation. This path does not replace TNo, call TrackUpdate, or set the LogMast
        /// description. It also returns true only after Commit and otherwise throws DALException.
        /// </summary>
        public bool postEntryMode(SubAccountDS subAccountDS, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();

            IDbTransaction trans = null;
            try
            {
                // Runs outside the transaction and before prepareDsForUpdation for Add and non-Add
                // alike, whereas post calls FillLink only on Add, after the account number.
                Utility.FillLink(subAccountDS, "Acmast", "AcmastId", db.GetEntrydt());

                // billTypeSecurity is passed through to set the entry mode flag before the dataset
                // is prepared for update.
                Utility.fillEntryModeFlag(subAccountDS, billTypeSecurity);

                db.prepareDsForUpdation(subAccountDS, "Acmast", entry);

                using (IDbConnection con = db.GetConnection())
                {
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (entry == EntryEnum.Add)
                    {
                        NomastDB nm = new NomastDB();
                        // On Add, the account number is allocated inside the transaction before
                        // the AcSubBaseId copy, the same order post uses.
                        nm.createNewAccountNumber(subAccountDS.Tables["Acmast"].Rows[0], trans, db);

                        //Fill the AcSubBaseId = AcmastId
                        subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = subAccountDS.Tables["Acmast"].Rows[0]["AcmastId"];


                    }

                    // Written directly with no TrackUpdate call, so nothing is recorded through
                    // that path for this entry mode.
                    db.UpdateDataset(subAccountDS, entry, trans, "AcMast", "AcMastId");

                    db.UpdateDataForHO(subAccountDS, entry, trans, "AcMast", "AcMastId");


                    // Commit runs only after both UpdateDataset and UpdateDataForHO returned
                    // without throwing.
                    trans.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw (new DALException("Updataion failure", ex, subAccountDS));
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        /// <summary>
        /// Overwrites TNo in the first AcMast row with a value from TranDB.getTranNo; post calls
        /// this only for Add.
        /// </summary>
        private void replanceTranNo(SubAccountDS subAccountDS)
        {
            string nTranNo = TranDB.getTranNo();
            subAccountDS.Tables["AcMast"].Rows[0]["TNo"] = nTranNo;
        }

        /// <summary>
        /// Using the supplied acMastId, all required details are filled to the given SubAccountDS
        /// </summary>
        /// <param name="subAccountDS">Dataset will hold the Details</param>
        /// <param name="acMastId">key field</param>
        public void fillByID(SubAccountDS subAccountDS, string acMastId)
        {
            // Fills the caller's dataset in place, matching on AcMastId; the connection is
            // disposed as soon as the fill returns.
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                db.FillDatasetByID(subAccountDS, con, "AcMastId", acMastId);
            }
        }

        /// <summary>
        /// This method provides all sub accounts with filter types.
        /// </summary>
        /// <param name="commonCondiString">Condition</param>
        /// <param name="commonOrderString">OrderBy clause</param>
        /// <returns>DataSet</returns>
        public DataSet getSubACListByCondi(string commonCondiString, string commonOrderString)
        {
            // The caller's condition follows "and " directly, so it must be a complete predicate
            // ("1=1" selects everything), and the order text is placed after two spaces.
            DataBase db = new DataBase();

            // Only Type=3 rows of AcSub are listed, with AcMastId, Account and AcParentId.
            string selectCommand = "SELECT AcMastId,Account,AcParentId FROM AcSub "
                + Settings.dbNoLockString + " where Type=3 and " + commonCondiString + "  " + commonOrderString ?? "";

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getByAcParentID(string acParentID)
        {
            // Defaults T to 0, so only rows with AcSub.T=0 under the parent are returned.
            return getByAcParentID(acParentID, 0);
        }

        public DataSet getByAcParentID(string acParentID, int T)
        {
            DataBase db = new DataBase();
            // acParentID is compared as a quoted string and T as a bare number; with T=1 the
            // filter becomes "AcSub.T=1".
            string selectCommand = "SELECT AcSub.AcMastId,AcSub.Account,AcSub.Name  FROM AcSub  "
                + Settings.dbNoLockString + " where AcSub.Type=3 and AcSub.AcParentId ='" + acParentID + "' and AcSub.T=" + T;
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getByAcParentIDDetail(string acParentID)
        {
            // "1=1" fills the required AND slot without filtering, and the empty order string
            // leaves rows unordered.
            return getByAcParentIDDetail(acParentID, "1=1", String.Empty);
        }

        public DataSet getByAcParentIDDetail(string acParentID, string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            // The left join keeps sub-accounts that have no matching village, and their Taluk,
            // District, State and Country come back null. Rows must have R=0, T=0 and Type 3 or 9
            // under the given parent. The caller's condition and ORDER BY text are appended after
            // "AND".
            string selectCommand = "select acmastid,ACCOUNT,NAME,PRELATION,PNAME, DOORNO,ADD1,ADD2,ADD3,POST,acsub.PINCODE,TINNO,CSTNO,ECCNO,CONTACTPERSON,  TAXNO,FAXNO,EMAIL,MOBILECODE,MOBILENO,RESPHONECODE,RESPHONENO,OFFICEPHONECODE,  OFFICEPHONENO,village.talukName as Taluk,village. Districtname as District, village.statename as State,"
                + " village.countryName as Country,acsub.Locid,acsub.SecID "
                + " FROM  acsub  "
                + Settings.dbNoLockString + "  left join village  " + Settings.dbNoLockString + "  on acsub.villageid= village.villageid "
                + " where dbo.acsub.R=0 and dbo.acsub.T=0 and (dbo.acsub.Type=3 or dbo.acsub.Type=9)  and dbo.acsub.AcParentId ='" + acParentID + "' AND " + commonCondiString + " " +
                commonOrderString;

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getPlaceByAcMastId(string paraAcMastId)
        {
            DataBase db = new DataBase();
            // The inner join drops any sub-account whose VillageId has no Village row, so the
            // result may be empty even when the AcSub row exists; only T = 0 rows qualify.
            string selectCommand = " SELECT AcSub.VillageId,Village.PlaceName FROM AcSub  "
               + Settings.dbNoLockString + "  INNER JOIN Village  " + Settings.dbNoLockString + "  ON AcSub.VillageId = Village.VillageId "
               + " WHERE AcSub.T = 0 AND AcSub.AcMastId = '" + paraAcMastId + "'";

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getPAcMastDetByID(string acMastID)
        {
            DataBase db = new DataBase();

            // Reads the parent account from the Account table, and only when Type=2 and
            // HasSubAc=1; any other account yields an empty table.
            string selectCommand = "SELECT AcParentId,Type,HasSubAc,Balsheet,AcSuperId,AcActId,HasSubAc,LinkSub  FROM Account "
                + Settings.dbNoLockString + " where Type=2 and HasSubAc=1 AND  AcMastId='" + acMastID + "'";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public string getByAccount(string paraAccount)
        {
            DataBase db = new DataBase();
            // Returns the AcmastId of an R=0 AcMast row with exactly this account text. The
            // account goes through escapeQuotes, so an apostrophe in it is doubled and stays
            // inside the literal.
            string selectCommand = "SELECT Acmast.AcmastId FROM AcMast "
                + Settings.dbNoLockString + " "
                + "WHERE AcMast.R=0 AND AcMast.Account ='" + escapeQuotes(paraAccount) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                // The result is a direct cast, so a null scalar comes back as null rather than an
                // empty string.
                return (string)db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
        }

        public string getByAccount(string paraAccount, string paraAcParentId)
        {
            DataBase db = new DataBase();
            // Same lookup as the one-argument overload, narrowed to one parent; only the account
            // text is quote-escaped.
            string selectCommand = "SELECT Acmast.AcmastId FROM AcMast "
                + Settings.dbNoLockString + " "
                + "WHERE AcMast.R=0 AND AcMast.Account ='" + escapeQuotes(paraAccount) + "' AND AcMast.acparentid ='" + paraAcParentId + "'";
            using (IDbConnection con = db.GetConnection())
            {
                return (string)db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getEntityproperty(string acmastID)
        {
            DataBase db = new DataBase();

            // The CASE prefers PriPartyMastId and falls back to PartyMastId when it is null,
            // returned under the single alias PARTYMASTID.
            string selectCommand = "SELECT BalSheet, AcSuperId, AcActId, AcParentId,  "
                + "LinkSub, HasSubAc,mid,Account,Name,  Pfix,Vcno,Sfix,LocId,SecId,case when PriPartyMastId IS NULL THEN PartyMastId ELSE PriPartyMastId END AS PARTYMASTID FROM AcSub "
                + Settings.dbNoLockString + "  "
                + "WHERE AcMastId='" + acmastID + "'";

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public string getAcParentID(string acmastID)
        {
            DataBase db = new DataBase();
            // No T, R or Type filter applies, so any AcSub row with this AcMastId answers.
            string selectCommand = "SELECT AcParentId FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcMastId ='" + acmastID + "'";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // A null scalar gives an empty string; a DBNull value also ends as empty, because
            // DBNull.ToString() returns an empty string.
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public string getAccountNo(string acmastID)
        {
            DataBase db = new DataBase();
            // Same scalar pattern as getAcParentID, returning Account, or an empty string when the
            // scalar is null.
            string selectCommand = "SELECT Account FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcMastId ='" + acmastID + "'";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public string getName(string acmastID)
        {
            DataBase db = new DataBase();
            // Same scalar pattern, returning Name, or an empty string when the scalar is null.
            string selectCommand = "SELECT Name FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcMastId ='" + acmastID + "'";

            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public string getEccNo(string acmastID)
        {
            DataBase db = new DataBase();
            // Same scalar pattern, returning ECCNo, or an empty string when the scalar is null.
            string selectCommand = "SELECT ECCNo FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcMastId ='" + acmastID + "'";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public bool isSubAcFound(string acmastID)
        {
            DataBase db = new DataBase();
            // An existence check: TOP 1 stops at the first T=0, Type=3 row whose AcParentId equals
            // the given id, so the argument is treated as a parent here.
            string selectCommand = "SELECT TOP 1 AcMastId FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcParentId='" + acmastID + "' AND T= 0 AND type = 3 ";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // Both null and DBNull count as "not found", so any returned AcMastId makes the result
            // true.
            if (result != null && result != DBNull.Value)
                return true;
            else
                return false;
        }

        public DataSet getAcnoAndNameByID(string acmastID)
        {
            DataBase db = new DataBase();
            // Returns account number, name, branch fields, parent, location and ShortAc for one
            // AcMastId, with no T or R filter.
            string selectCommand =
                "SELECT AcSub.Account,AcSub.Name,AcSub.BrPfix,AcSub.BrName,AcSub.AcParentId,AcSub.LocId,AcSub.ShortAc  FROM AcSub "
                + Settings.dbNoLockString + " " + "WHERE AcMastId = '" + acmastID + "'";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public string getSecID(string acmastID)
        {
            DataBase db = new DataBase();

            // Unlike getAcParentID, this adds T = 0 and TYPE = 3, so a row outside those values
            // yields an empty string.
            string selectCommand = "SELECT secid FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE T = 0 AND TYPE = 3 AND AcmastId ='" + acmastID + "'";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public string getLocID(string acmastID)
        {
            DataBase db = new DataBase();
            // Same filters as getSecID, but returns LocId.
            string selectCommand = "SELECT LocId FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE T = 0 AND TYPE = 3 AND AcmastId ='" + acmastID + "'";
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public DataSet getSubAcList(string condistring)
        {
            DataBase db = new DataBase();

            // AcMastId and AcParentId are selected twice, the second time as AcSubId and AcheadId,
            // so callers can read either name. Rows come ordered by Pfix, Vcno, Sfix.
            string selectCommand = "SELECT AcMastId, Account, AcParentId,AcSuperID, Pfix, Vcno, Sfix, "
                + "Name, AcmastId As AcSubId,AcParentId AS AcheadId  FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE T = 0 AND Type = 3 AND " + condistring + " "
                + "ORDER BY Pfix,Vcno,Sfix ";

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getAcNoAndNameList(string acSubIDList)
        {
            // The list goes between the quotes of IN('...'), so several ids must be joined as
            // X','Y to produce IN('X','Y'); a single id needs no separator.
            string selectCommand = "SELECT AcParentId AS AcHeadId,AcmastId AS AcSubId,Account, Name FROM AcSub " + Settings.dbNoLockString + " " +
                " WHERE AcMastId IN('" + acSubIDList + "')";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }

            return ds;
        }

        public string getPartyMastID(string acMastID)
        {
            string selectCommand = "SELECT PartyMastId FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastId ='" + acMastID + "'";

            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public String getLastAcMastID(String paraCondiString)
        {
            // Defaults the period filter to Settings.companyInfo.ActivePHID.
            return getLastAcMastID(paraCondiString, Settings.companyInfo.ActivePHID);
        }

        /// <summary>
        /// Get the Last AcMastId
        /// </summary>
        /// <returns>AcmastId</returns>
        public String getLastAcMastID(String paraCondiString, String strActivePhID)
        {
            // ORDER BY VCNO DESC with TOP 1 picks the row with the highest Vcno among those
            // matching Phid and the condition; with Vcno values 4, 9 and 7 the row with 9 is
            // returned.
            string selectCommand = "SELECT Top 1 AcmastId From AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE Phid ='" + strActivePhID + "' AND " + paraCondiString + " ORDER BY VCNO DESC";
            Object result = null;
            String acMastId = "";

            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // Both null and DBNull map to an empty string, so callers test for "" when nothing
            // matched.
            if (result == null || result == DBNull.Value)
            {
                acMastId = "";
            }
            else
            {
                acMastId = result.ToString();
            }
            return acMastId;
        }

        public String getBranchSubAcByLocId(String locId, String acParentID)
        {
            // Returns the first AcMastId under the parent with that LocId, or an empty string; no
            // Type or T filter applies.
            string selectCommand = "SELECT AcMastId FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcParentId ='" + acParentID + "' AND LocId ='" + locId + "'";
            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null && result != DBNull.Value)
                return result.ToString();
            else
                return string.Empty;
        }

        #region getLast

        public int getLastAccountNumber(string filterCondiString)
        {
            // filterCondiString follows "WHERE " directly, so it must be a full predicate. With
            // matching Vcno values 3, 8 and 15, MAX gives 15.
            string selectCommand = "SELECT MAX(Vcno) AS LastNo FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE " + filterCondiString;

            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // MAX over no rows is NULL, which arrives as DBNull, so 0 is returned; otherwise the
            // text is parsed as an Int32.
            if (result != null && result != DBNull.Value)
                return Int32.Parse(result.ToString());
            else
                return 0;
        }

        #region isClosed

        public int isClosed(string acmastID)
        {
            string selectCommand = "SELECT IsClosed FROM AcSub "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastId ='" + acmastID + "'";

            int isClosed;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                // Convert.ToInt32 turns a null scalar into 0, so an unknown AcmastId reads the
                // same as IsClosed = 0.
                isClosed = Convert.ToInt32(db.ExecuteScalar(con, CommandType.Text, selectCommand));
            }
            return isClosed;
        }
        #endregion

        public DataSet getSubAcEligibleStatus(string acmastID)
        {
            // Returns AcOpenDt, IsClosed, T and UCID from Acmast in one row, so callers can check
            // several status fields with one call.
            string selectCommand = "SELECT AcOpenDt,IsClosed,T,UCID FROM Acmast "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastId ='" + acmastID + "'";

            DataSet result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return result;
        }

        #endregion

        public int isDisabled(string acmastID)
        {
            string selectCommand = "SELECT T FROM ACMAST "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastID = '" + acmastID + "'";

            int isDisabled;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                // Returns T from ACMAST; a null scalar for an unknown id becomes 0 through
                // Convert.ToInt32.
                isDisabled = Convert.ToInt32(db.ExecuteScalar(con, CommandType.Text, selectCommand));
            }
            return isDisabled;
        }

        public String getUCID(String acmastID)
        {
            String selectCommand = "SELECT UCID FROM ACMAST "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastID = '" + acmastID + "'";

            Object getUCID;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                getUCID = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }

            // Only DBNull is mapped to an empty string here; any other value is returned through
            // ToString.
            if (getUCID != DBNull.Value)
                return getUCID.ToString();
            else
                return string.Empty;
        }

        public int getActiveType(string acmastID)
        {
            string selectCommand = "SELECT ActiveType FROM AcExtra "
                + Settings.dbNoLockString + " "
                + "WHERE AcmastID = '" + acmastID + "'";

            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // A non-null scalar is parsed as an Int32; a null scalar gives 0.
            if (result != null)
                return Int32.Parse(result.ToString());
            else
                return 0;

        }

        public DataSet getSubAccountProperties(string acmastID)
        {
            // Passing null as baldate means the returned table has no BAL column.
            return getSubAccountProperties(acmastID, (string)null);
        }

        public DataSet getSubAccountProperties(string acmastID, string baldate)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getSubAccountProperties(acmastID, baldate, Settings.locationInfo.yearStartDt);
        }

        public DataSet getSubAccountProperties(string acmastID, string baldate, string strYrStartDt)
        {
            DataBase db = new DataBase();
            // The column list is fixed. The balance column is added only when a date is given, and
            // the FROM clause is appended after it.
            string selectCommand = "select AcParentId,AcSuperId,AcActId, AcParentName,AcPfix,AcmastId,Account, salute,name,prelation,Pname,"
                + "doorNo,add1,add2,add3,post, pincode,OfficePhoneCode,OfficePhoneNo, ResPhoneCode,ResPhoneNo,TinNo,EccNo,CstNo,PartyNo,"
                + "mobileno, PartymastId,Acsub.LocId,BirthDt,IsClosed,FreezeType,ActiveType,AcBillToBill, CollectorSubId ,MemHdPfix,MemberNo,"
                + "BrName,BrPfix,email,Acsub.T,Acsub.secid,ucid,panno,acopendt, AcSubParentId,AcSubBaseId,PriPartyMastId,ContactPerson, "
                + " aadharidno,voteridno,passportno,dlno,rationcrdno,GSTNO,Village.StateID ";
            // The closing balance is computed for the date and year start with "#ALL" for both
            // location arguments, and ISNULL turns a NULL result into 0. Example: baldate set
            // gives an extra BAL column, while null leaves it out.
            if (baldate != null)
                selectCommand = selectCommand + ", ISNULL(" + Settings.dbFuncPfix + "SubAcClBal(AcmastId,AcParentId,'" + baldate + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS BAL ";
            // The left join to Village keeps the sub-account even without a village, with StateID
            // then null.
            selectCommand = selectCommand + " FROM AcSub " + Settings.dbNoLockString + "left join Village " + Settings.dbNoLockString + " on Acsub.VillageId = Village.VillageID "
                + " WHERE AcMastId = '" + acmastID + "'";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        /// <summary>
        /// Looks up a sub-account by trying up to three queries in turn and returning the first
        /// non-empty result, or the last empty one. With no acmastId, the scope is Type=3 under the
        /// parent, plus LocId when given; with an acmastId, the scope is that single row.
        /// </summary>
        public DataSet getIdAcNameDSByAccountOrTypedText(string acParentID, string acLocId, string account, string typedText, string acmastId)
        {
            DataBase db = new DataBase();
            DataSet dsSub = new DataSet();
            string selectCommand = "SELECT Acsub.AcmastId,AcSub.Account,AcSub.Name,AcSub.EccNo,AcSub.Isclosed,AcSub.T, "
                                + " AcSub.LocID,AcSub.BrName,AcSub.BrPfix,AcSub.AcParentId,AcSub.ShortAc,AcSub.UcId from AcSub "
                                + Settings.dbNoLockString;

            // An empty or null acmastId selects the parent and location scope; a non-empty one
            // replaces it entirely.
            if (acmastId == null || acmastId == string.Empty)
            {
                selectCommand = selectCommand + " WHERE AcSub.Type=3 AND AcSub.AcParentId ='" + acParentID + "'";
                // A null acLocId skips the location filter, but an empty string is kept and
                // matches only rows whose LocId is empty.
                if (acLocId != null)
                    selectCommand = selectCommand + " AND AcSub.LocId ='" + acLocId + "'";
            }
            else
            {
                selectCommand = selectCommand + "  WHERE AcSub.AcmastId ='" + acmastId + "'";
            }

            using (IDbConnection con = db.GetConnection())
            {
                // Only the parent-scoped branch filters by account number first; with an acmastId,
                // the first query returns that row unfiltered.
                if (acmastId == null || acmastId == string.Empty)
                    dsSub = db.ExecuteDataset(con, CommandType.Text, selectCommand + " AND AcSub.Account ='" + escapeQuotes(account) + "'");
                else
                    dsSub = db.ExecuteDataset(con, CommandType.Text, selectCommand);


                // The fallback adds an exact Name match on typedText to the same base scope.
                // Example: account "A12" finds nothing, typedText "Ravi" then matches Name =
                // 'Ravi'.
                if (dsSub.Tables[0].Rows.Count == 0)
                {
                    dsSub = db.ExecuteDataset(con, CommandType.Text, selectCommand + " AND AcSub.Name = '" + escapeQuotes(typedText) + "'");
                }
                // The last fallback tries an exact EccNo match on typedText; if it also finds
                // nothing, the empty DataSet is returned.
                if (dsSub.Tables[0].Rows.Count == 0)
                {
                    dsSub = db.ExecuteDataset(con, CommandType.Text, selectCommand + " AND AcSub.EccNo = '" + escapeQuotes(typedText) + "'");
                }

            }
            // All queries above ran on one connection, which is disposed before the DataSet is
            // returned.
            return dsSub;
        }

        /// <summary>
        /// Runs the GetAcsubidByTypedText stored procedure with four string parameters and returns
        /// its DataSet.
        /// </summary>
        public DataSet getAcsubidByTypedTextSP(string typedText, string noMaskid, string locPfix, string acparentId)
        {
            // An empty or null location prefix falls back to the current branch prefix from
            // Settings.locationInfo.brPfix before it is passed as @loc.
            if (locPfix == null || locPfix == string.Empty)
                locPfix = Settings.locationInfo.brPfix;

            DataBase db = new DataBase();
            DbCommand cmd = db.getStoredProcCommand("GetAcsubidByTypedText");
            // The values travel as typed parameters, so typedText and the ids are not spliced into
            // SQL text here.
            cmd.CommandType = CommandType.StoredProcedure;
            db.addInParameter(cmd, "@TypedText", DbType.String, typedText);
            db.addInParameter(cmd, "@NoMaskid", DbType.String, noMaskid);
            db.addInParameter(cmd, "@loc", DbType.String, locPfix);
            db.addInParameter(cmd, "@AcParentId", DbType.String, acparentId);
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, cmd);
            }
            return ds;
        }

        /// <summary>
        /// The out parameter returns account or name which
        /// matches with the typed strings, normally account matches first
        /// </summary>
        /// <param name="acParentId"></param>
        /// <param name="acLocId"></param>
        /// <param name="typedString"></param>
        /// <param name="accountORname"></param>
        /// <returns></returns>
        public DataSet getListByAccountOrName(string acParentId, string acLocId, string typedString,
            out String accountORname, int defaultSeachCode)
        {
            DataBase db = new DataBase();
            // Set before any query so the out value is defined even when typedString is empty and
            // no query runs.
            accountORname = string.Empty;
            // When typedString is empty, this DataSet is returned as is, with no tables, so
            // callers must check Tables.Count before reading Tables[0].
            DataSet dsSub = new DataSet();

            string sqlSubNoList = getSubNoListSqlString();

            // The shared base query already ends in a WHERE on type, so these filters are joined
            // with AND.
            sqlSubNoList = sqlSubNoList + " AND AcSub.AcParentId = '" + acParentId + "'";
            if (acLocId != null)
                sqlSubNoList = sqlSubNoList + " AND AcSub.LocId ='" + acLocId + "'";

            using (IDbConnection con = db.GetConnection())
            {
                if (typedString != string.Empty)
                {
                    accountORname = "ACCOUNT";
                    // A prefix match: "AB" becomes LIKE 'AB%'. Rows sort by ISCLOSED first, then
                    // Pfix, Vcno, Sfix.
                    dsSub = db.ExecuteDataset(con, CommandType.Text, sqlSubNoList + " AND AcSub.Account like '" + escapeQuotes(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                    if (dsSub.Tables[0].Rows.Count == 0)
                    {
                        // With defaultSeachCode 1 the name search is a contains match ('%AB%');
                        // any other value keeps it a prefix match ('AB%').
                        if (defaultSeachCode == 1)
                            dsSub = db.ExecuteDataset(con, CommandType.Text, sqlSubNoList + " AND AcSub.Name like '%" + escapeQuotes(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                        else
                            dsSub = db.ExecuteDataset(con, CommandType.Text, sqlSubNoList + " AND AcSub.Name like '" + escapeQuotes(typedString) + "%' ORDER BY ISCLOSED,PFIX,VCNO,SFIX");
                        // The label is set to NAME once the name query has run, whether or not it
                        // found rows; the next check clears it when empty.
                        accountORname = "NAME";
                    }
                    // An empty result after both searches resets the label, so "ACCOUNT" or "NAME"
                    // always means rows were found.
                    if (dsSub.Tables[0].Rows.Count == 0)
                    {
                        accountORname = string.Empty;
                    }

                }
            }
            return dsSub;
        }

        public DataSet getSubNumberListByCondi(string condiString)
        {
            DataBase db = new DataBase();

            string sqlSubNoList = getSubNoListSqlString();

            // The caller's condition is ANDed onto the type = 3 base, and rows are ordered
            // closed-last by IsClosed, then Pfix, Vcno, Sfix.
            sqlSubNoList = sqlSubNoList + " AND " + condiString + " ORDER BY AcSub.IsClosed,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, sqlSubNoList);
            }
        }

        /// <summary>
        /// Base SELECT shared by getListByAccountOrName and getSubNumberListByCondi. It ends in
        /// "where acsub.type = 3" so callers only append " AND ..." clauses, and it carries no
        /// Settings.dbNoLockString.
        /// </summary>
        private string getSubNoListSqlString()
        {
            // ContactPerson is selected twice, the second time as MemName, so callers can read it
            // under either name.
            return "SELECT Acsub.AcmastId, Acsub.Account, Acsub.Name,Acsub.Pname,Acsub.DoorNo, Acsub.Add1,"
            + "Acsub.Add2, Acsub.Add3,Acsub.Post,Acsub.PinCode,Acsub.IsClosed,Acsub.Eccno,Acsub.T,Acsub.PanNo,"
            + "Acsub.Contactperson,Acsub.FreezeType,Acsub.ActiveType,AcSub.LocId,AcSub.BrName,AcSub.BrPfix,"
            + "AcSub.AcParentId,AcSub.ShortAc,AcSub.ucid,AcSub.MobileNo,AcSub.resphoneno,AcSub.officephoneno,"
            + "AcSub.ContactPerson as MemName  FROM Acsub where acsub.type = 3";

        }

        private static string escapeQuotes(string value)
        {
            // Doubles every single quote so the value stays inside a SQL string literal: "O'Neil"
            // becomes "O''Neil". null is passed through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        public String getShortAc(String acmastID)
        {
            // Returns ShortAc as text through ToString on the scalar.
            String selectCommand = "SELECT ShortAc FROM AcSub " + Settings.dbNoLockString + " "
                + "WHERE AcmastId ='" + acmastID + "'";
            DataBase db = new DataBase();
            Object result;
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            return result.ToString();
        }

        #region Notes

        public string getSubAcNote(string acmastID)
        {
            // Only AcNote rows with R = 0 are read; the first row's Note is returned, or an empty
            // string when the scalar is null.
            string selectCommand = "SELECT Note FROM AcNote " + Settings.dbNoLockString + " "
                +
                "WHERE AcNote.R = 0 AND acmastID ='" + acmastID + "'";

            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        #endregion

        /// <summary>
        /// Returns the PAN number from AcSub; when that is empty and the row has a PriPartymastId,
        /// it reads PanNo from partymast for that id instead.
        /// </summary>
        public string getPanNo(string acmastID)
        {
            string selectCommand = "SELECT pripartymastid,panno FROM AcSub" +
                                   " WHERE AcmastId ='" + acmastID + "'";
            string panNo = string.Empty;
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                try
                {
                    // The query selects pripartymastid and panno, and the code reads them back as
                    // PanNo and PriPartyMastId; DataTable column names match without regard to
                    // case.
                    ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);

                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // A DBNull PanNo becomes an empty string through ToString, which triggers
                        // the fallback below.
                        panNo = ds.Tables[0].Rows[0]["PanNo"].ToString();
                    }

                    if (panNo == string.Empty && ds != null && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0].IsNull("PriPartymastId") == false)
                    {
                        // The second query runs on the same open connection. A null or DBNull
                        // result gives an empty string, so the method never returns null.
                        object objResult = db.ExecuteScalar(con, CommandType.Text, "Select PanNo from partymast where partymastid ='" + ds.Tables[0].Rows[0]["PriPartyMastId"] + "'");
                        panNo = objResult == null || objResult == DBNull.Value ? string.Empty : objResult.ToString();
                    }
                }
                finally
                {
                    if (con != null)
                        con.Dispose();
                }
            }
            return panNo;
        }

        public DataSet getSubAcBalStatus(string paraCondi, string paraClBalDate, string paraBalCondi, string paraOrderString)
        {
            return getSubAcBalStatus(paraCondi, paraClBalDate, paraBalCondi, paraOrderString, Settings.locationInfo.yearStartDt);
        }

        public DataSet getSubAcBalStatus(string paraCondi, string paraClBalDate, string paraBalCondi,
            string paraOrderString, string strYrStartDt)
        {
            // A null, empty or "1=1" order falls back to PrintOrder, Pfix, Vcno, Sfix.
            if (paraOrderString == null || paraOrderString == string.Empty || paraOrderString == "" || paraOrderString == "1=1")
                paraOrderString = "AcSubAll.PrintOrder,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";

            // Every AcSubAll row matching paraCondi gets a BAL column from SubAcClBal at
            // paraClBalDate, with "#ALL" for both location arguments and 0 when the function
            // yields NULL. AcSubK columns come from the row for the current language whose
            // PartyLang is null or equal to it; without such a row they are null.
            String selectQuery = "SELECT AcSubAll.*, ISNULL(" + Settings.dbFuncPfix + "SubAcClBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + paraClBalDate + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS BAL, "
            + " AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K,  AcSubK.Add3K, AcSubK.PostK "
            + " FROM AcSubAll "
            + Settings.dbNoLockString + " " + " LEFT OUTER JOIN AcSubK "
            + Settings.dbNoLockString + " " + " ON AcSubAll.AcMastId = AcSubK.AcMastId "
            + " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') "
            + " WHERE " + paraCondi;

            // "#ALL" means no balance filter: only the ORDER BY is appended.
            if (paraBalCondi == "#ALL")
                selectQuery = selectQuery + " ORDER BY " + paraOrderString;
            else
            {
                // The condition is uppercased so the placeholder LEDGBALANCE.BAL matches however
                // the caller wrote it; quoted text inside the condition is uppercased too.
                paraBalCondi = paraBalCondi.ToUpper();
                // Example: "LedgBalance.Bal > 0" becomes "LEDGBALANCE.BAL > 0" and then
                // "ISNULL(<prefix>SubAcClBal(...),0) > 0", so the filter uses the same balance
                // expression as the BAL column.
                paraBalCondi = paraBalCondi.Replace("LEDGBALANCE.BAL", "ISNULL(" + Settings.dbFuncPfix + "SubAcClBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + paraClBalDate + "','" + strYrStartDt + "','#ALL','#ALL'),0)");
                selectQuery = selectQuery + " AND " + paraBalCondi + " ORDER BY " + paraOrderString;
            }
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectQuery);
            }
            return ds;

        }

        /// <summary>
        /// Lists AcSubAll rows with a balance summed from AcSubSum, plus language-specific AcSubK
        /// columns. Balance, date, other and order strings are all caller-supplied SQL.
        /// </summary>
        public DataSet getSubAcStatusByCondi(string acCondiString, string balCondiString,
            string dtCondiString, string otherCondiString, string orderString)
        {
            // A null, empty or "1=1" order falls back to Pfix, Vcno, Sfix.
            if (orderString == null || orderString == string.Empty || orderString == "" || orderString == "1=1")
                orderString = "AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";

            String strDBreadString = Settings.dbNoLockString;

            DataBase db = new DataBase();
            // The derived table LedgBalance sums AcSubSum.bal per AcMastId, AcHeadId and AcSubId
            // over rows matching acCondiString.
            string strLedgBalanceFilter = "(SELECT AcSubSum.AcMastId, AcSubSum.AcHeadId, AcSubSum.AcSubId, "
                                            + " SUM(AcSubSum.bal) As Bal FROM AcSubSum " + strDBreadString + " "
                                            + " WHERE " + acCondiString;
            // "#ALL" and "1=1" both mean no date filter; any other text is ANDed into the derived
            // table's WHERE.
            if (dtCondiString != "#ALL" && dtCondiString != "1=1")
                strLedgBalanceFilter = strLedgBalanceFilter + " AND " + dtCondiString;
            strLedgBalanceFilter = strLedgBalanceFilter + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LedgBalance";

            // The left join keeps sub-accounts with no AcSubSum rows, and ISNULL reports their Bal
            // as 0. balCondiString sees the raw LedgBalance.Bal, which is NULL for those rows.
            String selectQuery = "SELECT ISNULL(LedgBalance.Bal,0) AS Bal, AcSubAll.*, "
            + " AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K,  "
            + " AcSubK.Add3K, AcSubK.PostK "
            + " FROM AcSubAll "
            + strDBreadString + " "
            + " LEFT OUTER JOIN " + strLedgBalanceFilter + " ON AcSubAll.AcmastId = LedgBalance.AcSubId "
            + " LEFT OUTER JOIN AcSubK "
            + strDBreadString + " "
            + " ON AcSubAll.AcMastId = AcSubK.AcMastId "
            + " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' "
            + " AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') "
            + " WHERE " + otherCondiString + " AND " + balCondiString;

            // otherCondiString and balCondiString are both required predicates; "1=1" can be
            // passed for either to disable it.
            selectQuery = selectQuery + " ORDER BY " + orderString;
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectQuery);
            }
            return ds;
        }

        /// <summary>
        /// Builds a voucher ledger joined to bill, narration, description account, voucher type,
        /// bill extras and Nomast. Location and section filters are skipped for "#ALL", and the
        /// date range depends on datePrdId.
        /// </summary>
        public DataSet getAcSubLedger(String fromDate, String toDate, String strLocation,
            string strSubLocation, String condiString, String orderSting, String datePrdId)
        {
            DataBase db = new DataBase();
            string strLocationFilter = "1=1";
            // Location filters Voucher.LocId, while the section filter uses Billmast.SecId.
            if (strLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Voucher.LocId = '" + strLocation + "'";
            if (strSubLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.SecId = '" + strSubLocation + "'";

            string strDateFilter = "1=1";
            // datePrdId "2" selects the fromDate to toDate range; any other value keeps everything
            // up to toDate, so fromDate is then ignored.
            if (datePrdId == "2")
                strDateFilter = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
            else
                strDateFilter = "Billmast.dt <= '" + toDate + "'";

            String strDbReadString = Settings.dbNoLockString;

            // PARTICULARS is the voucher type name when description account, remark and narration
            // are all empty; otherwise it joins the three with spaces. Example: Account "Cash",
            // empty remark, Narration "Rent" gives "Cash  Rent", with two spaces because the empty
            // remark still adds one. SHORTPARTICULARS is the remark, or the description account
            // when the remark is empty. Rows are always ordered by Voucher.AcmastId, Billmast.Dt,
            // Billmast.TNo.
            String selectCommand = "SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId, Billmast.MId,Billmast.TNO,Billmast.UN, "
            + "voucher.Dr,voucher.Cr,Voucher.Remark,Voucher.CqLeafNo, "
            + " ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescAccount.Pfix,'') As DescAcHeadPfix, ISNULL(DescAcSub.account,'') "
            + " as DescAcsubno,ISNULL(DescAcSub.ShortAc,'') as DescShortAc, "
            + " VoucherBillType.Pfix as Vcpfix,VoucherBillType.Name AS VcName,Narration.Narration, "

            + " CASE WHEN (DescACMast.Account IS NULL OR DescACMast.Account = '') AND (Voucher.Remark IS NULL OR Voucher.Remark = '') "
            + " AND (Narration.Narration IS NULL OR Narration.Narration = '') "
                + " THEN VoucherBillType.Name ELSE LTRIM(LTRIM(ISNULL(DescACMast.Account,'')) + ' ' + LTRIM(ISNULL(Voucher.Remark,'')) "
                + " + ' ' + LTRIM(ISNULL(Narration.Narration,''))) END AS PARTICULARS, "

            + " CASE WHEN (Voucher.Remark IS NULL OR Voucher.Remark = '') THEN LTRIM(ISNULL(DescACMast.Account,'')) ELSE LTRIM(ISNULL(Voucher.Remark,'')) END AS SHORTPARTICULARS, "
            + " Nomast.Abrv AS NoAbrv, "

            + " BillAdd.PartyBillNo,BillAdd.PartyDt "

            + " FROM Billmast " + strDbReadString
            + " INNER JOIN voucher " + strDbReadString + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "

            + " LEFT JOIN Narration " + strDbReadString + " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "

            + " LEFT JOIN DescACMast " + strDbReadString + " ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0 "
            + " LEFT JOIN AcSub AS DescAcSub " + strDbReadString + " ON Voucher.DescAcSubId = DescAcSub.AcmastId AND DescAcSub.R = 0 "
            + " LEFT JOIN Account AS DescAccount " + strDbReadString + " ON DescAcSub.Acparentid = DescAccount.AcmastId AND DescAccount.R = 0 "

            + " INNER JOIN VoucherBillType " + strDbReadString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "

            + " LEFT JOIN BillAdd " + strDbReadString + " ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0 "

            + " INNER JOIN Nomast " + strDbReadString + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 "

            + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDateFilter + " AND " + strLocationFilter + " AND " + condiString
            + " ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        /// <summary>
        /// Per-voucher Dr/Cr lines with the account name and a constant zero Intrest column, using
        /// the same location and date rules as getAcSubLedger.
        /// </summary>
        public DataSet getAcSubLedgerSummary(String fromDate, String toDate, String strLocation,
           string strSubLocation, String condiString, String orderSting, String datePrdId)
        {
            DataBase db = new DataBase();
            string strLocationFilter = "1=1";
            if (strLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Voucher.LocId = '" + strLocation + "'";
            if (strSubLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.SecId = '" + strSubLocation + "'";
            string strDateFilter = "1=1";

            // As in getAcSubLedger, "2" means a from–to range and anything else means up to
            // toDate.
            if (datePrdId == "2")
            {
                strDateFilter = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
            }
            else
            {
                strDateFilter = "Billmast.dt <= '" + toDate + "'";
            }

            String strDbReadString = Settings.dbNoLockString;

            // The left join to Account keeps vouchers whose AcmastId has no Account row, with
            // Account then null; 0000.00 gives Intrest a decimal type with value zero.
            String selectCommand = "SELECT Billmast.Dt, voucher.Dr,voucher.Cr,account.Account,0000.00 as Intrest "
           + "  FROM Billmast " + strDbReadString
           + " INNER JOIN voucher " + strDbReadString + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "

            + " LEFT JOIN Account " + strDbReadString + " ON voucher.Acmastid=Account.AcmastId "

            + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDateFilter + " AND " + strLocationFilter + " AND " + condiString;


            selectCommand = selectCommand + " ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }

        }

        public DataSet getMultiColPassBookStructure()
        {
            DataBase db = new DataBase();
            // WHERE 1 != 1 returns no rows, only columns: decimal Dr, Cr, Intrest and BAL, a
            // 40-space Account string, a 3-space DrCR string and an int POrder, so callers get an
            // empty table of that shape.
            string selectCommand = "SELECT 00000.00 as Dr,00000.00 as Cr, space(40) as Account,0000.00 as Intrest "
                                 + " ,0000000.00 as BAL ,'   ' as DrCR ,0 as POrder "
                                 + " FROM Billmast where  1 != 1 ";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getMultiColPassBookPrintStructure()
        {
            DataBase db = new DataBase();
            // Same empty-schema query, with SlNo, a 10-space DT, and five numbered column groups 1
            // to 5, each holding Dr, Cr, Intrest, BAL and DrCR.
            string selectCommand = "SELECT 1 as SlNo, space(10) as DT , 00000.00 as '1Dr',00000.00 as '1Cr', 000000.00 as '1Intrest' "
            + " ,0000000.00 as '1BAL' ,'   ' as '1DrCR' ,00000.00 as '2Dr',00000.00 as '2Cr', 000000.00 as '2Intrest' "
            + " ,0000000.00 as '2BAL' ,'   ' as '2DrCR'  ,00000.00 as '3Dr',00000.00 as '3Cr', 000000.00 as '3Intrest' "
            + " ,0000000.00 as '3BAL' ,'   ' as '3DrCR'  ,00000.00 as '4Dr',00000.00 as '4Cr', 000000.00 as '4Intrest' "
            + " ,0000000.00 as '4BAL' ,'   ' as '4DrCR'  ,00000.00 as '5Dr',00000.00 as '5Cr', 000000.00 as '5Intrest' "
            + " ,0000000.00 as '5BAL' ,'   ' as '5DrCR'  FROM Billmast where  1 != 1 ";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getAcSubTranEntryWise(String fromDate, String toDate, String strLocation,
          string strSubLocation, String condiString, String orderSting, String datePrdId)
        {
            DataBase db = new DataBase();
            string strLocationFilter = "1=1";
            // Here the location filter is on Billmast.LocId, not Voucher.LocId as in
            // getAcSubLedger.
            if (strLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.LocId = '" + strLocation + "'";
            if (strSubLocation != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.SecId = '" + strSubLocation + "'";
            string strDateFilter = "1=1";

            if (datePrdId == "2")
            {
                strDateFilter = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
            }
            else
            {
                strDateFilter = "Billmast.dt <= '" + toDate + "'";
            }

            String strDbReadString = Settings.dbNoLockString;

            // Debits and credits are summed per bill date, so each date appears once. Example: two
            // vouchers on one day with Dr 100 and 50 give one row with Dr 150.
            String selectCommand = "SELECT Billmast.Dt, Sum(voucher.Dr) As Dr,Sum(voucher.Cr) As Cr "
           + "  FROM Billmast " + strDbReadString
           + " INNER JOIN voucher " + strDbReadString + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "

            + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDateFilter + " AND " + strLocationFilter + " AND " + condiString
            + " GROUP BY Billmast.Dt ORDER BY Billmast.Dt";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public DataSet getMultiAcSubLedger(String fromDate, String toDate, String strLocId,
            string strSecId, String condiString, String orderSting, String datePrdId)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getMultiAcSubLedger(fromDate, toDate, strLocId, strSecId, condiString, orderSting, datePrdId, Settings.locationInfo.yearStartDt);
        }

        public DataSet getMultiAcSubLedger(String fromDate, String toDate, String strLocId,
            string strSecId, String condiString, String orderSting, String datePrdId, string strYrStartDt)
        {
            DataBase db = new DataBase();

            // Reuses the voucher condition for AcSubAll by text replacement. String.Replace is
            // case-sensitive, so only lowercase names are rewritten. Example:
            // "voucher.acmastid='X' and voucher.acsubid='Y'" becomes "acsuball.acmastid=...", then
            // "acsuball.acparentid='X' ...", and finally "... acsuball.acmastid='Y'".
            string totOpBalFilter = condiString;
            totOpBalFilter = totOpBalFilter.Replace("voucher", "acsuball");
            // acmastid must be rewritten before acsubid is turned into acmastid; reversing these
            // lines would turn the sub-account column into acparentid as well.
            totOpBalFilter = totOpBalFilter.Replace("acmastid", "acparentid");
            totOpBalFilter = totOpBalFilter.Replace("acheadid", "acparentid");
            totOpBalFilter = totOpBalFilter.Replace("acsubid", "acmastid");

            String strDbReadString = Settings.dbNoLockString;

            // TOTOPBAL has one row per Type = 3 sub-account matching the rewritten filter, with
            // its opening balance at fromDate from SubAcOpBal. The location and section values are
            // passed as given, and NULL becomes 0.
            string totOpBalSql = "(SELECT AcMastId,AcParentId, Account,ShortAc, Salute, Name, Prelation , Pname, DoorNo, Add1, Add2, Add3, Post, PinCode "
            + " , ISNULL(" + Settings.dbFuncPfix + "SubAcOpBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + fromDate + "','" + strYrStartDt + "','" + strLocId + "','" + strSecId + "' ),0) AS OPBAL, "
            + " Pfix, Vcno, Sfix "
            + " FROM AcSubAll " + strDbReadString + "  WHERE Type = 3 AND " + totOpBalFilter + ") AS TOTOPBAL";

            string strLocationFilter = "1=1";
            if (strLocId != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.LocId = '" + strLocId + "'";
            if (strSecId != "#ALL")
                strLocationFilter = strLocationFilter + " AND Billmast.SecId = '" + strSecId + "'";

            string strDateFilter = "1=1";

            // "2" filters the from–to range; any other datePrdId keeps vouchers up to toDate.
            if (datePrdId == "2")
                strDateFilter = "Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'";
            else
                strDateFilter = "Billmast.dt <= '" + toDate + "'";

            // TOTDRCR carries one row per voucher line, with Dr, Cr, Remark and CqLeafNo defaulted
            // through ISNULL and the same descriptive joins as getAcSubLedger.
            string totDrCrSql = "(SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId, Billmast.MId,Billmast.TNO, "
            + " Voucher.AcmastId,Voucher.AcSubId,ISNULL(voucher.Dr,0) AS Dr, ISNULL(voucher.Cr,0) AS Cr, ISNULL(Voucher.Remark,'') AS Remark, "
            + " ISNULL(Voucher.CqLeafNo,'') AS CqLeafNo, ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescAccount.Pfix,'') As DescAcHeadPfix, "
            + " ISNULL(DescAcSub.account,'') as DescAcsubno,ISNULL(DescAcSub.ShortAc,'') as DescShortAc, "
            + " VoucherBillType.Pfix as VcPfix,VoucherBillType.Name AS VcName,Narration.Narration,Nomast.Abrv "
            + " FROM Billmast " + strDbReadString
            + " INNER JOIN voucher " + strDbReadString + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "
            + " LEFT JOIN Narration " + strDbReadString + " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "
            + " LEFT JOIN DescACMast " + strDbReadString + " ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0 "
            + " LEFT JOIN AcSub AS DescAcSub " + strDbReadString + " ON Voucher.DescAcSubId = DescAcSub.AcmastId AND DescAcSub.R = 0 "
            + " LEFT JOIN Account AS DescAccount " + strDbReadString + " ON DescAcSub.Acparentid = DescAccount.AcmastId AND DescAccount.R = 0 "

            + " INNER JOIN VoucherBillType " + strDbReadString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "

            + " LEFT JOIN BillAdd " + strDbReadString + " ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0 "

            + " INNER JOIN Nomast " + strDbReadString + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 "

            + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDateFilter + " AND " + strLocationFilter + " AND " + condiString + ") AS TOTDRCR";

            // The left outer join keeps every sub-account from TOTOPBAL. One with no vouchers
            // appears once with null TOTDRCR columns, so its opening balance still prints.
            // Matching needs both the parent (TOTDRCR.AcmastId) and the sub-account (AcSubId).
            string selectCommand = "SELECT TOTOPBAL.*,  TOTDRCR.* FROM " + totOpBalSql + " LEFT OUTER JOIN " + totDrCrSql +
                                   " ON TOTOPBAL.AcParentId = TOTDRCR.AcmastId AND TOTOPBAL.Acmastid = TOTDRCR.AcSubId " +
                                   " ORDER BY TOTOPBAL.Pfix,TOTOPBAL.Vcno,TOTOPBAL.Sfix,TOTDRCR.AcSubId,TOTDRCR.Dt,TOTDRCR.TNO";
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
        }

        public Decimal getAcSubOpbal(string strAcmastId, string strAcParentId, string strOpDate, string strLocId, string strSecId)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getAcSubOpbal(strAcmastId, strAcParentId, strOpDate, strLocId, strSecId, Settings.locationInfo.yearStartDt);
        }

        public Decimal getAcSubOpbal(string strAcmastId, string strAcParentId, string strOpDate, string strLocId, string strSecId, string strYrStartDt)
        {
            DataBase db = new DataBase();
            Object result;
            // Calls SubAcOpBal with literal ids, date, year start, location and section, and
            // returns 0 through ISNULL. The FROM AcSub row only supplies a row, so an unknown
            // AcmastId returns no row.
            string selectCommand = "SELECT ISNULL(" + Settings.dbFuncPfix + "SubAcOpBal('" + strAcmastId + "','" + strAcParentId + "'" +
            ",'" + strOpDate + "','" + strYrStartDt + "','" + strLocId + "','" + strSecId + "'),0) AS OPBAL "
            + " FROM AcSub " + Settings.dbNoLockString + " "
            + " WHERE AcSub.ACMASTID ='" + strAcmastId + "'";
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // A null scalar, as when the AcmastId has no AcSub row, gives Decimal.Zero; otherwise
            // the text is parsed as a Decimal.
            if (result != null)
                return Decimal.Parse(result.ToString());
            else
                return Decimal.Zero;
        }

        public Decimal getAcSubClbal(string strAcmastId, string strAcParentId, string strClDate, string strLocId, string strSecId)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getAcSubClbal(strAcmastId, strAcParentId, strClDate, strLocId, strSecId, Settings.locationInfo.yearStartDt);
        }

        public Decimal getAcSubClbal(string strAcmastId, string strAcParentId, string strClDate, string strLocId, string strSecId, string strYrstartDt)
        {
            DataBase db = new DataBase();
            Object result;
            // Same shape as getAcSubOpbal, but calls SubAcClBal with the closing date under the
            // alias CLBAL.
            String selectCommand = "SELECT ISNULL(" + Settings.dbFuncPfix + "SubAcClBal('" + strAcmastId + "','" + strAcParentId + "'" +
            ",'" + strClDate + "','" + strYrstartDt + "','" + strLocId + "','" + strSecId + "'),0) AS CLBAL "
            + " FROM AcSub " + Settings.dbNoLockString + " "
            + " WHERE AcSub.ACMASTID ='" + strAcmastId + "'";
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (result != null)
                return Decimal.Parse(result.ToString());
            else
                return Decimal.Zero;
        }

        public DataSet getAcSubClbalByCondi(string filterstring, String date)
        {
            return getAcSubClbalByCondi(filterstring, date, Settings.locationInfo.yearStartDt);
        }

        public DataSet getAcSubClbalByCondi(string filterstring, String date, string strYrStartDt)
        {
            DataBase db = new DataBase();
            // Returns one Bal row per AcSub row matching the filter, with the closing balance at
            // date for all locations and sections; the filter follows "Where" directly.
            string selectQuery = "select  ISNULL(" + Settings.dbFuncPfix + "SubAcClBal(AcSub.AcmastId,Acsub.AcParentId,'" + date + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS Bal" +
                                " FROM AcSub Where " + filterstring;
            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, selectQuery);
            }
        }

        public DataSet getSubAcTransaction(string paraAcmastId, string paraAcSubId, String fromDate,
                                     String toDate, String extraFilterString)
        {
            // Both Voucher.AcmastId and Voucher.AcHeadId are compared with paraAcmastId, and the
            // date bounds are inclusive.
            string selectCommand = "SELECT BillMast.Tno,Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId, "
                                   + " Voucher.Dt, Voucher.Dr,Voucher.Cr FROM BillMast "
                                   + Settings.dbNoLockString + " "
                                   + " INNER JOIN voucher "
                                   + Settings.dbNoLockString + " "
                                   + " ON Billmast.BillMastId = Voucher.BillmastId "
                                   + " INNER JOIN  AcSub " + Settings.dbNoLockString + " ON Voucher.AcSubId = AcSub.AcmastId "
                                   + " WHERE Billmast.R = 0 "
                + " AND Billmast.T = 0 AND Voucher.R = 0 "
                                   + " AND Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.Acheadid ='" + paraAcmastId + "' "
                + " AND Voucher.Dt >='" + fromDate + "' AND Voucher.Dt <='" + toDate + "'";
            // A null paraAcSubId covers every sub-account under the account, and a null
            // extraFilterString adds nothing.
            if (paraAcSubId != null)
                selectCommand = selectCommand + " AND Voucher.AcSubId ='" + paraAcSubId + "'";
            if (extraFilterString != null)
                selectCommand = selectCommand + " AND " + extraFilterString;
            selectCommand = selectCommand + " ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo ";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }

        public DataSet getSubAcDayWiseTransaction(string paraAcmastId, string paraAcSubId, String fromDate,
                                     String toDate, String extraFilterString)
        {
            // Unlike getSubAcTransaction, this also requires Voucher.T = 0 and sums Dr and Cr per
            // bill date and sub-account.
            string selectCommand = "SELECT Billmast.Dt,Voucher.AcmastId,Voucher.AcsubId, SUM(Voucher.Dr) AS Dr,SUM(Voucher.Cr) As Cr "
                 + " FROM Billmast " + Settings.dbNoLockString + " INNER JOIN Voucher " + Settings.dbNoLockString
                 + " ON Billmast.BillmastId = Voucher.BillMastId  "
                 + " INNER JOIN  AcSub " + Settings.dbNoLockString + " ON Voucher.AcSubId = AcSub.AcmastId "
                 + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Voucher.R = 0 AND Voucher.T = 0 AND "
                 + " Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.AcHeadId ='" + paraAcmastId + "' "
                 + " AND Voucher.Dt >='" + fromDate + "' AND Voucher.Dt <='" + toDate + "'";
            if (paraAcSubId != null)
                selectCommand = selectCommand + " AND Voucher.AcSubId ='" + paraAcSubId + "'";
            if (extraFilterString != null)
                selectCommand = selectCommand + " AND " + extraFilterString;
            // The GROUP BY also includes AcHeadId, which the WHERE already fixed to paraAcmastId,
            // so it adds no extra split.
            selectCommand = selectCommand + " GROUP BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,Billmast.Dt "
                + " ORDER BY Billmast.Dt";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }

        public DataSet getSubAcMonthWiseTransaction(string paraAcmastId, string paraAcSubId, String fromDate,
                                     String toDate)
        {
            // Totals per year and month. Example: two vouchers in the same month with Cr 40 and 60
            // give one row with CR 100.
            string selectCommand = "SELECT Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId, YEAR(Voucher.DT) AS YR , MONTH(Voucher.DT) AS MN, " +
                " SUM(Voucher.Dr) AS DR,SUM(Voucher.Cr) AS CR " +
            " FROM voucher " + Settings.dbNoLockString +
            " WHERE Voucher.R = 0 AND Voucher.T = 0 AND " +
            " Voucher.AcmastId ='" + paraAcmastId + "' AND Voucher.AcHeadId ='" + paraAcmastId + "'";
            // A null fromDate or toDate leaves that side of the range open; a null paraAcSubId
            // covers all sub-accounts.
            if (fromDate != null)
                selectCommand = selectCommand + " AND Voucher.Dt >='" + fromDate + "'";
            if (toDate != null)
                selectCommand = selectCommand + " AND Voucher.Dt <='" + toDate + "'";
            if (paraAcSubId != null)
                selectCommand = selectCommand + " AND Voucher.AcSubId ='" + paraAcSubId + "'";
            selectCommand = selectCommand + " GROUP BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,YEAR(DT) , MONTH(DT) " +
                " ORDER BY Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcsubId,YEAR(DT),MONTH(DT)";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }

        public DataSet getSubAcRandDWithOpBal(String mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt,
                                        string strLocID, String strSecID, string strCondiString, string strOrderString)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getSubAcRandDWithOpBal(mastViewName, strAcParentIDINLIST, strFromDt, strToDt, strLocID, strSecID,
            strCondiString, strOrderString, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Lists sub-accounts under the parent list with their opening balance at strFromDt and
        /// their debit/credit movement up to strToDt. Rows whose opening balance and both movement
        /// totals are all zero are left out. mastViewName takes the place of AcSubAll throughout.
        /// </summary>
        public DataSet getSubAcRandDWithOpBal(String mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt,
                                        string strLocID, String strSecID, string strCondiString, string strOrderString, string strYrStartDt)
        {
            #region generate Ac Sql

            // Uppercased so it matches the uppercased command text at the final replacement.
            mastViewName = mastViewName.ToUpper();

            // A null, empty or "1=1" order falls back to PrintOrder, Pfix, Vcno, Sfix.
            if (strOrderString == null || strOrderString == string.Empty || strOrderString == "" || strOrderString == "1=1")
                strOrderString = "ACSUBALL.PrintOrder,ACSUBALL.Pfix,ACSUBALL.Vcno,ACSUBALL.Sfix";

            // An empty condition becomes "1=1" so the AND in the opening-balance subquery still
            // forms valid SQL.
            if (strCondiString == null || strCondiString == string.Empty || strCondiString == "")
                strCondiString = "1=1";

            string strDbReadString = Settings.dbNoLockString;

            string strLocationFilterOPBAL = "ACSUBALL.LOCID = '" + strLocID + "'";
            string strSecFilterOPBal = "ACSUBALL.SECID ='" + strSecID + "'";
            // A null, empty or "#ALL" location drops the filter; the raw strLocID is still passed
            // to SubAcOpBal below.
            if (strLocID == null || strLocID == string.Empty || strLocID == "#ALL")
            {
                strLocationFilterOPBAL = "1=1";
            }

            if (strSecID == null || strSecID == string.Empty || strSecID == "#ALL")
            {
                strSecFilterOPBal = "1=1";
            }

            // strAcParentIDINLIST goes inside IN(...) as written, so it must already be a quoted,
            // comma-separated list such as 'A','B'.
            string sqlOPBal = "(SELECT AcSubAll.AcmastId, " +
            " ISNULL(" + Settings.dbFuncPfix + "SubAcOpBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'" + strFromDt + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "'),0) AS OPBAL " +




            " FROM AcSubAll " +
            strDbReadString + " " +
            " WHERE AcSubAll.AcParentID IN(" + strAcParentIDINLIST + ") AND " + strCondiString + ") AS SUBOPBAL";

            // These filters are renamed to ACSUBSUM before being embedded, so the later
            // ACSUBALL-to-view replacement leaves them alone.
            strLocationFilterOPBAL = strLocationFilterOPBAL.Replace("ACSUBALL", "ACSUBSUM");
            strSecFilterOPBal = strSecFilterOPBal.Replace("ACSUBALL", "ACSUBSUM");

            // Sums Dr and Cr per sub-account from AcSubSum over the date range, restricted to the
            // parent list as both AcMastId and AcHeadId.
            String sqlRandD = "(SELECT AcSubId, SUM(Dr) AS Dr, SUM(Cr) AS Cr FROM AcSubSum " +
            strDbReadString + " " +
            "  WHERE AcMastId IN(" + strAcParentIDINLIST + ") AND AcHeadId IN(" + strAcParentIDINLIST + ") " +
            " AND " + strLocationFilterOPBAL + " AND " + strSecFilterOPBal + " AND DT >='" + strFromDt + "' AND DT <=' " + strToDt +
            "' GROUP BY AcSubId) AS SUBRANDD ";


            // The inner join keeps only sub-accounts present in SUBOPBAL, and the left join lets
            // those with no movement show DR and CR as 0.
            string selectCommand = "SELECT AcSubALL.*,SUBOPBAL.OPBAL,ISNULL(SUBRANDD.DR,0) AS DR,ISNULL(SUBRANDD.CR,0) AS CR, " +
            " AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK " +
            " FROM AcSubAll " +
            strDbReadString + " " +
            " INNER JOIN " + sqlOPBal + " ON AcSubAll.AcmastId = SUBOPBAL.AcmastId " +
            " LEFT OUTER JOIN " + sqlRandD + " ON AcSubAll.Acmastid = SUBRANDD.AcSubId " +
            " LEFT OUTER JOIN AcSubK " +
            strDbReadString + " " +
            " ON AcSubAll.AcMastId = AcSubK.AcMastId " +
            " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " +
            " WHERE (SUBOPBAL.OPBAL <> 0 OR ISNULL(SUBRANDD.DR,0) <> 0 OR ISNULL(SUBRANDD.CR,0) <> 0) " +
            " ORDER BY " + strOrderString;

            #region replace the view name if required

            // Uppercasing makes the spellings AcSubAll, AcSubALL and ACSUBALL identical. It also
            // uppercases every literal in the command, such as the language code and the caller's
            // condition values.
            selectCommand = selectCommand.ToUpper();

            // Example: mastViewName "AcSubView" becomes "ACSUBVIEW", and every ACSUBALL in the
            // command is replaced with it.
            selectCommand = selectCommand.Replace("ACSUBALL", mastViewName);



            #endregion
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;

            #endregion
        }

        /// <summary>
        /// The same query as getSubAcRandDWithOpBal without the opening balance. The inner join on
        /// SUBRANDD keeps only sub-accounts that have AcSubSum rows in the range under the parent
        /// list.
        /// </summary>
        public DataSet getSubAcRandD(String mastViewName, string strAcParentIDINLIST, string strFromDt, string strToDt,
                                        string strLocID, String strSecID, string strCondiString, string strOrderString)
        {
            #region generate Ac Sql

            mastViewName = mastViewName.ToUpper();

            // A null, empty or "1=1" order falls back to PrintOrder, Pfix, Vcno, Sfix.
            if (strOrderString == null || strOrderString == string.Empty || strOrderString == "" || strOrderString == "1=1")
                strOrderString = "ACSUBALL.PrintOrder,ACSUBALL.Pfix,ACSUBALL.Vcno,ACSUBALL.Sfix";

            string strDbReadString = Settings.dbNoLockString;

            string strLocationFilterOPBAL = "ACSUBALL.LOCID = '" + strLocID + "'";
            string strSecFilterOPBal = "ACSUBALL.SECID ='" + strSecID + "'";
            // A null, empty or "#ALL" location or section removes that filter from the movement
            // subquery.
            if (strLocID == null || strLocID == string.Empty || strLocID == "#ALL")
            {
                strLocationFilterOPBAL = "1=1";
            }

            if (strSecID == null || strSecID == string.Empty || strSecID == "#ALL")
            {
                strSecFilterOPBal = "1=1";
            }

            strLocationFilterOPBAL = strLocationFilterOPBAL.Replace("ACSUBALL", "ACSUBSUM");
            strSecFilterOPBal = strSecFilterOPBal.Replace("ACSUBALL", "ACSUBSUM");

            String sqlRandD = "(SELECT AcSubId, SUM(Dr) AS Dr, SUM(Cr) AS Cr FROM AcSubSum " +
            strDbReadString + " " +
            "  WHERE AcMastId IN(" + strAcParentIDINLIST + ") AND AcHeadId IN(" + strAcParentIDINLIST + ") " +
            " AND " + strLocationFilterOPBAL + " AND " + strSecFilterOPBal + " AND DT >='" + strFromDt + "' AND DT <=' " + strToDt +
            "' GROUP BY AcSubId) AS SUBRANDD ";


            // strCondiString is never placed in this query, so this method filters only by the
            // parent list, location, section and dates.
            string selectCommand = "SELECT AcSubALL.*,ISNULL(SUBRANDD.DR,0) AS DR,ISNULL(SUBRANDD.CR,0) AS CR, " +
             " AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK " +
            " FROM AcSubAll " +
            strDbReadString + " " +
            " INNER JOIN " + sqlRandD + " ON AcSubAll.Acmastid = SUBRANDD.AcSubId " +
            " LEFT OUTER JOIN AcSubK " +
            strDbReadString + " " +
            " ON AcSubAll.AcMastId = AcSubK.AcMastId " +
            " AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "') " +
            " WHERE (ISNULL(SUBRANDD.DR,0) <> 0 OR ISNULL(SUBRANDD.CR,0) <> 0) " +
            " ORDER BY " + strOrderString;

            #region replace the view name if required

            // Uppercased and renamed the same way as in getSubAcRandDWithOpBal, so ACSUBALL in the
            // order string also becomes the view name.
            selectCommand = selectCommand.ToUpper();

            selectCommand = selectCommand.Replace("ACSUBALL", mastViewName);



            #endregion

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;


            #endregion
        }

        public String getLastDrTranDate(String acmastId, String acHeadId, String acSubId, String asonDate)
        {
            String strDateFilter = "1=1";
            // Without asonDate every date qualifies; otherwise the date is passed through
            // Utility.CleanDate before it is compared.
            if (!String.IsNullOrEmpty(asonDate))
            {
                strDateFilter = "Voucher.Dt <='" + Utility.CleanDate(asonDate) + "'";
            }

            // DT DESC with TOP 1 returns the most recent date with Dr > 0 for the account, head
            // and sub-account triple.
            string selectCommand = "SELECT  TOP 1 Dt FROM  voucher "
            + Settings.dbNoLockString + " "
            + " WHERE R = 0 AND T = 0 AND AcmastId ='" + acmastId + "' AND AcHeadId ='" + acHeadId + "' AND AcSubId ='" + acSubId + "' AND Dr > 0 " +
            " AND " + strDateFilter + " ORDER BY DT DESC";
            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // The date comes back in the ToString form of the scalar; a null scalar gives an empty
            // string.
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public String getFirstCrTranDate(String acmastId, String acHeadId, String acSubId, String fromDate, String todate)
        {
            String strDateFilter = "1=1";
            // Either bound may be missing: only todate gives "1=1 AND Voucher.Dt <= ...", only
            // fromDate gives a lower bound alone.
            if (!String.IsNullOrEmpty(fromDate))
            {
                strDateFilter = "Voucher.Dt >='" + Utility.CleanDate(fromDate) + "'";
            }
            if (!String.IsNullOrEmpty(todate))
            {
                strDateFilter = strDateFilter + " AND Voucher.Dt <='" + Utility.CleanDate(todate) + "'";
            }

            // MIN(DT) over the Cr > 0 rows gives the earliest credit date in the range.
            string selectCommand = "SELECT  MIN(DT) AS Dt FROM  voucher "
            + Settings.dbNoLockString + " "
            + " WHERE R = 0 AND T = 0 AND AcmastId ='" + acmastId + "' AND AcHeadId ='" + acHeadId + "' AND AcSubId ='" + acSubId + "' AND Cr > 0 " +
            " AND " + strDateFilter;
            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // With no matching rows MIN yields NULL, which arrives as DBNull; its ToString is
            // empty, so the caller gets an empty string either way.
            if (result != null)
                return result.ToString();
            else
                return string.Empty;
        }

        public Decimal getTotDr(string acmastID, string acSubID, string toDate)
        {
            // Sums Dr from AcSubSum for the account and sub-account, up to and including toDate
            // when one is given.
            string selectCommand = "SELECT SUM(Dr) AS TOTDR FROM AcSubSum "
                + Settings.dbNoLockString + " WHERE AcMastId ='" + acmastID + "' AND AcSubId ='" + acSubID + "'";
            if (toDate != null)
                selectCommand = selectCommand + " AND DT <='" + toDate + "'";

            Object objTotDr;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objTotDr = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // SUM over no rows is NULL, so DBNull and null both give Decimal.Zero.
            if (objTotDr != null && objTotDr != DBNull.Value)
                return Decimal.Parse(objTotDr.ToString());
            else
                return Decimal.Zero;
        }

        public Decimal getTotCr(string acmastID, string acSubID, string toDate)
        {
            // Same shape as getTotDr, summing Cr instead.
            string selectCommand = "SELECT SUM(Cr) AS TOTCR FROM AcSubSum "
                + Settings.dbNoLockString + " WHERE AcMastId ='" + acmastID + "' AND AcSubId ='" + acSubID + "'";
            if (toDate != null)
                selectCommand = selectCommand + " AND DT <='" + toDate + "'";

            Object objTotCr;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objTotCr = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (objTotCr != null && objTotCr != DBNull.Value)
                return Decimal.Parse(objTotCr.ToString());
            else
                return Decimal.Zero;
        }

        /// <summary>
        /// Get Cash received from all wings
        /// </summary>
        /// <param name="partymastid"></param>
        /// <returns></returns>
        public Decimal getTotCashCrOfParty(string partymastid, string filterString)
        {
            // Sums credits of vouchers whose AcSubId belongs to an AcMast row of the given party
            // and whose VcTypeId is '#1'. filterString follows a trailing AND and must be a full
            // predicate.
            String selectCommand = "SELECT SUM(voucher.Cr) AS Cr " +
                                    " FROM AcMast " +
                                    " INNER JOIN  voucher ON AcMast.AcMastId = voucher.AcSubId " +
                                    " where voucher.R = 0 AND acmast.PartyMastId ='" + partymastid + "' AND Voucher.VcTypeId ='#1' AND " + filterString;
            Object objTotCr;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objTotCr = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (objTotCr != null && objTotCr != DBNull.Value)
                return Decimal.Parse(objTotCr.ToString());
            else
                return Decimal.Zero;
        }

        public DataSet getTotBalance(string filterCondiString, String date)
        {
            // Fills in the default year start from Settings.locationInfo.yearStartDt.
            return getTotBalance(filterCondiString, date, Settings.locationInfo.yearStartDt);
        }

        public DataSet getTotBalance(string filterCondiString, String date, string strYrStartDt)
        {
            // The same per-row closing-balance query as getAcSubClbalByCondi; no totals are added
            // here, so callers sum the Bal rows.
            string selectQuery = "select  ISNULL(" + Settings.dbFuncPfix + "SubAcClBal(AcSub.AcmastId,Acsub.AcParentId,'" + date + "','" + strYrStartDt + "','#ALL','#ALL'),0) AS Bal" +
                                 " FROM AcSub Where " + filterCondiString;
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectQuery);
            }
            return ds;
        }

        public bool isTranFound(String acSubId)
        {
            // COUNT(*) always returns one row, so the cast to int reads a value even when no
            // voucher matches.
            string selectCommand = "SELECT COUNT(*) AS TotRec FROM voucher "
                + Settings.dbNoLockString + "WHERE R = 0 AND AcSubId ='" + acSubId + "'";

            int count;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                count = (int)db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (count != 0)
                return true;
            else
                return false;
        }

        public Decimal getPDAShadowBalance(String acSubID, String filterCondiString)
        {
            // The shadow balance is credits minus debits. Example: Cr 100 and Dr 30 across the
            // rows give 70. filterCondiString is ANDed on when it is not null.
            string selectCommand = "SELECT SUM(Cr - Dr) AS ShadowBal FROM PmcDetSum " +
                               " WHERE AcSubId = '" + acSubID + "'";
            if (filterCondiString != null)
                selectCommand = selectCommand + " AND " + filterCondiString;

            Object result;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // A DBNull sum, as when no PmcDetSum rows match, gives Decimal.Zero.
            if (result != DBNull.Value)
                return Decimal.Parse(result.ToString());
            else
                return Decimal.Zero;
        }

        public DataSet getAcExtaRowByAcMastID(String acMastId)
        {
            // Returns every AcExtra column for one AcMastId, as a DataSet whose first table may be
            // empty.
            string selectCommand = " SELECT  * from AcExtra " + Settings.dbNoLockString + "  WHERE AcMastId  = '" + acMastId + "'";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }


        public DataSet getAcMastRowByBillMastID(String strBillMastID)
        {
            // Returns the AcMast rows tied to one BillmastID, limited to r = 0 and t = 0.
            string selectCommand = " SELECT  * from AcMast " + Settings.dbNoLockString + "  WHERE  r = 0 and t = 0 and BillmastID  = '" + strBillMastID + "'";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }
        public DataSet getAcMastRowByAcMastID(String strAcMastID)
        {
            // Returns every AcMast column for one AcMastId, with no r or t filter.
            string selectCommand = " SELECT  * from AcMast " + Settings.dbNoLockString + "  WHERE   AcMastId  = '" + strAcMastID + "'";

            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }

        public Object getLicenceExpDate(string strAcmastId)
        {
            // Returns LicExpDt from AcExtra (r = 0, t = 0) as the raw scalar, so callers must
            // handle both null and DBNull themselves.
            string selectCommand = " SELECT  LicExpDt from AcExtra " + Settings.dbNoLockString + "  WHERE r =0 and t = 0 and   AcMastId  = '" + strAcmastId + "'";
            Object objResult;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objResult = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            return objResult;
        }

        /// <summary>
        /// Sums AcSubSum.bal for sub-accounts matching condiString and dtCondiString, both required
        /// predicates, plus optional location and section filters.
        /// </summary>
        public Decimal getSubAcLinkedAcClBalance(String condiString, String dtCondiString, String locID, String secID)
        {
            String strLocSecCondi = "1=1";
            // A null or "#ALL" location or section adds no filter.
            if (locID != null && locID != "#ALL")
                strLocSecCondi = strLocSecCondi + " AND AcSubSum.LocId = '" + locID + "'";
            if (secID != null && secID != "#ALL")
                strLocSecCondi = strLocSecCondi + " AND AcSubSum.SecId = '" + secID + "'";

            // The inner join to AcSub lets condiString refer to AcSub columns as well as AcSubSum
            // columns.
            string ledgSelectCommand = "SELECT SUM(AcSubSum.bal) As Bal FROM AcSubSum " + Settings.dbNoLockString
            + " INNER JOIN AcSub ON ACSUBSUM.ACSUBID = ACSUB.ACMASTID "
            + " WHERE " + condiString + " AND " + dtCondiString + " AND " + strLocSecCondi;
            DataSet ledgResultDs;
            DataBase db = new DataBase();
            Object objClbal;

            using (IDbConnection con = db.GetConnection())
            {
                ledgResultDs = db.ExecuteDataset(con, CommandType.Text, ledgSelectCommand);
            }
            // The SQL already returns one summed row, so Compute over it yields that same value; a
            // NULL sum makes Compute return DBNull, which maps to zero below.
            objClbal = ledgResultDs.Tables[0].Compute("SUM(Bal)", "1=1");

            if (objClbal != null && objClbal != DBNull.Value)
                return Decimal.Parse(objClbal.ToString());
            else
                return Decimal.Zero;
        }

        /// <summary>
        /// Getting the account is disabled or enabled ,T=0 for enabled
        /// and T=1 for disabled
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public int getT(string acmastID)
        {
            // Reads T directly from Acmast, with no read hint appended.
            string selectCommand = "SELECT T FROM Acmast where acmastid ='" + acmastID + "'";

            Object val;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                val = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            // null and DBNull both give 0, so an unknown id cannot be told apart from a stored 0.
            if (val != null && val != DBNull.Value)
                return Int32.Parse(val.ToString());
            else
                return 0;
        }

        public String getAcmastID(String filterString)
        {
            // Returns the first AcmastId among rows with IsClosed = 0 matching the caller's
            // filter, or an empty string.
            string selectCommand = "select acmastid  from acsub " + Settings.dbNoLockString + " WHERE IsClosed = 0 AND " +
                                   filterString;

            Object val;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                val = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (val != null && val != DBNull.Value)
                return val.ToString();
            else
                return string.Empty;
        }

        public String getNameK(String acmastID)
        {
            // Reads NAMEK from ACMASTK for the id, giving an empty string when it is missing or
            // null.
            string selectCommand = "SELECT NAMEK FROM ACMASTK " + Settings.dbNoLockString + " WHERE AcmastId='" + acmastID + "'";
            Object val;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                val = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (val != null && val != DBNull.Value)
                return val.ToString();
            else
                return string.Empty;
        }

        public String getAcSubBaseId(String acmastid)
        {
            // Reads AcSubBaseId from ACExtra, the value the posting methods copy from AcmastId on
            // Add.
            string selectCommand = "SELECT AcSubBaseId FROM ACExtra " + Settings.dbNoLockString + " WHERE AcmastId='" + acmastid + "'";
            Object val;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                val = db.ExecuteScalar(con, CommandType.Text, selectCommand);
            }
            if (val != null && val != DBNull.Value)
                return val.ToString();
            else
                return string.Empty;
        }

        public bool isTDSDeductedAccount(string acmastId)
        {
            // Looks for one VoTDS row with TdsCr > 0 for the sub-account.
            string sqlcmd = "SELECT TOP 1 TDSCR FROM VoTDS " + Settings.dbNoLockString
                            + " WHERE TdsCr > 0 AND AcSubId ='" + acmastId + "'";
            Object obj;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                obj = db.ExecuteScalar(con, CommandType.Text, sqlcmd);
            }
            // A null scalar counts as zero. Any row found carries a TdsCr above zero, so finding
            // one returns true.
            if ((obj == null ? decimal.Zero : Decimal.Parse(obj.ToString())) != Decimal.Zero)
                return true;
            else
                return false;
        }

        public DataSet getSubAccountByAcParentIDandPartyMastId(string strAcParentid, string strPArtyMastID)
        {
            // Returns open AcMast rows (r = 0, T = 0, isclosed = 0) for the parent and party. Each
            // row carries the parent account's acsuperid, taken through the inner join to ACCOUNT.
            string selectCommand = "  SELECT ACCOUNT.acsuperid,ACMAST.AcParentid, ACMAST.AcMAstID from AcMast " + Settings.dbNoLockString + " " +
                                  " inner join ACCOUNT " + Settings.dbNoLockString + " ON ACMAST.ACpARENTID = ACCOUNT.ACMASTID " +
                                  " WHERE   ACMAST.AcParentId  = '" + strAcParentid + "' and ACMAST.PartyMastID = '" + strPArtyMastID + "' " +
                                  " and ACMAST.r= 0 and ACMAST.T = 0 and ACMAST.isclosed = 0 ";
            DataSet ds;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectCommand);
            }
            return ds;
        }




    }
}
