/*
 * Exercises the voucher, provision, cancellation-rule and transaction data layers by seeding the
 * rows their queries read, calling their post, lock and lookup methods, and then checking the SQL
 * text, inserted values and head-office sends that each call leaves behind. LoadNumberConfig seeds
 * the numbering configuration that every numbering test calls before posting. NewVoucher and
 * NewProvision build one-row datasets whose Pfix, Vcno and Sfix columns give the expected number,
 * so V, 12 and A give V12A. The duplicate tests also seed an existing row, so the number check
 * finds a clash and the post is refused with no INSERT sent.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Jobs 22 to 25: vouchers, provisions, cancellation rules, transaction locks and numbers.
    /// </summary>
    public class VoucherTests : StandInTest
    {
        /// <summary>The rows NomastDB reads for a manual number's configuration; chkDupli 1 checks it within the number's table.</summary>
        private static void LoadNumberConfig(int chkDupli)
        {
            LoadIds("LG1");
            // Values line up with the column list: prefix V, suffix A, noEntryType 1, then
            // chkDupli, which decides whether the post runs a duplicate-number query.
            Load("GetNoConfigDetailByNomastid", "prdTypeId,pfix,sfix,noEntryType,chkDupli,nogencode,SQFilltype", "#NR", "V", "A", 1, chkDupli, "", 0);
            // The mask row M1 is read as part of the same configuration lookup.
            Load("NoMastMask", "NoMaskId", "M1");
        }

        /// <summary>
        /// Billmast B1 carries V, 12 and A, so its BillNo is expected to be V12A; AcRefMast R1
        /// points at B1 and should receive the same number as RefNo, and TNO TN9 is expected to be
        /// copied onto ItRefMast.
        /// </summary>
        private static VoucherDS NewVoucher()
        {
            VoucherDS ds = new VoucherDS();
            Row(ds.Tables["Billmast"], "BillmastId", "B1", "Dt", new DateTime(2026, 5, 2), "NoMastId", "NM1", "NoEntryType", 1,
                "Pfix", "V", "Vcno", 12, "Sfix", "A", "TNO", "TN9", "LocId", "L1", "SecId", "S1");
            Row(ds.Tables["ItRefMast"], "ItRefMastId", "I1");
            Row(ds.Tables["AcRefMast"], "AcRefMastId", "R1", "BillMastId", "B1");
            Row(ds.Tables["AcRefDet"], "AcRefDetId", "D1", "AcRefMastId", "R1", "RefType", 4);
            return ds;
        }

        /// <summary>
        /// Commit is reached only when post succeeds; if post throws, the using block disposes the
        /// connection and the exception reaches the caller, which the duplicate test relies on.
        /// </summary>
        private static void PostVoucher(VoucherDS ds)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                IDbTransaction tran = connection.BeginTransaction();
                new VoucherDB().post(ds, EntryEnum.Add, tran, dataBase);
                tran.Commit();
            }
        }

        /// <summary>
        /// The row has no Sfix, so prefix PR and number 3 give PR3, and it has no LocId, so any
        /// LocId in the insert comes from post itself; vcTypeId decides whether the provision row
        /// or its bill is the record that gets saved.
        /// </summary>
        private static ProvTrDS NewProvision(string vcTypeId)
        {
            ProvTrDS ds = new ProvTrDS();
            Row(ds.Tables["ProvTrMast"], "ProvTrMastId", "PV1", "VcTypeId", vcTypeId, "Dt", new DateTime(2027, 3, 31), "NoMastId", "NM1",
                "NoEntryType", 1, "Pfix", "PR", "Vcno", 3, "SecId", "S1");
            return ds;
        }

        /// <summary>
        /// chkDupli 0 means no duplicate query is expected to stop the post.
        /// </summary>
        [Fact]
        public void SavingAVoucherNumbersItAndGivesTheNumberToItsOwnReferences()
        {
            LoadNumberConfig(0);
            VoucherDS ds = NewVoucher();

            PostVoucher(ds);

            Assert.Equal("V12A", Inserted("Billmast")["BillNo"]);
            Assert.Equal("V12A", Inserted("AcRefMast")["RefNo"]);
            Assert.Equal("TN9", Inserted("ItRefMast")["TNO"]);
            AssertLoggedAndSentToHo("Billmast", "B1", "V12A");
        }

        [Fact]
        public void AVoucherNumberHeldByAnotherVoucherIsRefused()
        {
            // chkDupli 1 turns the duplicate check on, and the seeded Billmast B9 makes that check
            // return a row.
            LoadNumberConfig(1);
            Load("Billmast", "BillmastId", "B9");

            DALException refused = Assert.Throws<DALException>(() => PostVoucher(NewVoucher()));

            // The refusal arrives as a DALException that wraps an inner exception carrying the
            // message.
            Assert.Equal("Duplicate Number", refused.InnerException.Message);
            // The duplicate query counts only rows with R = 0 that share the same NomastId.
            Assert.Contains("WHERE Billmast.BillNo='V12A' AND Billmast.R = 0  AND Billmast.NomastId ='NM1'", Sql("Select Billmast.BillmastId"));
            Assert.Empty(Sent("INSERT"));
        }

        /// <summary>
        /// Only rows with UCID null, R = 0, T = 0 and a date on or before the given date are
        /// stamped.
        /// </summary>
        [Fact]
        public void LockingTransactionsStampsTheAdminUpToTheDateForOneLocationOrAll()
        {
            new VoucherDB().lockAllTransactions("2026-06-30", "L1");
            // #ALL leaves out the location filter, so the second statement ends at the date
            // condition.
            new VoucherDB().lockAllTransactions("2026-06-30", "#ALL");

            Assert.EndsWith("WHERE BILLMAST.UCID IS NULL AND BILLMAST.R = 0 AND BILLMAST.T=0  AND BILLMAST.DT <='2026-06-30' AND Billmast.locid ='L1'", Log[0].CommandText);
            Assert.StartsWith("Update Billmast SET UCID ='#ADMIN',UC = 'ADMIN'", Log[1].CommandText);
            Assert.EndsWith("BILLMAST.DT <='2026-06-30'", Log[1].CommandText);
        }

        [Fact]
        public void ABillWithNoNoticeHasNoNoticeActivity()
        {
            // With no seeded row, the lookup yields an empty string rather than null.
            Assert.Equal("", new VoucherDB().getNoticeActIdByBillMastId("B1"));
        }

        [Fact]
        public void SavingAProvisionNumbersItAndLogsIt()
        {
            LoadNumberConfig(0);

            Assert.True(new ProvTranDB().post(NewProvision("#401"), EntryEnum.Add));

            LoggedInsert provision = Inserted("ProvTrMast");
            Assert.Equal("PR3", provision["BillNo"]);
            // L1 is not set on the provision row, so this value shows that post fills in the
            // location.
            Assert.Equal("L1", provision["LocId"]);
            Assert.Equal("PV1", Inserted("LogMast")["FactTableId"]);
            var sent = Sent("INSERT INTO DataForHo").Single();
            Assert.Equal("ProvTrMast", Param(sent, "@FactTable"));
            Assert.Equal("PV1", Param(sent, "@FactTableId"));
        }

        /// <summary>
        /// BillMast B3 has type #403, prefix PB and number 4, so its expected BillNo is PB4.
        /// </summary>
        private static ProvTrDS NewBillProvision()
        {
            ProvTrDS ds = NewProvision("#403");
            Row(ds.Tables["BillMast"], "BillMastId", "B3", "VcTypeId", "#403", "Dt", new DateTime(2027, 3, 31), "NoMastId", "NM1",
                "NoEntryType", 1, "Pfix", "PB", "Vcno", 4, "SecId", "S1");
            return ds;
        }

        /// <summary>
        /// For type #403, the number, the LogMast row and the head-office send all use BillMast B3
        /// and not ProvTrMast PV1.
        /// </summary>
        [Fact]
        public void AProvisionOfVoucherType403IsSavedAsItsBill()
        {
            LoadNumberConfig(0);
            ProvTrDS ds = NewBillProvision();

            Assert.True(new ProvTranDB().post(ds, EntryEnum.Add));

            Assert.Equal("PB4", Inserted("BillMast")["BillNo"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("BillMast", log["FactTable"]);
            Assert.Equal("B3", log["FactTableId"]);
            Assert.Equal("B3", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void AProvisionOfVoucherType403SavedInEntryModeSendsItsBillToHeadOffice()
        {
            LoadNumberConfig(0);

            // The entry-mode path with argument 1 must send the bill to head office the same way
            // post does.
            Assert.True(new ProvTranDB().postEntryMode(NewBillProvision(), EntryEnum.Add, 1));

            Assert.Equal("PB4", Inserted("BillMast")["BillNo"]);
            var sent = Sent("INSERT INTO DataForHo").Single();
            Assert.Equal("BillMast", Param(sent, "@FactTable"));
            Assert.Equal("B3", Param(sent, "@FactTableId"));
        }

        [Fact]
        public void AProvisionNumberHeldByAnotherProvisionIsRefused()
        {
            // The seeded ProvTrMast PV9 makes the duplicate check on PR3 find a clash.
            LoadNumberConfig(1);
            Load("ProvTrMast", "ProvTrMastId", "PV9");

            DALException refused = Assert.Throws<DALException>(() => new ProvTranDB().post(NewProvision("#401"), EntryEnum.Add));

            Assert.Equal("Duplicate Number", refused.InnerException.Message);
            Assert.Contains("WHERE ProvTrMast.BillNo='PR3' AND ProvTrMast.R = 0", Sql("Select ProvTrMast.ProvTrMastId"));
            Assert.Empty(Sent("INSERT"));
        }

        /// <summary>
        /// The null R on the rule row is saved as 0, and the given UPDATE text is run as passed.
        /// AcMast rows closed by bill B1 are reopened with the bill's EDt, formatted as 2026-05-02
        /// 10:30:00. The AcMast rows read back with that EDt, here S4, are then sent to head office
        /// after the rule, so the sends come in the order CR1, S4.
        /// </summary>
        [Fact]
        public void CancellingABillSavesItsRuleRunsTheUpdateAndReopensAccountsClosedByIt()
        {
            LoadIds("LG1");
            Load("AcMast", "AcMastId", "S4");
            DataSet ds = new DataSet();
            DataTable rule = ds.Tables.Add("CancelRule");
            rule.Columns.Add("CancelRuleId");
            rule.Columns.Add("R", typeof(int));
            rule.Rows.Add("CR1", null);
            DataTable bill = ds.Tables.Add("Billmast");
            bill.Columns.Add("BillmastId");
            bill.Columns.Add("VoFormType", typeof(int));
            bill.Columns.Add("EDt", typeof(DateTime));
            bill.Rows.Add("B1", 1, new DateTime(2026, 5, 2, 10, 30, 0));
            bill.AcceptChanges();

            Assert.True(new CancelRuleDB().post(ds, "CancelRule", "CancelRuleId", "UPDATE Billmast SET T = 3 WHERE BillmastId = 'B1'"));

            Assert.Equal(0, Inserted("CancelRule")["R"]);
            Assert.Equal("CR1", Inserted("LogMast")["FactTableId"]);
            Assert.Single(Sent("UPDATE Billmast SET T = 3"));
            Assert.Equal("UPDATE AcMast SET BillMastId = null,IsClosed = 0,  Edt ='2026-05-02 10:30:00' WHERE AcMast.BillmastId = 'B1'", Sql("UPDATE AcMast"));
            Assert.Contains("WHERE T = 0 and EDt='2026-05-02 10:30:00'", Sql("Select * from AcMast"));
            var sent = Sent("INSERT INTO DataForHo");
            Assert.Equal(new object[] { "CR1", "S4" }, sent.Select(c => Param(c, "@FactTableId")).ToArray());
        }

        /// <summary>
        /// Both values come from stored procedures, and each call is checked by its place in the
        /// command log.
        /// </summary>
        [Fact]
        public void TransactionNumbersAndTheTransactionLockComeFromTheirProcedures()
        {
            LoadIds("X1");
            Assert.Equal("TN5", TranDB.getTranNo());
            Assert.Equal("GetTranNo", Log[0].CommandText);
            Assert.Equal(CommandType.StoredProcedure, Log[0].CommandType);

            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                IDbTransaction tran = connection.BeginTransaction();
                // LockTran runs inside the caller's transaction and its result is asserted as 1.
                Assert.Equal(1, TranDB.LockTran(dataBase, tran));
                tran.Commit();
            }
            Assert.Equal("LockTran", Log[1].CommandText);
        }

        /// <summary>
        /// Row S'2 is deleted after AcceptChanges, so only its original value can still be read;
        /// Add skips it, while Edit includes it.
        /// </summary>
        [Fact]
        public void AnEditLocksTheSubAccountsOfItsDeletedRowsToo()
        {
            DataTable lines = new DataTable();
            lines.Columns.Add("AcSubId");
            lines.Rows.Add("S1");
            lines.Rows.Add("S'2");
            lines.Rows.Add("");
            lines.AcceptChanges();
            lines.Rows[1].Delete();

            // The empty AcSubId is dropped and each remaining id is wrapped in single quotes.
            Assert.Equal("'S1'", new TranDB().getSubAcLockIdList(lines, EntryEnum.Add));
            string ids = new TranDB().getSubAcLockIdList(lines, EntryEnum.Edit);
            // Quotes inside an id are doubled, so S'2 becomes 'S''2', and ids are joined with
            // commas.
            Assert.Equal("'S1','S''2'", ids);

            DataBase dataBase = new DataBase();
            using (IDbConnection connection = dataBase.GetConnection())
            {
                IDbTransaction tran = connection.BeginTransaction();
                TranDB.lockAcmast(dataBase, tran, ids);
                tran.Commit();
            }
            // lockAcmast places the list inside IN(...) and takes update row locks on those Acmast
            // rows for the rest of the transaction.
            Assert.Equal("SELECT AcmastId FROM Acmast WITH (UPDLOCK ROWLOCK) WHERE AcmastId IN('S1','S''2')", Log.Single().CommandText);
        }
    }
}
