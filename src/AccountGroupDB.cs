/*
 * Reads and maintains account groups in Acmast/AccountGrp and their ancestor links in AcList. post
 * saves an added or edited group inside one ReadCommitted transaction. On edit, it rebuilds AcList
 * links if the parent changed and snapshots the stored values with getByID before writing the
 * group row. It then compares the snapshot with the new values and pushes changed
 * RefAcmastId/BalSheet/DrCr, AcActId or AcSuperId down to the descendants found by
 * getChildGroupTreeList. Changed rows are gathered through fillDSForHO and written for the head
 * office once, after all cascades. Lookup methods use a fresh DataBase and connection per call and
 * escape ids with sqlLiteral, while some take raw condition text.
 */
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
namespace DataAccess
{
    /// <summary>
    /// The class keeps no state between calls; each method creates its own DataBase helper.
    /// </summary>
    public  class AccountGroupDB
    {
        public AccountGroupDB()
        {
        }

        /// <summary>
        /// Returns true only after Commit. Any exception is rethrown as a DALException, with "
        /// [Updatefailure]" appended to its message and ds attached. The finally block disposes the
        /// transaction whether or not it committed, so anything failing before Commit leaves the
        /// work uncommitted.
        /// </summary>
        public bool post(AccountGroupDS ds, EntryEnum entry)
        {
            string strParentRefAcMastIdBeforeUpdation = string.Empty;
            string strSuperIdBeforeUpdation = string.Empty;
            string strParentIdBeforeUpdation = string.Empty;
            string strAccActIdBeforeUpdation = string.Empty;
            int intBalSheetBeforeUpdation = 0;
            int intDrCrBeforeUpdation = 0;
            string strParentRefAcMastId = string.Empty;
            string strAcMastId = string.Empty;
            string strAccActId = string.Empty;
            string strParentId = string.Empty;
            string strSuperId = string.Empty;
            int intBalSheet = 0;
            int intDrCr = 0;
            string strEDt = string.Empty;
            DataSet dataForHoDS = new DataSet();

            DataBase dataBase = new DataBase();
            IDbTransaction transaction = null;
            try
            {
                AclistDS aclistDS = new AclistDS();

                // Only a new group is given a fresh TNo from TranDB.getTranNo, written into the
                // first Acmast row.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(ds);
                }


                dataBase.prepareDsForUpdation(ds, "Acmast", entry);

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // TrackUpdate runs inside the transaction, before any row is written.
                    dataBase.TrackUpdate(ds, entry, transaction, "Acmast", "AcMastId");

                    if (entry == EntryEnum.Edit)
                    {
                        // updateAcList runs its deletes at once but only queues new AcList rows in
                        // aclistDS. The two calls below write those rows within the same
                        // transaction.
                        updateAcList(ds, aclistDS, transaction);
                        aclistDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                        dataBase.UpdateDataset(aclistDS, entry, transaction, "AcList", "aclistId");
                        dataBase.UpdateDataForHO(aclistDS, entry, transaction, "AcList", "aclistId");


                        //variables declared for condition checking
                        DataSet acByIdDS = getByID(ds.Tables[0].Rows[0]["AcmastId"].ToString());

                        // These are stored values read before the Acmast row is written, so they
                        // can be compared with the new ones. int.Parse throws on an empty BalSheet
                        // or DrCr, which aborts the post through the catch block.
                        strParentRefAcMastIdBeforeUpdation = acByIdDS.Tables[0].Rows[0]["RefAcmastId"].ToString();
                        strSuperIdBeforeUpdation = acByIdDS.Tables[0].Rows[0]["AcSuperId"].ToString();
                        strParentIdBeforeUpdation = acByIdDS.Tables[0].Rows[0]["AcParentId"].ToString();
                        strAccActIdBeforeUpdation = acByIdDS.Tables[0].Rows[0]["AcActId"].ToString();
                        intBalSheetBeforeUpdation = int.Parse(acByIdDS.Tables[0].Rows[0]["BalSheet"].ToString());
                        intDrCrBeforeUpdation = int.Parse(acByIdDS.Tables[0].Rows[0]["DrCr"].ToString());

                        strParentRefAcMastId = ds.Tables["Acmast"].Rows[0]["RefAcmastId"].ToString();
                        strAcMastId = ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString();
                        strAccActId = ds.Tables["Acmast"].Rows[0]["AcActId"].ToString();
                        strParentId = ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString();
                        strSuperId = ds.Tables["Acmast"].Rows[0]["AcSuperId"].ToString();
                        intBalSheet = int.Parse(ds.Tables["Acmast"].Rows[0]["BalSheet"].ToString());
                        intDrCr = int.Parse(ds.Tables["Acmast"].Rows[0]["DrCr"].ToString());
                        // EDt is normalised once and reused as the EDt of every cascaded row
                        // update below.
                        strEDt = Utility.CleanDateTime(ds.Tables["Acmast"].Rows[0]["EDt"].ToString());
                    }
                    // ds must carry a LogMast table with at least one row; its LogDesc receives
                    // the group's account name.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Acmast"].Rows[0]["Account"];

                    dataBase.UpdateDataset(ds, entry, transaction, "Acmast", "AcmastId");
                    dataBase.UpdateDataForHO(ds, entry, transaction, "Acmast", "AcmastId");

                    if (entry == EntryEnum.Edit)
                    {
                        string strSql;
                        // A change in any of RefAcmastId, BalSheet or DrCr rewrites all three
                        // values on every descendant group. The "1=1" filter lets the whole
                        // subtree through.
                        if (!strParentRefAcMastIdBeforeUpdation.Equals(strParentRefAcMastId) ||
                                !intBalSheetBeforeUpdation.Equals(intBalSheet) ||
                                !intDrCrBeforeUpdation.Equals(intDrCr))
                        {
                            // Each descendant is updated with its own statement inside the
                            // transaction.
                            foreach (DataRow dr in getChildGroupTreeList(strAcMastId, dataBase, transaction, "1=1").Tables[0].Rows)
                            {
                                //update
                                strSql = "UPDATE ACMAST SET REFACMASTID ='" + sqlLiteral(strParentRefAcMastId) + "', BALSHEET = " + intBalSheet +
                                        ", DRCR = " + intDrCr + ", EDt='" + sqlLiteral(strEDt) + "' WHERE AcmastId ='" + sqlLiteral(dr["AcmastId"].ToString()) + "'";
                                dataBase.ExecuteNonQuery(transaction, CommandType.Text, strSql);
                            }

                            // fillDSForHO can run up to three times in one post, adding to the
                            // same dataForHoDS.
                            fillDSForHO(dataForHoDS, "AcMast", strEDt, transaction);
                        }

                        if (!strAccActIdBeforeUpdation.Equals(strAccActId))
                        {

                            // Only descendants whose AcActId still equals the old value are
                            // updated, and an empty old value matches NULL. For example, with an
                            // old value of "A1" and a new one of "A2", a child holding "B7" is
                            // skipped. The filter also applies at every level of the recursion, so
                            // that child's subtree is not visited at all.
                            string additionalCondition = "AcActId = '" + sqlLiteral(strAccActIdBeforeUpdation) + "'";
                            if (string.IsNullOrEmpty(strAccActIdBeforeUpdation))
                            {
                                additionalCondition = "AcActId IS NULL";
                            }

                            foreach (DataRow dr in getChildGroupTreeList(strAcMastId, dataBase, transaction, additionalCondition).Tables[0].Rows)
                            {
                                //update
                                strSql = "UPDATE ACMAST SET ACACTID ='" + sqlLiteral(strAccActId) + "', EDt='" + sqlLiteral(strEDt) + "' WHERE AcmastId ='" + sqlLiteral(dr["AcmastId"].ToString()) + "'";
                                dataBase.ExecuteNonQuery(transaction, CommandType.Text, strSql);
                            }

                            fillDSForHO(dataForHoDS, "AcMast", strEDt, transaction);
                        }
                        if (!strSuperIdBeforeUpdation.Equals(strSuperId))
                        {

                            // Uses the same matching rule as AcActId: only descendants still
                            // holding the old AcSuperId, or NULL when it was empty, are changed.
                            string additionalCondition = "AcSuperId ='" + sqlLiteral(strSuperIdBeforeUpdation) + "'";
                            if (string.IsNullOrEmpty(strSuperIdBeforeUpdation))
                            {
                                additionalCondition = "AcSuperId IS NULL";
                            }

                            foreach (DataRow dr in getChildGroupTreeList(strAcMastId, dataBase, transaction, additionalCondition).Tables[0].Rows)
                            {
                                //update
                                strSql = "UPDATE ACMAST SET ACSUPERID ='" + sqlLiteral(strSuperId) + "', EDt='" + sqlLiteral(strEDt) + "' WHERE AcmastId ='" + sqlLiteral(dr["AcmastId"].ToString()) + "'";
                                dataBase.ExecuteNonQuery(transaction, CommandType.Text, strSql);
                            }

                            fillDSForHO(dataForHoDS, "AcMast", strEDt, transaction);
                        }


                        // Writes the collected rows once, after all three cascades have run.
                        dataBase.UpdateDataForHO(dataForHoDS, entry, transaction, "AcMast", "AcMastId");

                    }
                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Passes the open transaction through to VPN_HelperDB.fillDSForHO.
        /// </summary>
        private void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            VPN_HelperDB vpnHelperDB = new VPN_HelperDB();
            vpnHelperDB.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
        }

