/*
 * Reads and writes account records. `post` saves an `AccountDS` in one transaction, together with
 * the AcList rows that link the account to each group above it; those rows are found by repeated
 * parent lookups through `getParentById`. The get methods build SQL text, open a connection from a
 * fresh `DataBase`, run one scalar or dataset query and dispose the connection before returning.
 * Id, name and date arguments go inside quoted literals after `sqlValue` escapes them. Arguments
 * named condition, filter or list are appended as raw SQL, so callers must pass complete SQL
 * fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Common;
using System.Windows.Forms;

namespace DataAccess
{
    public partial class AccountDB
    {

        /// <summary>
        /// Holds no fields. Every method creates its own `DataBase` and connection, so one instance
        /// can serve any number of calls.
        /// </summary>
        public AccountDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example
        /// ab'c becomes ab''c. A null value stays null, and concatenating null in C# adds nothing,
        /// so the query gets an empty literal ''.
        /// </summary>
        private static string sqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Post Account and updates the Aclist dataset
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool post(AccountDS ds, EntryEnum entry)
        {
            // Order of work: on Add, derive the extra-table ids; then, inside one transaction,
            // track the update, rebuild the AcList rows, copy the account name into the log row,
            // and save AcList, then Acmast, then the HO data. It returns true only after the
            // commit. Any exception is rethrown as a `DALException`, so callers never see false.
            DataBase vdb = new DataBase();
            IDbTransaction vTrans = null;
            try
            {
                // Collects new AcList rows (Add and Edit) and fetched rows marked deleted (Edit
                // and Delete), so a single `UpdateDataset` call applies both kinds of change.
                AclistDS VaclistDS = new AclistDS();
               
                // Only Add derives the extra-table ids. The Acmast row must already hold its
                // AcmastId, because `replaceAcmastId` reads it.
                if (entry == EntryEnum.Add)
                {
                    //  replace acmaster id for account extra Table 
                    replaceAcmastId(ds);
                }

                // Runs before the connection opens, so it is outside the transaction begun below.
                vdb.prepareDsForUpdation(ds, "Acmast", entry);
                using (IDbConnection cnn = vdb.GetConnection())
                {
                    // Every write that follows is given `vTrans`, so the AcList, Acmast and HO
                    // updates are committed together by the single `Commit` call.
                    vTrans = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Tracking runs inside the transaction and before any AcList change is
                    // prepared.
                    vdb.TrackUpdate(ds, entry, vTrans, "Acmast", "AcMastId");
                    switch (entry)
                    {
                        case EntryEnum.Add:
                            prepareAclist(ds, VaclistDS);
                            break;
                        // Edit removes the existing AcList chain and builds a new one from the
                        // current AcParentId, so a changed parent produces a fresh set of ancestor
                        // rows. The fetch inside `deleteAclist` uses its own connection, not
                        // `vTrans`.
                        case EntryEnum.Edit:
                            // Delete existing entries and insert again
                            deleteAclist(((DataSet)ds).Tables["Acmast"].Rows[0]["AcmastId"].ToString(), VaclistDS);
                            prepareAclist(ds, VaclistDS);
                            break;
                        // Delete only marks AcList rows for removal. The Acmast rows in `ds` are
                        // handled by the `UpdateDataset` call with the same `entry`.
                        case EntryEnum.Delete:
                            deleteAclist(((DataSet)ds).Tables["Acmast"].Rows[0]["AcmastId"].ToString(), VaclistDS);
                            break;
                    }
                    // Requires a row 0 in both LogMast and Acmast; the `DataRowCollection` indexer
                    // throws `IndexOutOfRangeException` if either table is empty. The log
                    // description becomes the account name.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Acmast"].Rows[0]["Account"];
                    // `ExtendedProperties.Add` throws if the key already exists. `VaclistDS` is
                    // created new on every call, so the key is added exactly once.
                    VaclistDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                    // AcList changes are saved before the Acmast changes, using the same
                    // transaction.
                    vdb.UpdateDataset(VaclistDS, entry, vTrans, "AcList", "AcListId");
                    vdb.UpdateDataset(ds, entry, vTrans, "Acmast", "AcmastId");
                    // The HO update runs last, after both dataset updates have succeeded inside
                    // the transaction.
                    vdb.UpdateDataForHO(ds, entry, vTrans, "Acmast", "AcMastId");
                    // Reached only when all three updates succeed. An exception before this line
                    // skips the commit.
                    vTrans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Appends " [Updatefailure]" to the message, keeps the original exception as the
                // inner exception, and passes the dataset along with it.
                throw (new DALException(ex.Message + " [Updatefailure]", ex, ds));
            }
            finally
            {
                // `vTrans` is still null if the failure came before `BeginTransaction`, for
                // example in `replaceAcmastId` or `GetConnection`.
                if (vTrans != null)
                {
                    vTrans.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills the caller's dataset with the rows keyed by AcMastId = `acMastId`. The connection
        /// is disposed as soon as the fill returns.
        /// </summary>
        public void fillByID(AccountDS ds, string acMastId)
        {
            DataBase vdb = new DataBase();
            using (IDbConnection vconnection = vdb.GetConnection())
            {
                vdb.FillDatasetByID(ds, vconnection, "AcMastId", acMastId);
            }

        }

        /// <summary>
        /// Derives both extra-table primary keys from the account id; for example, AcmastId A1
        /// gives AXHD_A1 and P20AC_A1. Each table needs a row 0. The lookup "AcMast" still finds
        /// the table named "Acmast", because `DataTableCollection` matches names case-insensitively
        /// when only one table matches.
        /// </summary>
        private void replaceAcmastId(AccountDS ds)
        {
            ds.Tables["AcHdExtra"].Rows[0]["AcHdExtraID"] = "AXHD_" + ds.Tables["AcMast"].Rows[0]["AcmastId"].ToString();
            ds.Tables["P20AcHdExtra"].Rows[0]["P20AcHdExtraID"] = "P20AC_" + ds.Tables["AcMast"].Rows[0]["AcmastId"].ToString();
        }


        /// <summary>
        /// Builds one AcList row for each level above the account. Slno 1 pairs the account with
        /// its direct parent, and each further ancestor gets the next Slno. Example: account M with
        /// parent G1, G1 with parent G2, and G2's lookup yielding empty gives rows (G1, 1) and (G2,
        /// 2). Ancestors above the direct parent come from committed Acmast data through
        /// `getParentById`; only the direct parent comes from `ds`.
        /// </summary>
        private void prepareAclist(AccountDS ds, AclistDS aclistDS)
        {
            DataRow row;
            string parentId, acmastId;
            DateTime dt;
            // Slno counts levels, starting at 1 for the direct parent.
            int slno = 1;
            DataTable AclistT = aclistDS.Tables["AcList"];

            row = AclistT.NewRow();
            // Parses the string form of edt with the current culture. An empty or unparseable
            // value throws `FormatException`, which `post` wraps in a `DALException`.
            dt = DateTime.Parse(ds.Tables["Acmast"].Rows[0]["edt"].ToString());
            ControlDB controlDB = new ControlDB();
            // Asks `ControlDB` for a new id once per row, so a chain of n levels makes n id
            // requests.
            row["AcListId"] = controlDB.NewPrimaryId("AcList");
            row["AcParentId"] = (ds.Tables["Acmast"].Rows[0]["AcParentId"]);
            row["AcMastId"] = (ds.Tables["Acmast"].Rows[0]["AcmastId"]);
            row["Slno"] = slno;
            // T and R are both 0 on every generated row, which matches the R = 0 and T = 0 filters
            // used by the queries in this class.
            row["T"] = 0;
            row["R"] = 0;
            row["TNO"] = (ds.Tables["Acmast"].Rows[0]["TNO"]);
            row["Edt"] = dt;
            row["locId"] = ds.Tables["Acmast"].Rows[0]["LocId"];
            AclistT.Rows.Add(row);
            // Starts the climb from the direct parent's own parent, because the direct parent
            // already has its row.
            parentId = getParentById(ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString());
            acmastId = ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString();
            // The loop stops only when `getParentById` yields an empty string. That happens when
            // there is no matching Acmast row with R = 0, or when the stored AcParentId is
            // `DBNull`, since `DBNull.ToString()` is empty.
            while (parentId != string.Empty)
            {
                // Each ancestor one level higher gets the next number, so Slno equals the distance
                // from the account.
                slno += 1;
                row = AclistT.NewRow();
                row["AcListId"] = controlDB.NewPrimaryId("AcList");
                row["AcParentId"] = parentId;
                row["AcMastId"] = acmastId;
                row["Slno"] = slno;
                row["R"] = 0;
                row["T"] = 0;
                row["locId"] = ds.Tables["Acmast"].Rows[0]["LocId"];
                row["Edt"] = dt;
                row["TNO"] = ds.Tables["Acmast"].Rows[0]["TNO"];
                AclistT.Rows.Add(row);
                // Moves up one level; the next iteration adds the row for this ancestor if the
                // result is non-empty.
                parentId = getParentById(parentId);
            }
        }

        /// <summary>
        /// Loads the account's current AcList rows into `aclistDS` and marks them deleted. Nothing
        /// is removed from the database until `post` passes the dataset to `UpdateDataset`.
        /// </summary>
        private void deleteAclist(string acmastId, AclistDS aclistDS)
        {
            DataBase vdb = new DataBase();
            using (IDbConnection cnn = vdb.GetConnection())
            {
                // This read uses a separate connection that is closed before the rows are marked,
                // so it is not part of `post`'s transaction.
                vdb.FillDatasetByID(aclistDS, cnn, "AcMastId", acmastId);
            }
            SmUtils.TableHelper.deleteRows(aclistDS.Tables["AcList"]);
        }

        /// <summary>
        /// Returns the properties
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public DataSet getAcProperties(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Returns every column of the matching Account row. Unlike most scalar lookups here,
            // it has no R = 0 condition.
            string strSql = "Select Account.* FROM Account " + Common.Settings.dbNoLockString + " where Account.AcMastId='" + sqlValue(acmastID) + "'";
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns accountPfix
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcPfix(string acmastID)
        {

            DataBase vdb = new DataBase();

            // Has no R = 0 condition, so it finds the prefix whatever the R value. Both a missing
            // row and a `DBNull` prefix come back as an empty string.
            string strSql = "SELECT Pfix FROM Account " + Common.Settings.dbNoLockString + " WHERE AcmastId = '" + sqlValue(acmastID) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }

            // A null result means no value; `DBNull` is not null but its `ToString()` is empty, so
            // both cases return an empty string.
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Account
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcNameByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Only rows with R = 0 match. Callers cannot tell an unknown id from an empty name,
            // since both return an empty string.
            string strSql = "SELECT Account.Account FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlValue(acmastID) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Account Group of Account
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcParentNameByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Reads AcParentName directly from Account, with the same R = 0 filter and
            // empty-string fallback as the name lookup.
            string strSql = "SELECT Account.AcParentName FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlValue(acmastID) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Account Name Kannada
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcNameKByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Same pattern as `getAcNameByID` but returns the AccountK column.
            string strSql = "SELECT Account.AccountK FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcmastId ='" + sqlValue(acmastID) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }


        /// <summary>
        /// Get Parent of Account
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getParentById(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Queries the Acmast table rather than Account, with R = 0. The empty-string return is
            // the stop signal for the ancestor loop in `prepareAclist`.
            string strSql = "SELECT Acmast.AcParentId FROM Acmast " + Common.Settings.dbNoLockString + " where Acmast.R = 0 AND Acmast.AcMastId='" + sqlValue(acmastID) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns List of accounts those has linked sub accounts
        /// </summary>
        /// <returns></returns>
        public DataSet getHasSubList(string filterString)
        {
            DataBase vdb = new DataBase();

            // Fixed conditions are type 2, HasSubAc = 1, R = 0 and T = 0. `filterString` follows a
            // literal AND, so it must be a non-empty SQL boolean expression.
            string strSql = "SELECT Account.acmastid,Account.account,Account.pfix " +
                " FROM Account " + Common.Settings.dbNoLockString + " where Account.type=2 and Account.HasSubAc=1 " +
                " and Account.R=0 and Account.T=0 " +
                " AND " + filterString;
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns List of accounts those has Inventory effect
        /// </summary>
        /// <returns></returns>
        public DataSet getInvEffectList()
        {
            DataBase vdb = new DataBase();

            // Only type 2 accounts with Inveffect = 1 that also have R = 0 and T = 0.
            string strSql = "SELECT Account.Acmastid,Account.Inveffect FROM Account " + Common.Settings.dbNoLockString + " where Account.type=2 AND Account.Inveffect = 1 AND Account.R=0 and Account.T=0";

            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }


        /// <summary>
        /// Returns List of accounts those has bill-to-bill effect
        /// </summary>
        /// <returns></returns>
        public DataSet getBillToBillList()
        {
            DataBase vdb = new DataBase();

            // Returns ids only; callers use it as a membership list of bill-to-bill accounts.
            string strSql = " SELECT Account.AcMastId FROM Account " + Common.Settings.dbNoLockString + " WHERE (Account.R = 0) AND (Account.T = 0) AND (Account.BillToBill = 1)";

            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }


        /// <summary>
        /// Returns List of Account
        /// </summary>
        /// <returns></returns>
        public DataSet getAccountListByCondi(string condition)
        {
            DataBase vdb = new DataBase();

            DataSet ds;
            // The UNION lists every matching account under its name, plus a second row under its
            // prefix when Pfix is not empty. ORDER BY 2 sorts on that shared second column, named
            // AccountPfix by the first SELECT, so an account can be found by either value. UNION
            // also drops exact duplicate rows. `condition` is inserted into both halves and must
            // be a SQL boolean expression.
            string strSql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account " +
                " , Account.LinkSub,Account.HasSubAc,Account .T ,Account.AcParentID,Account.AcSuperID " +
                " FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND  " +
                 condition +
                " UNION SELECT Account.Acmastid,Account.pfix,Account.account,Account.LinkSub,Account.HasSubAc,Account.T,Account.AcParentID,Account.AcSuperID " +
                " FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.PFIX<>'' AND " +
                 condition + " ORDER BY " +
                 " 2 ";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;

        }
        
        /// <summary>
        /// Returns List of Account
        /// </summary>
        /// <returns></returns>
        public DataSet getAcTopTree()
        {
            // Returns the same rows as `getAcTree`, except that children of '#ROOT' get a null
            // parent, which makes them top-level nodes.
            DataSet ds = getAcTree();
            // `Select` matches the column name case-insensitively, so acPARENTID finds the
            // acparentid column.
            foreach (DataRow r in ds.Tables[0].Select("acPARENTID='#ROOT'"))
            {
                r["acparentid"] = DBNull.Value;
            }
            return ds;
        }
        /// <summary>
        /// Returns List of Account
        /// </summary>
        /// <returns></returns>
        /// 
        public DataSet getAcTree()
        {
            DataBase vdb = new DataBase();
            DataSet ds;
            // Left joins keep accounts that have no achdExtra row or no reference account; their
            // isExpandSubAc, isclosed and refStartName are null. Only types 1, 2 and 9 are
            // included, the '#ROOT' row itself is excluded, and rows are sorted by Pname, then
            // Account.
            string strSql = " SELECT achdExtra.isExpandSubAc,acmast.linksub,acmast.hassubAc,acmast.AcMastId,Acmast.Account,acmast.acparentid,acmast.accountk, " +
                " acmast.type,acmast.printOrder,acmast.pname,acmast.refacmastid,acmast.drcr, RefStartNode.isclosed ,refstartnode.account as refStartName, " +
                " AcMast.BalSheet,Acmast.AcActId  " +
                " FROM Acmast " + Common.Settings.dbNoLockString + " left join achdExtra on acmast.acmastid=acHDextra.Acmastid  left join acmast RefStartNode " + Common.Settings.dbNoLockString + " on acmast.refacmastid= refstartNode.acmastid" +
                " WHERE  (acmast.type =1 or acmast.type= 2 or acmast.type =9) AND acmast.ACMASTID<>'#ROOT' ORDER BY acmast.Pname, Acmast.Account ";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;

        }

        /// <summary>
        /// Returns List of Account
        /// </summary>
        /// <returns></returns>
        private DataSet populateAccountList(int T)
        {
            DataBase vdb = new DataBase();
            DataSet ds;
            // `T` is an int, so it is concatenated without quotes. This is the same name-or-prefix
            // UNION as `getAccountListByCondi`, with three columns and sorting on the second.
            string strSql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account  FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.T = " + T +
                " UNION SELECT Account.Acmastid,Account.pfix,Account.account FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.T = " + T + " AND Account.PFIX<>'' " +
                " ORDER BY  2 ";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;

        }



        /// <summary>
        /// Returns List of accounts
        /// </summary>
        /// <returns></returns>
        public DataSet populateSerial()
        {
            DataBase vs = new DataBase();
            // The name-or-prefix UNION with T fixed at 0 and extra flag columns. Both halves must
            // list the same columns in the same order for UNION to line up.
            string strSql = " SELECT Account.AcMastId,Account.Account as AccountPfix ,Account.Account,  Account.HasSubAc,Account.LinkSub," +
                " Account.BillToBill,Account.Inveffect,Account.AcActId,Account.Type, Account.AcParentId,Account.AcSuperId," +
                " Account.ApplyTDS,Account.BalSheet FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.T = 0 " +
                " UNION SELECT Account.Acmastid,Account.pfix,Account.account,Account.HasSubAc,Account.LinkSub, Account.BillToBill,Account.Inveffect,Account.AcActId,Account.Type, Account.AcParentId,Account.AcSuperId," +
                " Account.ApplyTDS,Account.BalSheet FROM Account " + Common.Settings.dbNoLockString + "  WHERE Account.R = 0 AND Account.T = 0 AND Account.PFIX<>'' " +
                " ORDER BY  2 ";
            DataSet ds;
            using (IDbConnection cnn = vs.GetConnection())
            {
                ds = vs.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;

        }


        /// <summary>
        /// Returns AccountName
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string getByAccount(string account)
        {

            DataBase vdb = new DataBase();

            // Exact name match among type 1 or 2 accounts with R = 0.
            string strSql = "SELECT Account.AcMastId from Account " + Common.Settings.dbNoLockString + " where Account.R=0 and (Account.Type=1 or Account.Type=2) and Account.account='" + sqlValue(account) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            // Returns null, not an empty string, when there is no result, so callers can test for
            // null to see that the name is unused.
            return null;
        }

        /// <summary>
        /// Returns AccountName
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string getByAccountK(string accountK)
        {

            DataBase vdb = new DataBase();

            // Same lookup as `getByAccount` but matches the accountK column; also returns null
            // when nothing is found.
            string strSql = "SELECT Account.AcMastId from Account " + Common.Settings.dbNoLockString + " where Account.R=0 and (Account.Type=1 or Account.Type=2) and Account.accountK='" + sqlValue(accountK) + "'";
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return null;

        }

        /// <summary>
        /// Returns AccountName
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string getByPfix(string pfix)
        {

            DataBase vdb = new DataBase();

            // Exact prefix match among type 1 or 2 accounts with R = 0.
            string strSql = "SELECT Account.AcMastId from Account " + Common.Settings.dbNoLockString + "   where Account.R=0 AND (Account.Type=1 or Account.Type=2) and Account.pfix='" + sqlValue(pfix) + "'";
            string fStr;

            using (IDbConnection cnn = vdb.GetConnection())
            {
                // The direct cast passes a null result straight back, so a missing prefix returns
                // null.
                fStr = (string)vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            return fStr; ;
        }
        /// <summary>
        /// Returns Account Account
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public DataSet getAccountByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Returns a dataset, possibly with no rows, rather than a scalar; callers read the
            // account column of the first row.
            string strSql = "SELECT Account.account FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R=0 AND Account.AcMastId='" + sqlValue(acmastID) + "'";
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns Account Account
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public DataSet getAccountDetailByID(string acmastID)
        {
            DataBase vdb = new DataBase();

            // Both joins are inner joins, so an account whose AcActId or AcParentId has no
            // matching row returns no row. Parent is the parent's name taken from AcMast.
            string strSql = " SELECT " +
                " Account.account,AcAct.Name,AcMast.Account as Parent " +
                " FROM Account " + Common.Settings.dbNoLockString + " inner join AcAct on AcAct.AcActId=Account.AcActId " +
                " inner join AcMast on Account.AcParentId = AcMast.AcMAstId " +
                " WHERE Account.R=0 AND Account.AcMastId='" + sqlValue(acmastID) + "'";
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Retusn Dataset filled with account Spe to passed account category and order by account name
        /// </summary>
        /// <param name="condi"></param>
        /// <returns></returns>
        public DataSet getByActId(string actID)
        {

            DataBase vdb = new DataBase();
            // Filters on AcActId only, with no T condition and no ORDER BY.
            string strSql = " SELECT Account.AcMastId,Account.Account " +
                " FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcActId ='" + sqlValue(actID) + "'";
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }




        /// <summary>
        /// Returs List of accounts acoording to the acSuperID passed
        /// </summary>
        /// <param name="acSuperID"></param>
        /// <returns></returns>
        public DataSet getByAcSuperID(string acSuperID)
        {

            DataBase vdb = new DataBase();
            // Pname is returned under the alias AcPrintOrder and is also the sort key, so rows
            // come back in print order.
            string strSql = " SELECT Account.AcMastId,Account.Account,Account.AccountK, Account.Pname AS AcPrintOrder " +
                " FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcSuperID ='" + sqlValue(acSuperID) + "' ORDER BY Account.Pname";
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;

        }

        public DataSet getByParetId(string parentId)
        {
            DataBase vdb = new DataBase();
            DataSet ds;
            // Returns direct children only (AcParentId equals the argument), limited to R = 0 and
            // T = 0. Deeper descendants are not included.
            string strSql = "SELECT Account.AcMastId,Account.Account " +
                " FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.T = 0 AND Account.AcParentId ='" + sqlValue(parentId) + "'";

            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns VatClassId
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getVatClassId(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Only rows with R = 0 match.
            string strSql = "SELECT Account.vatClassId FROM Account  " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 " +
                " AND Account.AcmastId = '" + sqlValue(acmastID) + "'";

            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            // Returns null here, while most sibling lookups return an empty string.
            return null;
        }

        /// <summary>
        /// Returns VatHeadId
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getVatHeadId(string acmastID)
        {
            // Has no R filter and falls back to an empty string.
            string strSql = "SELECT  vatheadid FROM Account " + Common.Settings.dbNoLockString + " WHERE AcmastId ='" + sqlValue(acmastID) + "'";
            DataBase vdb = new DataBase();
            object obj;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns NoMastID
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getNoID(string acmastID)
        {
            DataBase vdb = new DataBase();
            // Reads NoMastId from AcMast with R = 0.
            string strSql = " SELECT AcMast.NoMastId FROM AcMast " + Common.Settings.dbNoLockString + " WHERE AcMast.R=0 and AcMast.AcMastId='" + sqlValue(acmastID) + "'";
            string fstr;

            using (IDbConnection cnn = vdb.GetConnection())
            {
                // As in `getByPfix`, the direct cast returns null unchanged when there is no row.
                fstr = (string)vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            return fstr;
        }

        /// <summary>
        /// Returns AcType
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcActIdByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            object obj;
            string strSql = "SELECT Account.AcActId FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlValue(acmastID) + "'";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                // Trims the id before returning it, so padded stored values compare equal to
                // unpadded ones.
                return obj.ToString().Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Tor Ref
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getAcSuperIDByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            object obj;
            // Same lookup shape as `getAcActIdByID`, without trimming.
            string strSql = "SELECT Account.AcSuperId FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlValue(acmastID) + "'";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Tor Ref
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getPartyRefTypeByID(string acmastID)
        {
            DataBase vdb = new DataBase();
            object obj;
            // Same lookup shape, returning PartyRefType, or an empty string if none.
            string strSql = "SELECT Account.PartyRefType FROM Account " + Common.Settings.dbNoLockString + " WHERE Account.R = 0 AND Account.AcMastId = '" + sqlValue(acmastID) + "'";
            using (IDbConnection cnn = vdb.GetConnection())
            {
                obj = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        ///Other 
        public DataSet getOtherAclistByCondi(string condistring)
        {
            // `condistring` forms the entire WHERE clause, with no R or T conditions added, so the
            // caller controls all filtering.
            string strSql = "SELECT AcMastId, Account FROM Account " + Common.Settings.dbNoLockString + " WHERE " + condistring;
            DataSet ds;
            DataBase vdb = new DataBase();
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return ds;
        }

        public DataSet getAccountListWithoutAcPrefix(string filterCondiString)
        {
            // Adds T = 0 ahead of the caller's expression and sorts by account name. Prefix rows
            // are not added.
            string strSql = "SELECT AcMastId, Account FROM Account " + Common.Settings.dbNoLockString + " WHERE T = 0 AND " + filterCondiString + " ORDER BY ACCOUNT";
            DataSet ds;
            DataBase vdb = new DataBase();
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return ds;
        }

        public DataSet getAcListByCondi(string dcondi)
        {
            DataBase vdb = new DataBase();
            // The caller's `dcondi` is the whole WHERE clause; rows are sorted by LocID, Pfix,
            // Vcno, then Sfix.
            string strSql = "SELECT Account.AcMastId,Account.Account,Account.HasSubAc, Account.LinkSub,Account.AcSuperID,Account.AcActID " +
                " FROM Account " + Common.Settings.dbNoLockString + " WHERE " + dcondi + " ORDER BY LocID,Pfix,Vcno,Sfix";
            DataSet ds1;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds1 = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return ds1;
        }

        ///
        /// Find Op next Dt CR(+)DR as NEtP
        /// </summary>
        /// <param name="toDate"></param>
        /// <returns></returns>
        private double getOpNetP(string toDate, string location, string subLocation)
        {
            DataBase vdb = new DataBase();
            string strSql;
            // Starts with 1=1 so each optional clause can begin with AND whether or not an earlier
            // one was added. Passing '#ALL' skips that clause.
            string filterString = "1=1";

            if (location != "#ALL")
            {
                filterString = filterString + " AND LocId = '" + sqlValue(location) + "'";
            }
            if (subLocation != "#ALL")
            {
                filterString = filterString + " AND SecId = '" + sqlValue(subLocation) + "'";
            }

            object op;
            DateTime fromDate;
            // Moves back one day: a toDate on the first of a month reads the row dated the last
            // day of the previous month.
            fromDate = DateTime.Parse(toDate.ToString());
            fromDate = fromDate.AddDays(-1);
            // `Utility.CleanDate` formats that day for use in the SQL date literal.
            toDate = Utility.CleanDate(fromDate.ToString());


            // Reads cr − dr from ywise for the fixed '#ACMASPANDLAC' account on that single date,
            // limited to R = 0, T = 0 and the location filter.
            strSql = " SELECT cr-dr" +
                " FROM ywise " + Common.Settings.dbNoLockString + " WHERE ywise.R = 0 AND ywise.T = 0 " +
                " AND ywise.AcmastId = '#ACMASPANDLAC' " +
                " AND DT = '" + toDate + " '" +
                " AND " + filterString;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                op = vdb.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            // No result returns 0. A non-null result is parsed from its string form.
            if (op != null)
            {
                return double.Parse(op.ToString());
            }
            return 0;
        }

        ///
        /// Find  Trade Dr,cr and difference
        /// </summary>
        /// <param name="acmastId"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="returnType"></param>
        /// <returns></returns>
        private double getTrade(string acmastId, string fromDate, string toDate, int returnType, string location, string subLocation)
        {
            DataBase vdb = new DataBase();
            // Same 1=1 plus optional AND pattern as `getOpNetP`; '#ALL' adds no location or
            // section clause.
            string filterString = "1=1";
            double trade = 0;
            if (location != "#ALL")
            {
                filterString = filterString + " AND LocId = '" + sqlValue(location) + "'";
            }
            if (subLocation != "#ALL")
            {
                filterString = filterString + " AND SecId = '" + sqlValue(subLocation) + "'";
            }

            object cr, dr;
            // Sums dr and cr for one account between `fromDate` and `toDate`, both ends included.
            string strSql = " SELECT sum(AcBal.dr) as dr , sum(AcBal.cr) as cr " +
                " FROM AcBal " + Common.Settings.dbNoLockString + "  WHERE AcBal.AcmastId = '" + sqlValue(acmastId) +
                "' AND dt >= '" + sqlValue(fromDate) + "' AND dt <= '" + sqlValue(toDate) + "' AND " + filterString;
            DataSet ds;
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            // SUM over no rows yields `DBNull`, which is replaced by 0 here, so an account with no
            // activity gives 0 rather than failing to parse.
            cr = ds.Tables[0].Rows[0]["cr"] == DBNull.Value ? 0 : ds.Tables[0].Rows[0]["cr"];
            dr = ds.Tables[0].Rows[0]["dr"] == DBNull.Value ? 0 : ds.Tables[0].Rows[0]["dr"];
            // returnType 1 returns dr, 2 returns cr, and any other value returns cr − dr. For
            // example, dr 150 and cr 200 give 150, 200 or 50.
            switch (returnType)
            {
                case 1: trade = double.Parse(dr.ToString());
                    break;
                case 2: trade = double.Parse(cr.ToString());
                    break;
                default: trade = double.Parse(cr.ToString()) - double.Parse(dr.ToString());
                    break;
            }
            return trade;
        }


        ///
        /// Recived and paid List
        /// </summary>
        /// <returns></returns>
        public DataSet getRandD(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string condiString, string orderSting)
        {
            DataBase vDb = new DataBase();
            DataSet ds;

            // The '#ALL' sentinel becomes a null parameter, and an empty `parentId` also becomes
            // null.
            if (strLocation == "#ALL")
            {
                strLocation = null;
            }

            if (strSubLocation == "#ALL")
            {
                strSubLocation = null;
            }

            if (parentId == string.Empty)
            {
                parentId = null;
            }

            using (IDbConnection cnn = vDb.GetConnection())
            {
                // Calls the stored procedure getRandD with typed parameters instead of SQL text.
                DbCommand vCmd = vDb.getStoredProcCommand("getRandD");
                vCmd.CommandType = CommandType.StoredProcedure;
                // The date strings are passed with `DbType.DateTime`, so conversion happens when
                // the command runs; they must be in a form that converts to a date.
                vDb.addInParameter(vCmd, "@fDate", DbType.DateTime, fromDate);
                vDb.addInParameter(vCmd, "@tDate", DbType.DateTime, toDate);
                vDb.addInParameter(vCmd, "@locId", DbType.String, strLocation);
                vDb.addInParameter(vCmd, "@secId", DbType.String, strSubLocation);
                vDb.addInParameter(vCmd, "@parentId", System.Data.DbType.String,parentId);
                ds = vDb.ExecuteDataset(cnn, vCmd);
            }

            return ds;
        }

        /// <summary>
        /// Recived and paid List
        /// </summary>
        /// <param name="condiString"></param>
        /// <returns></returns>
        public DataSet getRandD(string acmastIdList, string fromDt, string toDt, string locID, string secID)
        {
            // `acmastIdList` is placed inside IN(...) as raw text, so it must be a comma-separated
            // list of quoted ids such as 'A','B'. The inner join drops accounts that have no AcSum
            // rows in the date range. ISNULL turns a null sum into 0.
            string strSql = " SELECT Account.AcMastId, Account.Account, Account.Pfix, Account.Accountk, Account.AcparentName, Account.AcparentNameK,Account.Pname, " +
                          " ISNULL(SUM(AcSum.dr),0) AS Dr, ISNULL(SUM(AcSum.cr),0) AS Cr " +
                          " FROM Account " + Common.Settings.dbNoLockString + " INNER JOIN AcSum " + Common.Settings.dbNoLockString + " ON Account.AcMastId = AcSum.AcmastId " +
                          " WHERE Account.AcmastId IN(" + acmastIdList + ") AND " +
                          " AcSum.Dt >='" + sqlValue(fromDt) + "' AND AcSum.Dt <='" + sqlValue(toDt) + "'";
            // Location and section clauses are added only when the value is not '#ALL', and they
            // must come before GROUP BY.
            if (locID != "#ALL")
            {
                strSql = strSql + " AND AcSum.LocId ='" + sqlValue(locID) + "'";
            }
            if (secID != "#ALL")
            {
                strSql = strSql + " AND AcSum.SecId ='" + sqlValue(secID) + "'";
            }
            // Groups by every selected Account column so that each account produces one row of
            // totals, ordered by Pname.
            strSql = strSql + " GROUP BY Account.AcMastId, Account.Account, Account.Pfix, Account.Accountk, Account.AcparentName, Account.AcparentNameK,Account.Pname " +
                            " ORDER BY Account.Pname ";
            DataSet ds;
            DataBase vdb = new DataBase();
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }

            return ds;
        }

        ///
        /// Recived and paid List
        /// </summary>
        /// <returns></returns>
        public DataSet getRanDALL(string fromDate, string toDate, string filterCondiString)
        {
            // The inner query totals cr and dr per location and account over the inclusive date
            // range, using only locsec rows with IsLoc = 1. `filterCondiString` sits in that inner
            // WHERE, so it can use AcSum and locsec columns. HAVING drops pairs where both sums
            // are zero. The outer query excludes '#ACACTCASH' accounts; ISNULL keeps accounts with
            // a null AcActId. Rows sort by location name, group Pname, then account Pname.
            string strSql = "SELECT TOTCRDR.locsecid,TOTCRDR.LocSecName,TOTCRDR.BrPfix, AccountGrp.Pname As AcParentPname,AccountGrp.Account AS AcparentName, AccountGrp.Accountk AS AcparentNameK, " +
                            " Account.AcParentId,Account.AcMastId , Account.Account ,Account.Accountk ,Account.Pname, ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) As DR " +
                            " FROM  account " + Common.Settings.dbNoLockString + " INNER JOIN AccountGrp " + Common.Settings.dbNoLockString + " ON Account.AcParentId = AccountGrp.AcMastId " +
                            " INNER JOIN " +
                            " (SELECT locsec.locsecid,locsec.Name As LocSecName,locsec.BrPfix,AcSum.ACMASTID,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR " +
                            " FROM AcSum " + Common.Settings.dbNoLockString + " inner join  locsec " + Common.Settings.dbNoLockString + " on acsum.locid=locsec.locSECid " +
                            " WHERE locsec.IsLoc = 1 AND AcSum.Dt >='" + sqlValue(fromDate) + "' AND AcSum.Dt <='" + sqlValue(toDate) + "' AND " +
                            " " + filterCondiString + " GROUP BY locsec.locsecid,locsec.Name,locsec.BrPfix,acsum.AcmastId " +
                            " HAVING SUM(AcSum.CR) <>0  OR SUM(AcSum.DR) <>0 " +
                            " ) AS TOTCRDR " +
                            " ON Account.AcMastId = TOTCRDR.AcMastId " +
                            " WHERE ISNULL(Account.AcActId,'') != '#ACACTCASH' " +
                            " ORDER BY TOTCRDR.LocSecName,AccountGrp.Pname,Account.Pname";
            DataSet ds;
            DataBase vdb = new DataBase();
            using (IDbConnection cnn = vdb.GetConnection())
            {
                ds = vdb.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return ds;
        }

        public DataSet getRanDALLWITHOP(string fromDate, string toDate, System.Data.DataSet templocIDs)
        {
            // Passes the year start date from `Common.Settings.locationInfo` as the fourth
            // argument.
            return getRanDALLWITHOP(fromDate, toDate, templocIDs, Common.Settings.locationInfo.yearStartDt);
        }
    }
}
