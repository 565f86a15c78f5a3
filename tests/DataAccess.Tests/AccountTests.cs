/*
 * Tests of AccountDB against canned answers: each test queues results with Load or LoadIds, calls
 * one AccountDB method, and then checks the commands recorded in Log (picked out by their opening
 * text with Sent) together with their parameters, or the rows handed back. Inserts turns each
 * recorded INSERT into a LoggedInsert that is read by column name. ParentChain lets one loaded
 * value answer a chain of parent look-ups with a different id each time. Log is indexed by send
 * order, so assertions such as Log[1] or Log[3] rely on how many commands each call sends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Load, LoadIds, Sent, Param and Log are not declared in this class; their behaviour comes
    /// from StandInTest.
    /// </summary>
    public class AccountTests : StandInTest
    {
        /// <summary>The stand-in answers every parent look-up with one row: this value gives the next level each time it is read.</summary>
        private class ParentChain
        {
            /// <summary>
            /// Holds the parent ids in the order they are to be handed out.
            /// </summary>
            private readonly Queue<string> parents;

            /// <summary>
            /// The order of the arguments is the order of the reads, so ParentChain("G0", "")
            /// answers G0 first and then the empty string.
            /// </summary>
            public ParentChain(params string[] parents)
            {
                this.parents = new Queue<string>(parents);
            }

            /// <summary>
            /// Each read of the value dequeues one level. A read beyond the ids given makes
            /// Queue.Dequeue throw InvalidOperationException, so a test must supply exactly as many
            /// levels as the code will read.
            /// </summary>
            public override string ToString()
            {
                return parents.Dequeue();
            }
        }

        /// <summary>
        /// Values are added by position, so they follow the column order of AccountDS's tables. The
        /// account A1 "Cash" gets G1 in its fourth column, which the edit test later reads back as
        /// AcParentId. The extras rows leave their own id null and carry only A1, because post is
        /// expected to fill those ids in.
        /// </summary>
        private static AccountDS NewAccount()
        {
            AccountDS ds = new AccountDS();
            ds.Tables["Acmast"].Rows.Add("A1", "Cash", null, "G1");
            ds.Tables["AcHdExtra"].Rows.Add(null, "A1");
            ds.Tables["P20AcHdExtra"].Rows.Add(null, "A1");
            return ds;
        }

        /// <summary>
        /// The brackets are part of the text searched for, so an INSERT written without brackets,
        /// such as the one into DataForHo, is not picked up here.
        /// </summary>
        private static List<LoggedInsert> Inserts(string table)
        {
            return Sent("INSERT INTO [" + table + "]").Select(c => new LoggedInsert(c)).ToList();
        }

        [Fact]
        public void SavingANewAccountWritesItsExtrasItsParentChainTheLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            // AL1 becomes the AcListId of the first AcList row, as checked below.
            Load("GetNewPrimaryID", "returnId", "AL1");
            // With G1 as the account's own parent, the look-ups return G0 and then the empty
            // string. The AcList rows show only G1 and G0, so the empty answer is where the walk
            // up the chain stops.
            Load("Acmast", "AcParentId", new ParentChain("G0", ""));

            Assert.True(new AccountDB().post(NewAccount(), EntryEnum.Add));

            LoggedInsert acmast = Inserts("Acmast").Single();
            Assert.Equal("Cash", acmast["Account"]);
            // NewAccount never sets LocId, so the L1 found here was filled in by post.
            Assert.Equal("L1", acmast["LocId"]);
            // The extras ids are built from the account id: AXHD_ and P20AC_ each followed by A1.
            Assert.Equal("AXHD_A1", Inserts("AcHdExtra").Single()["AcHdExtraId"]);
            Assert.Equal("P20AC_A1", Inserts("P20AcHdExtra").Single()["P20AcHdExtraId"]);
            List<LoggedInsert> acList = Inserts("AcList");
            Assert.Equal(new object[] { "G1", "G0" }, acList.Select(r => r["AcParentId"]));
            // Slno counts the levels upward from 1: the direct parent G1 gets 1 and the
            // grandparent G0 gets 2.
            Assert.Equal(new object[] { 1, 2 }, acList.Select(r => r["Slno"]));
            Assert.All(acList, r => Assert.Equal("A1", r["AcMastId"]));
            Assert.Equal("AL1", acList[0]["AcListId"]);
            // There are two parent look-ups, first for G1 and then for G0, which matches the two
            // values ParentChain has to give.
            var parents = Sent("SELECT Acmast.AcParentId");
            Assert.Contains("AcMastId='G1'", parents[0].CommandText);
            Assert.Contains("AcMastId='G0'", parents[1].CommandText);
            LoggedInsert log = Inserts("LogMast").Single();
            Assert.Equal("Cash", log["LogDesc"]);
            Assert.Equal("A1", log["FactTableId"]);
            var ho = Sent("INSERT INTO DataForHo").Single();
            Assert.Equal("Acmast", Param(ho, "@FactTable"));
            Assert.Equal("A1", Param(ho, "@FactTableId"));
            // IsNewData is 1 for an EntryEnum.Add post.
            Assert.Equal(1, Param(ho, "@IsNewData"));
        }

        [Fact]
        public void EditingAnAccountReplacesItsAcListRowsAndDeletingOnlyRemovesThem()
        {
            LoadIds("AL2");
            Load("AcList", "AcListId,AcMastId", "OLD1", "A1");
            AccountDS ds = NewAccount();
            // AcceptChanges turns the new rows into unchanged ones, so the rename that follows is
            // posted as a modification.
            ds.AcceptChanges();
            ds.Tables["Acmast"].Rows[0]["Account"] = "Cash in hand";

            new AccountDB().post(ds, EntryEnum.Edit);

            // On Edit, post reads the existing AcList rows by account id, deletes each one by its
            // key (OLD1 here) and inserts a fresh row. No ParentChain is loaded, so only the
            // direct parent G1 is written.
            Assert.Equal("A1", Param(Sent("SELECT * FROM [AcList]").Single(), "@id"));
            Assert.Equal("OLD1", Param(Sent("DELETE FROM [AcList]").Single(), "@key"));
            Assert.Equal("G1", Inserts("AcList").Single()["AcParentId"]);
            // @p1 carries the Account value, the second column of Acmast.
            Assert.Equal("Cash in hand", Param(Sent("UPDATE [Acmast]").Single(), "@p1"));

            // Delete runs on the same DataSet, so the counts below include what the Edit sent.
            new AccountDB().post(ds, EntryEnum.Delete);

            // Delete sends one more AcList delete and inserts no AcList row, leaving the Edit's
            // single insert as the only one.
            Assert.Equal(2, Sent("DELETE FROM [AcList]").Count);
            Assert.Single(Inserts("AcList"));
            // The parameter is named after the ordinal of column R. The second Acmast UPDATE sets
            // R to 1, so the row is flagged rather than deleted.
            Assert.Equal(1, Param(Sent("UPDATE [Acmast]")[1], "@p" + ds.Tables["Acmast"].Columns["R"].Ordinal));
            Assert.Empty(Sent("UPDATE [LogMast]"));
            // Each post inserts a new LogMast row, Edit and then Delete, and never updates an
            // earlier one.
            Assert.Equal(new object[] { (int)EntryEnum.Edit, (int)EntryEnum.Delete }, Inserts("LogMast").Select(l => l["EntryType"]));
            Assert.All(Inserts("LogMast"), l => Assert.Equal("Cash in hand", l["LogDesc"]));
        }

        [Fact]
        public void FetchingAnAccountByIdFillsItsRecordAndExtras()
        {
            Load("Acmast", "AcMastId,Account", "A1", "Cash");
            Load("AcHdExtra", "AcHdExtraId,AcMastId", "AXHD_A1", "A1");
            AccountDS ds = new AccountDS();

            new AccountDB().fillByID(ds, "A1");

            Assert.Equal("Cash", ds.Tables["Acmast"].Rows[0]["Account"]);
            Assert.Equal("AXHD_A1", ds.Tables["AcHdExtra"].Rows[0]["AcHdExtraId"]);
            // Every command that fillByID sends passes the account id as @id.
            Assert.All(Log, c => Assert.Equal("A1", Param(c, "@id")));
        }

        [Fact]
        public void TheTopTreeHangsTheRootsChildrenAtTheTop()
        {
            Load("Acmast", "AcMastId,AcParentId", "G1", "#ROOT", "A1", "G1");

            DataTable tree = new AccountDB().getAcTopTree().Tables[0];

            // G1 hangs from #ROOT, so its parent is cleared to DBNull and it becomes a top node.
            // A1 keeps G1 as its parent, and the query itself leaves #ROOT out.
            Assert.Equal(DBNull.Value, tree.Rows[0]["AcParentId"]);
            Assert.Equal("G1", tree.Rows[1]["AcParentId"]);
            Assert.Contains("acmast.ACMASTID<>'#ROOT'", Log.Single().CommandText);
        }

        [Fact]
        public void ReceiptsAndDisbursementsWithOpeningTakeAllAsNoFilterAndTheYearsStart()
        {
            Load("getRandDwithOP", "AcMastId,OpBal", "A1", 5m);

            DataSet ds = new AccountDB().getRandDOpCl("2026-05-01", "2026-05-31", "#ALL", "S1", "", "#ACACTCASH");

            Assert.Equal(5m, ds.Tables[0].Rows[0]["OpBal"]);
            var sent = Log.Single();
            Assert.Equal(CommandType.StoredProcedure, sent.CommandType);
            // The year starts in April: a from-date of 2026-05-01 gives a year start of
            // 2026-04-01.
            Assert.Equal("2026-04-01", Param(sent, "@yearStart"));
            // A location of #ALL and an empty parent id are both sent as DBNull, meaning no
            // filter, while S1 and the activity id are passed through as given.
            Assert.Equal(DBNull.Value, Param(sent, "@locId"));
            Assert.Equal("S1", Param(sent, "@secId"));
            Assert.Equal(DBNull.Value, Param(sent, "@parentId"));
            Assert.Equal("#ACACTCASH", Param(sent, "@actid"));
        }

        [Fact]
        public void ReceiptsAndDisbursementsOfAllLocationsReadEachLocationIntoOneTable()
        {
            Load("Account", "AcMastId,OpBal", "A1", 10m);
            DataSet locations = new DataSet();
            locations.Tables.Add().Columns.AddRange(new[] { new DataColumn("LocSecId"), new DataColumn("Name") });
            locations.Tables[0].Rows.Add("L1", "Main");
            locations.Tables[0].Rows.Add("L2", "Town");

            DataSet ds = new AccountDB().getRanDALLWITHOP("2026-05-01", "2026-05-31", locations);

            // One query is sent for each location row. The loaded row answers both queries, so
            // RANDDWITHOP ends up with two rows in the one table.
            Assert.Equal(2, ds.Tables["RANDDWITHOP"].Rows.Count);
            Assert.Equal(2, Log.Count);
            // The id and name of each location are written into the SQL as literals, along with
            // the dates and the 2026-04-01 year start.
            Assert.StartsWith("SELECT 'L2' AS locsecid,'Town' AS LocSecName", Log[1].CommandText);
            Assert.Contains("AcOpBal(Account.AcmastId,'2026-05-01','2026-04-01','L2','#ALL')", Log[1].CommandText);
            Assert.Contains("Acsum.locid = 'L2' AND AcSum.Dt >='2026-05-01' AND AcSum.Dt <='2026-05-31'", Log[1].CommandText);
        }

        [Fact]
        public void TheDayBookReadsTheCoreViewInTheUsersGroupingMode()
        {
            // Queued in send order: the user's NumValue 2, then IsCore 1 for location L1, then the
            // day-book rows.
            Load("UserConfig", "NumValue", 2m);
            Load("LocSec", "IsCore", 1);
            Load("DayBookViewCore", "Dt,AcMastId,Dr", "2026-05-02", "A1", 7m);

            DataSet ds = new AccountDB().getDayBook("2026-05-01", "2026-05-31", "L1", "S1", null, "U7");

            Assert.Equal(7m, ds.Tables[0].Rows[0]["Dr"]);
            Assert.Contains("AppUserID='U7'", Log[0].CommandText);
            Assert.Contains("LocSecID ='L1'", Log[1].CommandText);
            string sql = Log.Last().CommandText;
            Assert.Contains("FROM DayBookViewCore", sql);
            Assert.Contains("WHERE Dt >= '2026-05-01' AND Dt<='2026-05-31'  AND LocId ='L1' AND SecId ='S1'", sql);
            // This CASE, which sets slno to 0 under some condition, belongs to the grouping mode
            // chosen by NumValue 2.
            Assert.Contains("THEN 0 ELSE slno  end  as slno", sql);
        }

        [Fact]
        public void TheDayBookOfAllLocationsReadsTheViewThatIsNotCore()
        {
            Load("UserConfig", "NumValue", 2m);

            // With #ALL the LocSec look-up is still sent, but the non-core DayBookView is read.
            new AccountDB().getDayBook("2026-05-01", "2026-05-31", "#ALL", "#ALL", null, "U7");

            Assert.Contains("LocSecID ='#ALL'", Log[1].CommandText);
            Assert.Contains("FROM DayBookView ", Log.Last().CommandText);
        }

        [Fact]
        public void TheVoucherWiseDailyListNamesTheSubAccountWhereTheBillHasNoAddress()
        {
            Load("Billmast", "BillMastId,PARTICULARS", "B1", "CA-Ravi");

            Assert.Equal("CA-Ravi", new AccountDB().getVchWiseDailyTransaction("2026-05-01", "2026-05-31", "L1", "#ALL", "1=1", null).Tables[0].Rows[0]["PARTICULARS"]);
            // When the bill has no address name, PARTICULARS falls back to the sub-account name,
            // or to an empty string if that is null too.
            Assert.Contains("CASE WHEN BILLADD.NAME IS NULL THEN ISNULL(ACSUB.NAME,'') ELSE BILLADD.NAME END AS PARTICULARS", Log.Single().CommandText);
        }

        [Fact]
        public void TheMultiColumnDayBookFiltersBySectionAloneForAllLocations()
        {
            Load("Billmast", "Dt,CDR", "2026-05-02", 3m);

            DataSet ds = new AccountDB().getMultiColumnDayBook("2026-05-01", "2026-05-31", "#ALL", "S1", null, null);

            Assert.Equal(3m, ds.Tables[0].Rows[0]["CDR"]);
            // For #ALL only the section filter is kept, and a null filter becomes 1=1.
            Assert.Contains("Voucher.Dt >= '2026-05-01' AND Voucher.Dt<='2026-05-31' AND 1=1 AND Billmast.SecId ='S1' GROUP BY", Log.Single().CommandText);
        }

        [Fact]
        public void TheBillTypeWiseCashChittaAddsTheSummedBillTypesAndOrdersByNumber()
        {
            Load("Billmast", "TNO,Dr", "T1", 4m);

            DataSet ds = new AccountDB().getCashChittaSummerised("2026-05-01", "2026-05-31", "L1", "#ALL", "Billmast.MId = 'M1'", "Billmast.Vcno", 1);

            Assert.Equal("T1", ds.Tables[0].Rows[0]["TNO"]);
            string sql = Log.Single().CommandText;
            // Bill types with issumchitta 0 are listed row by row and those with 1 are grouped.
            // UNION ALL joins the two, and the outer query orders the result by VCPFIX,VCNO.
            Assert.StartsWith("SELECT * FROM (SELECT Billmast.TNO", sql);
            Assert.Contains("WHERE 1=1 AND BILLMAST.LOCID ='L1' AND Billmast.MId = 'M1' AND Billmast.R = 0", sql);
            Assert.Contains("AND VoucherBillType.issumchitta = 0 UNION ALL ", sql);
            Assert.Contains("AND VoucherBillType.issumchitta = 1 GROUP BY", sql);
            Assert.EndsWith(") AS QryTbl ORDER BY VCPFIX,VCNO", sql);
        }

        [Fact]
        public void TheMonthLedgerSumsEachAccountsMonthsAfterItsOpeningBalance()
        {
            Load("Account", "AcMastId,Account,OPBAL,YR,MN,DR,CR", "A1", "Cash", 100m, 2026, 5, 40m, 0m, "A1", "Cash", 100m, 2026, 6, 0m, 15m);
            AccountDB db = new AccountDB();

            DataSet ds = db.getLedgerMonth("2026-05-01", "2026-06-30", "L1", "S1", "Account.AcParentId='G1'", "TOTOPBAL.Pname,TOTDRCR.YR,TOTDRCR.MN");
            // The second call, for all locations and sections, is here to show that it drops the
            // AcSum location and section filters.
            db.getLedgerMonth("2026-05-01", "2026-06-30", "#ALL", "#ALL", "1=1", "TOTOPBAL.Pname");

            Assert.Equal(new object[] { 5, 6 }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["MN"]));
            string sql = Log[0].CommandText;
            Assert.Contains("dbo.AcOpBal(Account.AcmastId, @fromDate, @yearStartDt, @locId, @secId)", sql);
            Assert.Contains("WHERE Account.AcParentId='G1' ) AS TOTOPBAL", sql);
            Assert.Contains("WHERE Account.AcParentId='G1' AND AcSum.Dt >= @fromDate AND AcSum.Dt <= @toDate AND AcSum.LocId = @locId AND AcSum.SecId = @secId " +
                "GROUP BY AcSum.AcMastId, YEAR(AcSum.Dt), MONTH(AcSum.Dt) ) AS TOTDRCR", sql);
            Assert.EndsWith("ORDER BY TOTOPBAL.Pname,TOTDRCR.YR,TOTDRCR.MN", sql);
            // The parameters go in this order: from, to, year start (2026-04-01 for May 2026),
            // location and section.
            Assert.Equal(new object[] { "2026-05-01", "2026-06-30", "2026-04-01", "L1", "S1" }, Log[0].Parameters.Select(p => p.Value));
            Assert.DoesNotContain("AcSum.LocId", Log[1].CommandText);
            Assert.DoesNotContain("AcSum.SecId", Log[1].CommandText);
        }

        [Fact]
        public void TheLinkedAccountBalanceAddsUpTheBalancesOfItsSubAccounts()
        {
            Load("AcSubSum", "Bal", 100.5m, -20m);

            // 100.5 + (-20) = 80.5. The #ALL section adds nothing but 1=1, and L1 becomes a
            // location filter.
            Assert.Equal(80.5m, new AccountDB().getLinkedAcOpClBalance("AcSubSum.AcMastId = 'A1'", "AcSubSum.Dt <= '2026-05-31'", "L1", "#ALL"));
            Assert.Contains("WHERE AcSubSum.AcMastId = 'A1' AND AcSubSum.Dt <= '2026-05-31' AND 1=1 AND AcSubSum.LocId = 'L1' GROUP BY", Log.Single().CommandText);
        }

        [Fact]
        public void TheAccountLedgerCleansItsDatesAndWithoutAStartDateReadsFromTheBeginning()
        {
            Load("Billmast", "BillNo,Dr", "B1", 9m);

            DataSet ds = new AccountDB().getAcLedger("2026-05-01 10:30", "2026-05-31", "L1", "#ALL", "Voucher.AcMastId = 'A1'", null);
            new AccountDB().getAcLedger("", "2026-05-31", "#ALL", "S1", "Voucher.AcMastId = 'A1'", null);

            Assert.Equal("B1", ds.Tables[0].Rows[0]["BillNo"]);
            // The time part is cut from 2026-05-01 10:30. When the start date is empty, as in the
            // second call, the lower bound on Billmast.Dt is left out.
            Assert.Contains("WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.Dt >='2026-05-01' AND Billmast.Dt <='2026-05-31' AND 1=1 AND voucher.LocId = 'L1' AND Voucher.AcMastId = 'A1' ORDER BY", Log[0].CommandText);
            Assert.Contains("Billmast.T = 0 AND Billmast.Dt <='2026-05-31' AND 1=1 AND Voucher.SecId = 'S1' AND", Log[1].CommandText);
        }

        [Fact]
        public void TheOpeningBalanceOfAnActivityAddsUpItsAccountsBalances()
        {
            Load("Account", "bal", 150.25m, 0m, -50m);

            // 150.25 + 0 + (-50) = 100.25. The opening balance is taken at 2026-05-01 with a year
            // start of 2026-04-01.
            Assert.Equal(100.25m, new AccountDB().getOpBalByActId("#ACACTCASH", "2026-05-01", "L1", "#ALL"));
            Assert.Contains("AcOpBal(account.acmastid,'2026-05-01','2026-04-01','L1','#ALL' )", Log.Single().CommandText);
            Assert.Contains("WHERE Account.ACACTID = '#ACACTCASH'", Log.Single().CommandText);
        }

        [Fact]
        public void ProfitAndLossReadsTheTradeOfTheProfitAndLossAccounts()
        {
            Load("Account", "AcMastId,Balance", "P1", -12.5m);

            DataSet ds = new AccountDB().getPandL("2026-04-01", "2027-03-31", "L1", "#ALL", null, null);

            Assert.Equal(-12.5m, ds.Tables[0].Rows[0]["Balance"]);
            string sql = Log.Single().CommandText;
            Assert.Contains("dbo.AcTrade(AcmastId,'2026-04-01','2027-03-31','L1','#ALL',0)", sql);
            // Profit and loss reads the accounts with BalSheet 3, through AcTrade over the whole
            // period.
            Assert.Contains("WHERE BalSheet = 3 ", sql);
        }

        [Fact]
        public void TheNumberingOfAnAccountHeadPrefersItsLocationAndSectionThenItsLocationThenAll()
        {
            // The rows come in the order N-ALL, N-L2, N-L1S1, so the choice cannot simply be the
            // first row.
            Load("AcNoSec", "NomastId,NoLocId,SecId", "N-ALL", "#ALL", "", "N-L2", "L2", "S2", "N-L1S1", "L1", "S1");
            AccountDB db = new AccountDB();

            Assert.Equal("N-L1S1", db.getNomastid("H1", "L1", "S1"));
            // L2 with S9 matches no row exactly, so the location-only match N-L2 is taken even
            // though that row's section is S2. L5 matches neither and gets the #ALL row.
            Assert.Equal("N-L2", db.getNomastid("H1", "L2", "S9"));
            Assert.Equal("N-ALL", db.getNomastid("H1", "L5", "S1"));
            Assert.Contains("WHERE Acmastid='H1'", Log[0].CommandText);
        }

        [Fact]
        public void TheTotalBalanceOfASubAccountIgnoresLocationAndOnlyBalanceSheetAccountsSpanYears()
        {
            Load("Account", "BalSheet", 2);
            Load("AcSubSum", "Balance", 75m);
            AccountDB db = new AccountDB();

            Assert.Equal(75m, db.getTotAcBalance("A1", "H1", "S9", "L1", "S1", false));
            // Each call sends two commands, an Account read and then the balance query, hence
            // Log[1] and Log[3]. BalSheet 2 limits the balance to the current year, and with a
            // sub-account given no location filter is applied.
            Assert.EndsWith("where AcmastId ='A1' AND AcHeadId ='H1' AND AcSubID ='S9' AND dt>='2026-04-01'", Log[1].CommandText);

            Load("Account", "BalSheet", 1);
            db.getTotAcBalance("A1", null, "", "L1", "S1", false);
            // BalSheet 1 adds no date bound. With a null head and an empty sub-account, both are
            // dropped, and location and section filter the query instead.
            Assert.EndsWith("where AcmastId ='A1' AND LocID = 'L1' AND SecId ='S1'", Log[3].CommandText);
        }

        [Fact]
        public void TheLocationWiseBalanceCleansTheDateAndTakesTheYearsStart()
        {
            Load("LocSec", "LocSecId,ClBal", "L1", 40m);

            DataSet ds = new AccountDB().getLocWiseBalance("A1", "2026-05-31 18:00", "S1");

            Assert.Equal(40m, ds.Tables[0].Rows[0]["ClBal"]);
            // The 18:00 time is cut from the date, and the year start 2026-04-01 is derived from
            // 2026-05-31.
            Assert.Contains("dbo.AcClBal('A1','2026-05-31','2026-04-01',LocSec.LocSecId,'S1')", Log.Single().CommandText);
        }
    }
}