        /// <summary>
        /// Uses the same quote doubling as AccountDB.sqlLiteral; null stays null.
        /// </summary>
        private static string sqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }





        private void replanceTranNo(AccountGroupDS ds)
        {
            string tranNo = TranDB.getTranNo();
            ds.Tables["Acmast"].Rows[0]["TNo"] = tranNo;
        }

        /// <summary>
        /// Fills ds with the row matching acMastId on the AcMastId key, using its own connection.
        /// </summary>
        public void fillByID(AccountGroupDS ds, string acMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, connection, "AcMastId", acMastId);
            }
        }
        /// <summary>
        /// Runs only when the parent has changed. For each AcList row whose AcParentId is the
        /// edited group, it deletes that row's AcMastId links to the old parent and to every
        /// ancestor above it. It then queues new links to the new parent and each of its ancestors.
        /// For example, a row with Slno 2 under a new parent P, whose parent is Q with no parent
        /// above, gets (P, 3) and (Q, 4).
        /// </summary>
        private void updateAcList(AccountGroupDS ds, AclistDS aclistDS, IDbTransaction tran)
        {
            DataBase dataBase = new DataBase();
            DataSet dsAcList;
            // getParentById reads on its own connection, outside tran, and is compared with the
            // new AcParentId in ds.
            string parentIdBeforeChange = getParentById(ds.Tables["Acmast"].Rows[0]["AcmastId"].ToString());
            if (parentIdBeforeChange == ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString())//parentid not changed,no updation in aclist
            {
                return;
            }
            string strAcmastId = ds.Tables["Acmast"].Rows[0]["AcMastId"].ToString();

            string sqlCommandAc = " SELECT AcList.AcParentId,AcList.AcMastId,AcList.Slno FROM Aclist " + Settings.dbNoLockString + "  WHERE  AcList.AcParentId = '" + sqlLiteral(strAcmastId) + "'";
            string strAcmastId2;
            string sqlCommand;
            int intSlNo;
            DataTable acListTable = aclistDS.Tables["AcList"];
            dsAcList = dataBase.ExecuteDataset(tran, CommandType.Text, sqlCommandAc);
            for (int i = 0; i < dsAcList.Tables[0].Rows.Count; i++)
            {
                strAcmastId2 = dsAcList.Tables[0].Rows[i]["AcmastId"].ToString();
                // Each walk starts again from the old parent for every listed AcMastId. It climbs
                // with getParentById until an empty result marks the top of the tree.
                strAcmastId = parentIdBeforeChange;
                while (strAcmastId != string.Empty)
                {
                    sqlCommand = "DELETE FROM aclist WHERE aclist.AcParentId ='" + sqlLiteral(strAcmastId) + "' AND aclist.AcMastId ='" + sqlLiteral(strAcmastId2) + "'";
                    strAcmastId = getParentById(strAcmastId);
                    dataBase.ExecuteNonQuery(tran, CommandType.Text, sqlCommand);
                }
            }
            for (int i = 0; i < dsAcList.Tables[0].Rows.Count; i++)
            {
                strAcmastId = ds.Tables["Acmast"].Rows[0]["AcParentId"].ToString();
                strAcmastId2 = dsAcList.Tables[0].Rows[i]["AcmastId"].ToString();
                // Slno is raised by one before each level is added, so the levels above the direct
                // parent get increasing numbers.
                intSlNo = Convert.ToInt32(dsAcList.Tables[0].Rows[i]["Slno"]);
                while (strAcmastId != string.Empty)
                {
                    intSlNo = intSlNo + 1;
                    DataRow drAclist = acListTable.NewRow();
                    ControlDB controlDB = new ControlDB();
                    // Each queued row gets its own key from ControlDB.NewPrimaryId("AcList").
                    drAclist["AcListId"] = controlDB.NewPrimaryId("AcList");
                    drAclist["AcParentId"] = strAcmastId;
                    drAclist["AcMastId"] = strAcmastId2;
                    drAclist["Slno"] = intSlNo;
                    drAclist["R"] = 0;
                    drAclist["T"] = 0;
                    // Edt, TNO and LocId are copied from the edited group's row.
                    drAclist["Edt"] = ds.Tables["Acmast"].Rows[0]["Edt"];
                    drAclist["TNO"] = ds.Tables["Acmast"].Rows[0]["TNO"];
                    drAclist["LocId"] = ds.Tables["Acmast"].Rows[0]["LocId"];
                    acListTable.Rows.Add(drAclist);
                    strAcmastId = getParentById(strAcmastId);
                }
            }
        }

        /// <summary>
        /// Returns a new single-column AcmastId table listing descendants depth first, with each
        /// child followed by its subtree. For example, if A has children B and C and B has child D,
        /// the rows are B, D, C. Direct children need T = 0 and Type 1 or 2, while deeper levels
        /// also need R = 0. additonalFilterString is ANDed in as raw SQL at every level.
        /// </summary>
        public DataSet getChildGroupTreeList(string acMastId, DataBase dataBase, IDbTransaction tran, string additonalFilterString)
        {
            //** Get child list based on AcParentId , AcSuperId , AcActId **//
            string sqlCommand = "SELECT AcMastId " +
                                "FROM Acmast " + Settings.dbNoLockString + " " +
                                "WHERE T = 0 " +
                                "AND  (AcMast.Type = 1 OR AcMast.Type = 2) AND AcParentId ='" + sqlLiteral(acMastId) + "' AND " + additonalFilterString;



            DataSet returnDs = new DataSet();
            // Without a transaction the query opens its own connection; with one, it runs inside
            // the caller's transaction and sees its uncommitted updates.
            if (tran == null)
            {
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    returnDs = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                }
            }
            else
            {
                returnDs = dataBase.ExecuteDataset(tran, CommandType.Text, sqlCommand);
            }

            // A fresh table is built so callers receive only AcmastId values, not the query's own
            // table.
            DataSet allchildList = new DataSet();
            DataTable newtable = new DataTable();
            newtable.Columns.Add("AcmastId", typeof(System.String));

            allchildList.Tables.Add(newtable);

            foreach (DataRow dr in returnDs.Tables[0].Rows)
            {
                string acmastID = dr["AcmastId"].ToString();
                allchildList.Tables[0].Rows.Add(new object[] { acmastID });
                recursiveGetChildGroupTreeList(allchildList, acmastID, dataBase, tran, additonalFilterString);
            }
            return allchildList;
        }

        /// <summary>
        /// Appends each matching child of acmastID to outputDs, then recurses into it. An empty
        /// result ends that branch.
        /// </summary>
        private void recursiveGetChildGroupTreeList(DataSet outputDs, string acmastID, DataBase dataBase, IDbTransaction tran, string additionalFilterString)
        {
            //** Get child list based on AcParentId , AcSuperId , AcActId **//
            string sqlCommand = "SELECT AcMastId FROM ACMAST " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND   (Acmast.Type = 1 or Acmast.Type = 2) AND AcParentId ='" + sqlLiteral(acmastID) + "' AND " + additionalFilterString;


            DataSet isThisChild = new DataSet();
            if (tran == null)
            {
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    isThisChild = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                }
            }
            else
            {
                isThisChild = dataBase.ExecuteDataset(tran, CommandType.Text, sqlCommand);
            }


            if (isThisChild.Tables[0].Rows.Count == 0)
            {
                return;
            }
            foreach (DataRow dataRow in isThisChild.Tables[0].Rows)
            {
                string newAcmastID = dataRow["acmastId"].ToString();
                outputDs.Tables[0].Rows.Add(new object[] { newAcmastID });
                recursiveGetChildGroupTreeList(outputDs, newAcmastID, dataBase, tran, additionalFilterString);
            }
        }

        /// <summary>
        /// post reads Tables[0].Rows[0] from this result, so an id with no AccountGrp row makes
        /// that edit fail.
        /// </summary>
        public DataSet getByID(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = " SELECT AccountGrp.BalSheet,AccountGrp.AcSuperId,AccountGrp.AcActId, AccountGrp.HasSubAc,AccountGrp.LinkSub,AccountGrp.Account,AccountGrp.drcr, AccountGrp.AcParentid,AccountGrp.RefAcmastId " +
                                " FROM AccountGrp " + Settings.dbNoLockString + " WHERE AccountGrp.AcMastId = '" + sqlLiteral(acmastID) + "'";
            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }

        /// <summary>
        /// Lists groups with T = 0 by name; unlike the condition queries, R is not filtered.
        /// </summary>
        public DataSet getGroupList()
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.acmastid,AccountGrp.account " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.T = 0 " +
                                "ORDER BY AccountGrp.account";
            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }

        /// <summary>
        /// condition is inserted as raw SQL after R = 0, so the caller must supply a complete
        /// condition. The T column is returned alongside id and name.
        /// </summary>
        public DataSet getGroupListByCondi(string condition)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.acmastid,AccountGrp.account,T  " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.R=0 AND " + condition + " " +
                                "ORDER BY AccountGrp.account";
            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }
        /// <summary>
        /// The scalar is cast to string, so no matching name returns null rather than an empty
        /// string.
        /// </summary>
        public string getByAccountGrp(string accountGrp)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.AcMastId " +
                                "FROM AccountGrp " + Settings.dbNoLockString +
                                " WHERE AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.account = '" + sqlLiteral(accountGrp) + "'";
            string returnString;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnString = (string)dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommand);
                return returnString;

            }
        }
        /// <summary>
        /// dcondi is appended as raw SQL. Rows with T equal to 0 or 1 are both included.
        /// </summary>
        public DataSet getByCondi(string dcondi)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.acmastid,AccountGrp.account " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.R=0 AND (AccountGrp.T=0 or AccountGrp.T=1)  AND " + dcondi.ToString();


            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }
        /// <summary>
        /// Returns an empty string both when no row exists and when AcParentId is DB null.
        /// updateAcList relies on this to stop climbing the tree.
        /// </summary>
        public string getParentById(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.AcParentId  " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.AcMastId='" + sqlLiteral(acmastID) + "'";
            object temp;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                temp = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommand);
                if (temp != null)
                {
                    string returnString = temp == System.DBNull.Value ? string.Empty : temp.ToString();
                    return returnString;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses the same empty-string rule as getParentById, applied to RefAcmastId.
        /// </summary>
        public string getRefAcmastID(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.RefAcmastId " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.AcMastId='" + sqlLiteral(acmastID) + "'";
            object temp;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                temp = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommand);
                if (temp != null)
                {
                    string returnString = temp == System.DBNull.Value ? string.Empty : temp.ToString();
                    return returnString;
                }
                return string.Empty;
            }
        }
        public DataSet  getentityproperty(string acmastID)
        {
            DataBase dataBase = new DataBase();
            DataSet entityproperty;
            // Only rows with R = 0 are returned, so an id failing that test yields an empty table.
            string sqlCommand = "SELECT AccountGrp.BalSheet, AccountGrp.AcSuperId, AccountGrp.AcActId, AccountGrp.AcParentId,AccountGrp.HasSubAc,AccountGrp.LinkSub,AccountGrp.NoMastId  " +
                                " FROM AccountGrp " + Settings.dbNoLockString + " WHERE (R = 0) AND AccountGrp.AcmastId='" + sqlLiteral(acmastID) + "'";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                entityproperty=dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return entityproperty;
            }
        }


        /// <summary>
        /// Only rows with R = 0 are considered. Both no row and a DB null name return an empty
        /// string.
        /// </summary>
        public string getAcGroupNameByID(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommands = "SELECT AccountGrp.Account " +
                                 "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                 " WHERE AccountGrp.R = 0  AND AccountGrp.AcmastId ='" + sqlLiteral(acmastID) + "'";
            object temp;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                temp = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommands);
                if (temp != null)
                {
                    string returnstring = temp.ToString();
                    return returnstring;
                }
                return string.Empty;

            }
        }
        /// <summary>
        /// Uses the same lookup as getAcGroupNameByID, but reads the AccountK column.
        /// </summary>
        public string getAcGroupNameKByID(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommands = "SELECT AccountGrp.AccountK " +
                                 "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                 " WHERE AccountGrp.R = 0  AND AccountGrp.AcmastId ='" + sqlLiteral(acmastID) + "'";
            object temp;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                temp = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommands);
                if (temp != null)
                {
                    string returnstring = temp.ToString();
                    return returnstring;
                }
                return string.Empty;

            }
        }
        /// <summary>
        /// Lists AcMastIds linked under acparentID in AcList, keeping only rows with R and T 0.
        /// </summary>
        public DataSet getAcListByParentID(string acparentID)
        {
            string sqlCommands = "SELECT  AcMastId FROM AcList " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AcParentId = '" + sqlLiteral(acparentID) + "'";
            DataBase dataBase = new DataBase();
            DataSet dsreturn;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                dsreturn = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommands);
                return dsreturn;

            }
        }

        /// <summary>
        /// A super group is a row whose AcMastID equals its own AcSuperID. Only those with R and T
        /// 0 are listed.
        /// </summary>
        public DataSet getAcSuperList()
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.AcSuperID,AccountGrp.Account " +
                                " FROM AccountGrp " + Settings.dbNoLockString + " WHERE AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.AcMastID=AccountGrp.AcSuperID";
            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }
        /// <summary>
        /// Narrows the super-group list to strParentId itself and its direct children.
        /// </summary>
        public DataSet getAcSuperListByParentId(string strParentId)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.AcSuperID,AccountGrp.Account " +
                                " FROM AccountGrp " + Settings.dbNoLockString + " WHERE  (acparentid = '"+ sqlLiteral(strParentId)+"' or AcMastId = '"+ sqlLiteral(strParentId)+"') and AccountGrp.R=0 AND AccountGrp.T=0 AND AccountGrp.AcMastID=AccountGrp.AcSuperID";
            
            DataSet returnDataSet;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
                return returnDataSet;

            }
        }
        public string getAcSuperID(string acmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT AccountGrp.AcSuperID  " +
                                "FROM AccountGrp " + Settings.dbNoLockString + " " +
                                "WHERE AccountGrp.AcMastId='" + sqlLiteral(acmastID) + "'";
            object temp;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                // Returns empty for both no row and a DB null AcSuperID.
                temp = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommand);
                if (temp != null)
                {
                    string returnString = temp == System.DBNull.Value ? string.Empty : temp.ToString();
                    return returnString;
                }
                else
                {
                    return string.Empty;
                }
            }
        }


    }
}
