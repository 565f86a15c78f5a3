/*
 * Reads and writes accounting vouchers, where a header row in Billmast is linked by BillmastId to
 * voucher lines, BillExtra, Narration and reference tables. Saving goes through either post, which
 * joins a transaction the caller already holds, or postEntryMode, which opens, commits and
 * disposes its own. Both assign a transaction number to the first Billmast row, push it into the
 * dependent tables and hand the DataSet to DataBase for writing, so that row must exist before
 * either is called. The read methods each build one SQL string, open a fresh connection from a new
 * DataBase instance and return a DataSet or a scalar. Every method except lockAllTransactions only
 * reads.
 */
using System;
using System.Data;
using System.Windows;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so each call is independent and builds its own DataBase, and NomastDB where
    /// needed.
    /// </summary>
    public  class VoucherDB
    {
        public VoucherDB()
        {
        }

        
        /// <summary>
        /// Saves a voucher inside the caller's transaction without committing it, so the caller
        /// decides whether to commit or roll back. It returns true on success, and every failure
        /// comes out as a DALException. Billmast row 0 is the header that every step reads from.
        /// </summary>
        public bool post(VoucherDS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            NomastDB nomastDb = new NomastDB();
            try
            {

                // Update
          dataBase.TrackUpdate(ds, entry, tran, "Billmast", "BillmastId");
                // Numbering runs only when a voucher is added, so an edited voucher keeps its
                // existing BillNo.
                if (entry == EntryEnum.Add)
                {
                    // Writes the new number into the BillNo column of the header row, using Dt as
                    // the date column.
                    nomastDb.createNewTransactionNumber(ds.Tables["Billmast"].Rows[0], "BillNo", "Dt", tran, dataBase);
                    // This must follow numbering, because replaceRefNo copies the BillNo that was
                    // just assigned.
                    replaceRefNo(ds, tran, dataBase);
                }
            

                //1.1 replace tran no to othr tables
                replanceTranNoToOthers(ds);
                //1.2 validate duplicate manual nos
                if (!nomastDb.validateDuplicateTransactionManualNumber(ds.Tables["Billmast"].Rows[0], ds.Tables["Billmast"], "BillNo", "Dt", tran, dataBase))
                {
                    // The catch below wraps this as well, so the caller sees the message
                    // "Duplicate Number [Updatefailure]".
                    throw new Exception("Duplicate Number");
                }
                // The log row's description is set to the bill number before UpdateDataset runs,
                // so it is saved in the same write. LogMast needs at least one row, or this line
                // throws and the save fails.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] =ds.Tables["Billmast"].Rows[0]["BillNo"];
                //2.UdateDataSet 
                dataBase.UpdateDataset(ds, entry, tran, "Billmast", "BillmastId");
                //3. Update for HO 
                dataBase.UpdateDataForHO(ds, entry, tran, "Billmast", "BillmastId");
                // Reached only when every step succeeds. Failures throw rather than return false.
                return true;
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner one and passes the DataSet along with
                // the suffixed message.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }








        /// <summary>
        /// Saves a voucher in its own ReadCommitted transaction. The entry-mode flag is filled from
        /// entrySecurity and the DataSet is prepared for BillMast before any connection is opened.
        /// </summary>
        public bool postEntryMode(VoucherDS voucherDS, EntryEnum entry,int entrySecurity)
        {
            DataBase dbase=new DataBase();
            //1.Initial
            IDbTransaction tran=null;

            try
            {
                // Both preparation steps run outside the transaction, so an exception here ends
                // the call before any connection exists and tran is still null.
                Utility.fillEntryModeFlag(voucherDS, entrySecurity);
                dbase.prepareDsForUpdation(voucherDS, "BillMast", entry);
                using (IDbConnection conn=dbase.GetConnection())
                {
                    //2.Initialisation
                    tran=conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    //5. Serial No
                    NomastDB nomastDb = new NomastDB();
                    // Unlike post, a number is created whatever the entry value is.
                    nomastDb.createNewTransactionNumber(voucherDS.Tables["Billmast"].Rows[0], "BillNo", "Dt", tran, dbase);

                    // Here UpdateDataset gets no table or key arguments, whereas post passes
                    // Billmast and BillmastId.
                    dbase.UpdateDataset(voucherDS, entry, tran);

                    dbase.UpdateDataForHO(voucherDS, entry, tran,"BillMast","BillMastId");

                    // Commit is the last step, so an exception from numbering or either update
                    // skips it.
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, voucherDS);
            }
            finally
            {
                // tran is only non-null once BeginTransaction has succeeded. It is disposed here
                // in every case, after the using block has already disposed the connection.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }






        /// <summary>
        /// Copies the header's TNO into every live ItRefMast and LogMast row, so dependent rows
        /// carry the same number on both add and edit.
        /// </summary>
        private void replanceTranNoToOthers(VoucherDS ds)
        {
            foreach (DataRow dr in ds.Tables["ItRefMast"].Rows)
            {
                // Deleted rows are skipped because reading or writing a field of a deleted DataRow
                // throws DeletedRowInaccessibleException.
                if (dr.RowState != DataRowState.Deleted)
                {
                        dr["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
                }
            }
            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
                }
            }
        }

        /// <summary>
        /// Loads a voucher's tables into the given DataSet by matching BillmastId to billmastID.
        /// The connection is closed when the call returns.
        /// </summary>
        public void fillByID(VoucherDS ds, string billmastID)
        {
            DataBase dbase = new DataBase();
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.FillDatasetByID(ds, conn, "BillmastId", billmastID);
            }
        }



        /// <summary>
        /// After a new bill number is assigned, each AcRefMast row that a live AcRefDet row of
        /// RefType "4" points to gets that BillNo as its RefNo.
        /// </summary>
        private void replaceRefNo(VoucherDS ds, IDbTransaction tran, DataBase dataBase)
        {
            // With no detail rows there is nothing to update, so the loop is skipped.
            if (ds.Tables["AcRefdet"].Rows.Count == 0)
            {
                return;
            }
            for (int i = 0; i < ds.Tables["AcRefDet"].Rows.Count ; i++)
            {
                DataRow dr = ds.Tables["AcRefDet"].Rows[i];
                // RefType is compared as text, so any value whose ToString() is not exactly "4" is
                // left alone.
                if(dr.RowState!=DataRowState.Deleted && dr["RefType"].ToString() =="4")
                {
                    // Rows.Find looks the row up by primary key, so AcRefMast needs a primary key
                    // on AcRefMastId. An id with no matching master row is skipped.
                    DataRow mdr = ds.Tables["AcRefMast"].Rows.Find(dr["AcRefMastId"]);
                    if (mdr != null)
                    {
                        mdr["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    }
                }
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil, and null stays null. Every id and number placed between quotes
        /// in this class goes through it.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }



        public DataSet getByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            // dCondi is appended after "AND" with no quoting, so it must be a complete SQL
            // predicate written against the joined table names. Rows come back with the highest
            // TNO first.
            string qry = "SELECT Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr,Billmast.RefNo,BillMast.T, BillExtra.DayBeginDt,AcSub.AcPfix, AcSub.Account, AcSub.Name ,AcSub.ContactPerson as MemName,  narration.narration,narration.narrationk,AcSub.BrPfix,AcSub.ShortAc  FROM Billmast  " + Settings.dbNoLockString + " INNER JOIN  BillExtra " + Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId  LEFT OUTER JOIN AcSub  ON Billmast.AcSubId = AcSub.Acmastid  LEFT OUTER JOIN narration  ON Billmast.BillmastId = Narration.BillmastId  WHERE Billmast.R = 0 AND BillExtra.R = 0 AND " + dCondi + " ORDER BY billmast.TNO DESC ";
            DataSet dsVouchers;
            using(IDbConnection conn = dataBase.GetConnection())
            {
                dsVouchers= dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dsVouchers;
        }


        public DataSet getLast10VoucherList(string dCondi)
        {
            DataBase dataBase = new DataBase();
            // Same joins and filter as getByCondi, without Narration. TOP 10 together with ORDER
            // BY TNO DESC returns the ten highest TNO values that match dCondi.
            string qry = "SELECT TOP 10 Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr,Billmast.RefNo,BillMast.T, BillExtra.DayBeginDt,AcSub.AcPfix, AcSub.Account, AcSub.Name,AcSub.ContactPerson as MemName,AcSub.BrPfix,AcSub.ShortAc  FROM Billmast  " + Settings.dbNoLockString + " INNER JOIN  BillExtra " + Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId  LEFT OUTER JOIN AcSub  ON Billmast.AcSubId = AcSub.Acmastid  WHERE Billmast.R = 0 AND BillExtra.R = 0 AND " + dCondi + " ORDER BY billmast.TNO DESC ";
            DataSet dsVouchers;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsVouchers = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dsVouchers;
        }


        public DataSet getentityproperty(string billmastID) 
        {
            DataBase dataBase = new DataBase();
            // Returns every Billmast column for one id with no R filter, so rows with any R value
            // are included.
            string qry = "SELECT Billmast.* FROM Billmast  " + Settings.dbNoLockString + " WHERE Billmast.BillmastId ='" + escapeSql(billmastID) + "'";
            DataSet dsVouchers;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsVouchers = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dsVouchers;
        
        }

        public string getNoticeActIdByBillMastId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            // TOP 1 has no ORDER BY here, so if several live rows match, which NoticeActId comes
            // back is up to the server.
            string qry = " SELECT top 1 NoticeTrMast.NoticeActId from NoticeTrMast  " + Settings.dbNoLockString + " WHERE NoticeTrMast.R = 0 and NoticeTrMast.BillmastId ='" + escapeSql(billmastID) + "'";
            object dsObj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsObj = dataBase.ExecuteScalar(conn, CommandType.Text, qry);
            }
            // A missing row or a NULL column both give an empty string.
            if ((dsObj != null) && (dsObj != DBNull.Value))
            {
                return dsObj.ToString();
            }
            return string.Empty;
        }

        public DataSet getFactTableID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            // Returns the id and FactTableId only when the header has R = 0 and T = 0, otherwise
            // an empty table.
            string qry = "SELECT BillmastId,FactTableId FROM Billmast  " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND  BillmastId = '" + escapeSql(billmastID) + "'";
            DataSet dsVouchers;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsVouchers = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dsVouchers;

        }

        public DataSet getSubNoValuelistByBillmastId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            // The inner join on AcMastId = voucher.AcSubId keeps only lines whose AcSubId matches
            // a live AcMast row, and gives that sub account's code and name.
            string qry = " SELECT  AcMast.Account,AcMast.Name,voucher.AcmastId,voucher.acheadid, voucher.AcSubId FROM AcMast  " + Settings.dbNoLockString + " INNER JOIN voucher  " + Settings.dbNoLockString + "  ON AcMast.AcMastId = voucher.AcSubId  WHERE Acmast.R = 0 AND voucher.BillMastId = '" + escapeSql(billmastID) + "'";

            DataSet dsVouchers;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsVouchers = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dsVouchers;
        }


        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string billmastID;
            string qry = " SELECT Billmast.BillmastId FROM Billmast  " + Settings.dbNoLockString + " WHERE  Billmast.R = 0 AND Billmast.T = 0 AND Billmast.BillNo = '" + escapeSql(billNo) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // The scalar is cast straight to string, so the first column of the first row that
                // matches the bill number on a live header with T = 0 must be a string.
                billmastID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, qry);
            }
            return billmastID;

        }

        public DateTime getVchDt(string billMastID)
        {
            string qry = "SELECT Dt FROM  Billmast  " + Settings.dbNoLockString + "  WHERE R = 0 AND  Billmastid ='" + escapeSql(billMastID) + "'";
            DataBase dataBase = new DataBase();
            object o;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                o = dataBase.ExecuteScalar(conn, CommandType.Text, qry);
            }
            // The date goes through text and back using the current culture's DateTime.Parse, and
            // o must not be null.
            return DateTime.Parse(o.ToString());
        }


          ///<summary>
          ///Returns the DataSet containing the detail info about the RefNo of a vouher 
          /// from Ac Ref Mast and BillMast.
          /// </summary>
 

          public DataSet getRefNo(string acMastId, string billMastId, string voucherId)
          {
              // All three ids must match, and only rows with R = 0 and T = 0 are returned.
              string qry = " SELECT  AcRefMast.AcRefMastId,AcRefMast.RefNo  FROM AcRefMast  " + Settings.dbNoLockString + " WHERE AcRefMast.R=0 AND AcRefMast.T=0 AND  AcRefMast.BillMastId = '" + escapeSql(billMastId) + "' AND AcRefMast.AcMastId = '" + escapeSql(acMastId) + "' AND AcRefMast.voucherid = '" + escapeSql(voucherId) + "'";
              DataSet dataSetRefNo;
              DataBase dataBase = new DataBase();
              using (IDbConnection conn = dataBase.GetConnection())
              {
                  dataSetRefNo = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
              }
              return dataSetRefNo;
          }

        /// <summary>
          /// Retruns Inventory Ref Type from dataBase.
        /// </summary>

        public DataSet getRefType()
        {
            // Rows come back in IntCode order, each as a code with its display name.
            string qry = " SELECT IntCode, PLCodeName FROM PLCodeMast  " + Settings.dbNoLockString + " WHERE (type = 2) AND (PLEntityId = '#REFTYPE') ORDER BY IntCode";
            DataSet dataSetRefType;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSetRefType = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return dataSetRefType;
        }

        /// <summary>
        /// Retrun the Integer value representing the Outstanding By values
        /// </summary>
         public int getOutStandBySubAcId(string acMastId)
        {
             string qry = " SELECT BillToBill FROM AcMast  " + Settings.dbNoLockString + "  WHERE (Type = 2) AND AcMastId = '" + escapeSql(acMastId) + "' AND R=0 AND T=0";
             int outStandInt=0;
             DataBase dataBase = new DataBase();
             using (IDbConnection conn = dataBase.GetConnection())
             {
                 // Unboxing with (int) needs BillToBill to come back as a 32-bit integer. Any
                 // other type throws InvalidCastException.
                 outStandInt = (int)dataBase.ExecuteScalar(conn, CommandType.Text, qry);
             }
             return outStandInt;
         }

         /// <summary>
         /// Returns the summerised voucher line of a account based on Bill Mast id
         /// </summary>
         public DataSet getSummerisedCurVoucher(string billmastId, string acmastId, string acHeadId, string acSubId)
         {
             // BillmastId and AcmastId are always in the filter. AcheadId and AcSubId are added
             // only when non-null and non-empty, so leaving one out sums across all of its values.
             string strWhereCondi = "BillmastId = '" + escapeSql(billmastId) + "' AND AcmastId ='" + escapeSql(acmastId) + "'";
             if (acHeadId != null && acHeadId != String.Empty)
             {
                 strWhereCondi += " AND AcheadId ='" + escapeSql(acHeadId) + "'";
             }
             if (acSubId != null && acSubId != String.Empty)
             {
                 strWhereCondi += " AND AcSubId ='" + escapeSql(acSubId) + "'";
             }

            // BALANCE is credit minus debit. For example, lines with Dr 300 and Cr 500 give DR
            // 300, CR 500 and BALANCE 200. With no matching lines, all three SQL sums are NULL.
            string qry = "SELECT SUM(Dr) AS DR,SUM(Cr) AS CR,SUM(CR)-SUM(DR) AS BALANCE  FROM voucher  " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + strWhereCondi;
             DataBase dataBase = new DataBase();
             DataSet dsCurVchAmnt;
             using (IDbConnection conn = dataBase.GetConnection())
             {
                 dsCurVchAmnt = dataBase.ExecuteDataset(conn, CommandType.Text, qry);

             }
             return dsCurVchAmnt;
         }

        /// <summary>
        /// Returns the dataset containing all the details for given bill mast id.
        /// </summary>

         public DataSet getByBillID(string strBillMastID)
         {
             string strNoLockSetting = Settings.dbNoLockString;

                // Lists the live lines of one bill, leaving out those with AcmastId '#IS', in slno
                // order. acno joins the head's pfix, a space and the party's pfix, pzero, vcno and
                // sfix. STR pads its output, so it is trimmed. Pmno is '' when the party has no
                // PartyMast row.
                string qry = "SELECT billmast.billno,billmast.dt, voucher.acmastid, voucher.dr, voucher.cr,voucher.remark,billmast.totcr, billmast.totdr,billmast.locid,billmast.secid,billmast.VcTypeSubId,billmast.vctypeid, AcMast1.account as achead, rtrim(acHead.pfix)+ ' ' +ltrim(rtrim(party.pfix))+ltrim(rtrim(paRTY.pzero))+ltrim(rtrim(str(Party.vcno)))+ltrim(rtrim(party.sfix)) as acno,Party.Account as AccNo, party.name as PartyName, narration.narration ,isnull(PartyMast.MemberNo,'') as Pmno  from billmast  " + strNoLockSetting + "  inner join voucher  " + strNoLockSetting + "  on billmast.billmastid = voucher.billmastid  and voucher.r=0 and voucher.t = 0 left join acmast AcMast1  " + strNoLockSetting + "  on voucher.acmastid = AcMast1.acmastid left join acmast achead  " + strNoLockSetting + "  on voucher.acheadid = achead.acmastid left join acmast party  " + strNoLockSetting + "  on voucher.acsubid = party.acmastid left join narration  " + strNoLockSetting + "  on Billmast.billmastId = narration.BillmastId  left join PartyMast " + strNoLockSetting + "   on Party.Partymastid =PartyMast.PartyMastId  where billmast.billmastid = '" + escapeSql(strBillMastID) + "' AND Voucher.AcmastId NOT IN('#IS') order by voucher.slno";
             DataSet dataSetBill;
             DataBase dataBase = new DataBase();
             using (IDbConnection conn = dataBase.GetConnection())
             {
                 dataSetBill=dataBase.ExecuteDataset(conn, CommandType.Text, qry);

             }
             return dataSetBill;
         }

        /// <summary>
        /// Returns the Dataset containing the billno and id for the given filter string.
        /// </summary>
        public DataSet getBillNoListByCondi(string paraCondiString, string paraOrderString)
        {
            // paraCondiString must be a full predicate. When paraOrderString is given it only
            // breaks ties after the fixed keys. For example, "TNO" gives "ORDER BY
            // Dt,Pfix,Vcno,Sfix,TNO".
            string qry = "SELECT BillmastId, BillNo FROM Billmast  " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0  AND " + paraCondiString + " ORDER BY Dt,Pfix,Vcno,Sfix";
            if (paraOrderString != null)
            {
                qry = qry + "," + paraOrderString;
            }

            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return ds;
        }

        public int getTotExceptionalTrans(string filterCondiString, string dtCondiString)
        {
            // Counts live headers with T = 0 and VoFormType = 5 that also have a live BillExtra
            // row. Both strings are joined with AND, so each must be a complete predicate.
            string qry = "SELECT count(*) FROM BILLMAST " + Settings.dbNoLockString + " INNER JOIN BILLEXTRA " + Settings.dbNoLockString + " ON BILLMAST.BILLMASTID = BILLEXTRA.BILLMASTID AND BillExtra.R = 0 WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.VoFormType = 5  AND " + filterCondiString + " AND " + dtCondiString;
            int totTrans;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // COUNT(*) always returns one integer row, so unboxing to int holds even when
                // nothing matches.
                totTrans =(int) dataBase.ExecuteScalar(conn, CommandType.Text, qry);

            }
            return totTrans;
        }

        public DataSet getVoucherTranPrintData(string filterCondiString, string orderString)
        {
            // Header and line data for printing. AcSubK is an outer join limited to the current
            // language from Settings, so NameK is NULL when there is no translated row. Lines with
            // T of 0, -1 or -2 are included, except those with AcmastId '#IS'.
            string qry = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, voucher.Cr, voucher.remark, voucher.CqLeafNo, Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount " +
                         ", AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1,AcSub.Add2,AcSub.Add3, AcSub.PinCode, AcSub.post " +
                        ",AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, AcSub.MemHdPfix,AcSub.MemShortAc, AcSub.Partymastid,AcSub.PartyNo,AcSub.AcSuperId,AcSub.gstno, Narration.Narration,AcSubK.NameK,BillExtra.TotInt " +
                         " FROM Billmast " + Settings.dbNoLockString +
                                    " INNER JOIN  voucher " + Settings.dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId" +
                                    " INNER JOIN  Account " + Settings.dbNoLockString + " ON voucher.AcMastId = Account.AcMastId" +
                                    " INNER JOIN  BillExtra " + Settings.dbNoLockString + "ON Billmast.BillmastId = BillExtra.BillmastId" +
                                    " LEFT OUTER JOIN  AcSub " + Settings.dbNoLockString + " ON voucher.AcSubId = AcSub.AcMastId" +
                                    " INNER JOIN  Narration " + Settings.dbNoLockString + " ON Billmast.billmastid = Narration.Billmastid" +
                                    " LEFT OUTER JOIN  AcSubK " + Settings.dbNoLockString + " ON AcSub.AcmastId = AcSubK.AcmastId  AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "')" +
                       " WHERE BillExtra.R = 0 AND Voucher.R = 0 AND  (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) AND Voucher.AcmastID NOT IN('#IS') AND " + filterCondiString;
            // A caller-supplied orderString replaces the default slno order rather than adding to
            // it.
            if (orderString == null)
            {
                qry = qry + " ORDER BY Voucher.slno";
            }
            else
            {
                qry = qry + " ORDER BY " + orderString;
            }
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds= dataBase.ExecuteDataset(conn, CommandType.Text, qry);

            }
            return ds;
        }

        public int getNumberOfAcTransactions(string filterString)
        {
            // filterString must be a complete predicate on Voucher columns. Only lines with R = 0
            // and T = 0 are counted.
            string qry = "SELECT COUNT(VoucherId) AS TotTran  FROM Voucher " + Settings.dbNoLockString + " WHERE R = 0 AND T= 0 AND " + filterString;
            object sumObj;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                sumObj = dataBase.ExecuteScalar(conn, CommandType.Text, qry);

            }
            // The count is parsed from its text form. A null or DBNull result gives 0.
            if ((sumObj != null) && (sumObj != DBNull.Value))
            {
                return int.Parse(sumObj.ToString());
            }
            return 0;
        }

        public string getLastVoucherTranDt()
        {
            // Uses the active location from company settings.
            return getLastVoucherTranDt(Settings.companyInfo.ActivePHID);
        }

        public string getLastVoucherTranDt(string strActivePHID)
        {
            // This query adds no lock hint, unlike the other reads. MAX over no rows gives NULL.
            string qry = "SELECT max(dt) as dt from voucher where r = 0 and t = 0 AND LocId ='" + escapeSql(strActivePHID) + "'";
            object maxDateObj;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                maxDateObj = dataBase.ExecuteScalar(conn, CommandType.Text, qry);

            }
            // Returns the date as ToString() formats it, or an empty string when the location has
            // no live vouchers with T = 0.
            if ((maxDateObj != null) && (maxDateObj != DBNull.Value))
            {
                return maxDateObj.ToString();
            }
            return string.Empty;

        }



        public decimal getVoucherTotCashAmount(string filterString)
        {
            // Adds DR and CR for each live line with AcmastId '#C' that matches filterString. For
            // example, lines of (100, 0) and (0, 50) give 150. ISNULL turns an empty match into 0.
            string qry = "SELECT ISNULL(sum(DR+CR),0) as TOTCASH  FROM voucher " + Settings.dbNoLockString + " where r = 0 and acmastid ='#C' AND " + filterString;
            object totCashObj;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                totCashObj = dataBase.ExecuteScalar(conn, CommandType.Text, qry);

            }
            if (totCashObj != null)
            {
                // Parsing the text form uses the current culture's decimal.Parse.
                return decimal.Parse(totCashObj.ToString());
            }
            return decimal.Zero;
        }




        public DataSet getVoucherTranPrintDataWithISO(string voucherfilterstring, string filterCondiString, string orderString)
        {
            // Like getVoucherTranPrintData, but it keeps the '#IS' lines and marks them with
            // ISFLAG = 1. It also adds the location's prefix and name and the voucher type's
            // prefix. The inner joins to Allmast and LocSec drop any line without a matching row.
            string qry = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, voucher.Cr, voucher.remark, voucher.CqLeafNo, Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount " +
                        ", AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1,AcSub.Add2,AcSub.Add3, AcSub.PinCode, AcSub.post " +
                        ",AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, AcSub.MemHdPfix,AcSub.MemShortAc,AcSub.GSTNo, Narration.Narration,AcSubK.NameK,BillExtra.TotInt,  LocSec.BrPfix,LocSec.Name AS LocSecName" +
                        ", CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END AS ISFLAG,  Allmast.Pfix As VcPfix " +

                        " FROM Billmast " + Settings.dbNoLockString +
                                   " INNER JOIN  voucher " + Settings.dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId" +
                                   " INNER JOIN  Account " + Settings.dbNoLockString + " ON voucher.AcMastId = Account.AcMastId" +
                                   " INNER JOIN  BillExtra " + Settings.dbNoLockString + "ON Billmast.BillmastId = BillExtra.BillmastId" +
                                   " LEFT OUTER JOIN  AcSub " + Settings.dbNoLockString + " ON voucher.AcSubId = AcSub.AcMastId" +
                                   " INNER JOIN  Narration " + Settings.dbNoLockString + " ON Billmast.billmastid = Narration.Billmastid" +
                                   " INNER JOIN  Allmast ON Billmast.vctypesubid = Allmast.allmastid" +
                                   " LEFT OUTER JOIN  AcSubK " + Settings.dbNoLockString + " ON AcSub.AcmastId = AcSubK.AcmastId  AND AcSubK.Lang ='" + Settings.generalSetting.lang.Trim() + "' AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "')" +
                                   " INNER JOIN LocSec ON Voucher.LocId = LocSec.LocSecID " +
                      " WHERE BillExtra.R = 0 AND Voucher.R = 0 AND  (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) ";

            // Each filter is added only when non-null and non-empty, so with both empty the query
            // returns every live line.
            if (!String.IsNullOrEmpty(filterCondiString))
            {
                qry += " AND " + filterCondiString;
            }
            if (!String.IsNullOrEmpty(voucherfilterstring))
            {
                // voucherfilterstring is applied twice: to the returned lines, and in the
                // subquery, which keeps only bills that have an '#IS' line with T of 0, -1 or -2
                // matching the same filter.
                qry += " AND " + voucherfilterstring + " AND BILLMAST.BillmastId IN " +
                        " (SELECT BILLMASTID FROM VOUCHER WHERE ACMASTID ='#IS' AND" +
                        " (T = 0 OR T = -1 OR T = -2) AND " + voucherfilterstring + ")";
            }

            if(orderString == null)
            {
                // With no orderString, lines whose AcmastId is not '#IS' (ISFLAG 0) come before
                // '#IS' lines, and each group is in slno order.
                qry = qry + " ORDER BY CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END,Voucher.slno";
            }
            else
            {
                // With an orderString, ISFLAG only breaks ties after the caller's keys.
                qry = qry + " ORDER BY " + orderString + ",CASE WHEN Voucher.AcmastId = '#IS' THEN 1 ELSE 0 END";
            }
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, qry);

            }
            return ds;
        }


        public DataSet getBillMastByBillMastID(string strBillmastID)
        {
            // No R or T filter and no lock hint, so the header is returned whatever its R and T
            // values are.
            string qry = " SELECT * from Billmast where BillMastId = '" + escapeSql(strBillmastID) + "'";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return ds;
        }

        public DataSet getVoucherByBillMastID(string strBillmastID)
        {
            // Unlike the header query above, only lines with r = 0 and t = 0 are returned.
            string qry = " SELECT * from Voucher  where r = 0 and t = 0 and  BillMastId = '" + escapeSql(strBillmastID) + "'";
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, qry);

            }
            return ds;
        }

        /// <summary>
        /// Returns Total Vouchers in a given Filter String
        /// </summary>
        public DataSet getTotVouchers(string filterString)
        {
            // Returns one row with the count and the debit and credit totals. ISNULL makes both
            // totals 0 when nothing matches, and count is then 0 as well.
            string qry = "select count(billmastid) as totno, ISNULL(sum(totdr),0) as totdr,ISNULL(sum(totcr),0) as totcr FROM Billmast " + Settings.dbNoLockString + " WHERE R = 0 AND T= 0 AND " + filterString;
            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, qry);
            }
            return ds;
        }


        /// <summary>
        /// Lock's all transactions
        /// </summary>
        /// <param name="asondate"></param>
        /// <param name="locID"></param>
        public void lockAllTransactions(string asondate,string locID)
        {
            // Sets UCID and UC on live Billmast rows with T = 0 dated on or before asondate. Rows
            // whose UCID is already set are left alone, so running it again changes nothing
            // already set. asondate goes in as a quoted literal for the database to compare with
            // DT.
            string qry = "Update Billmast SET UCID ='#ADMIN',UC = 'ADMIN'  WHERE BILLMAST.UCID IS NULL AND BILLMAST.R = 0 AND BILLMAST.T=0  AND BILLMAST.DT <='" + escapeSql(asondate) + "'";
            // Passing null, an empty string or "#ALL" as locID updates every location. Any other
            // value limits the update to that locid.
            if (!string.IsNullOrEmpty(locID) &&locID != "#ALL")
            {
                qry += " AND Billmast.locid ='" + escapeSql(locID) + "'";
            }
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(conn, CommandType.Text, qry);
            }
        }
    }
}
