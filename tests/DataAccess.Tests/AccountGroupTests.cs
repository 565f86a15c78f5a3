/*
 * Exercises the account-side data-access classes: groups, sub-accounts, branch accounts,
 * references, party heads, other-language names, links, permissions and elements. Each test primes
 * the database's replies with Load and LoadIds, builds an input DataSet and calls one post or read
 * method. It then inspects the commands that went out: SQL text, parameters and the column values
 * of each INSERT. Saves are checked for the transaction number and location they stamp and for
 * their log and head-office rows, and reads for how the caller's condition and quoted values land
 * in the query. Refusals are checked for the exception message and for the absence of any INSERT,
 * and Plain, LoadManualNumbering and NewSubAccount build inputs that several tests share.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Jobs 9 to 18: groups, sub-accounts, references, party heads, unicode names, links, permissions, branch accounts, elements.
    /// </summary>
    public class AccountGroupTests : StandInTest
    {
        /// <summary>A caller's plain DataSet of one new row; a null value makes an int column left for the save to fill.</summary>
        private static DataSet Plain(string table, string columns, params object[] values)
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add(table);
            // Names are split on commas without trimming, so the list must hold no spaces, and
            // values needs one entry per name, in the same order.
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
            {
                // Each column takes the runtime type of its value, so "MEM" makes a string column.
                // A null value has no type to copy, so it gets int, which lets the save later
                // store a number there, as R = 0 in the party-head and element tests.
                t.Columns.Add(names[i], values[i] == null ? typeof(int) : values[i].GetType());
            }
            // The row goes in as Added with its nulls as DBNull, so a post with EntryEnum.Add sees
            // a new row whose blank columns it may fill.
            t.Rows.Add(values);
            return ds;
        }

        /// <summary>The rows NomastDB reads to build a manual account number: a mask of the number alone, 4 wide.</summary>
        private static void LoadManualNumbering()
        {
            LoadIds("LG1");
            Load("LocSec", "BrPfix", "B");
            Load("NoMastMask", "NoMaskId", "M1");
            // The single mask detail row is 4 wide, has "0" as its prefix character and no
            // separator. This is what turns the sub-account's Vcno 12 into the Account "0012" that
            // the save tests assert.
            Load("NoMaskDet", "NoElementType,NoElementOrd,ElementWidth,PrefixChar,Saparator,SaparatorPosition", 5, 1, 4, "0", null, null);
        }

        /// <summary>
        /// Builds one new sub-account S1 under parent H1 with Pfix BR and Vcno 12, plus its AcExtra
        /// row; the branch-account save replaces the S1 id with one it builds itself.
        /// </summary>
        private static SubAccountDS NewSubAccount()
        {
            SubAccountDS ds = new SubAccountDS();
            Row(ds.Tables["Acmast"], "AcMastId", "S1", "AcParentId", "H1", "Name", "Ravi", "NomastId", "NM1", "NoEntryType", 1,
                "Pfix", "BR", "Vcno", 12, "SecId", "S1");
            // The extra row carries no AcMastId; the save copies the account's id into both its
            // AcMastId and AcSubBaseId, as the AcExtra assertions show.
            Row(ds.Tables["AcExtra"], "ActiveType", "1");
            return ds;
        }

        [Fact]
        public void SavingANewGroupStampsItsTranNoAndLogsItsName()
        {
            LoadIds("LG1");
            AccountGroupDS ds = new AccountGroupDS();
            Row(ds.Tables["Acmast"], "AcMastId", "G1", "Account", "Deposits", "Type", 1);

            // The row sets neither TNO nor LocId, so the TN5 and L1 checked below are stamped in
            // by the save, and the group's Account text becomes the log description.
            Assert.True(new AccountGroupDB().post(ds, EntryEnum.Add));

            LoggedInsert group = Inserted("Acmast");
            Assert.Equal("G1", group["AcMastId"]);
            Assert.Equal("TN5", group["TNO"]);
            Assert.Equal("L1", group["LocId"]);
            AssertLoggedAndSentToHo("Acmast", "G1", "Deposits");
        }

        [Fact]
        public void MovingAGroupChainsItsChildrenUnderTheNewParentAndLooksUpChildrenOfTheOldActivity()
        {
            LoadIds("N1");
            Load("AccountGrp", "AcParentId,RefAcmastId,AcSuperId,AcActId,BalSheet,DrCr", null, "R1", "S1", "ACT", 1, 0);
            // Two AcList children of G1 come back with Slno 2 and then 1. The save re-inserts them
            // under G2 in that same order with each Slno raised by one, giving 3 and 2, and the
            // first new link takes the id N1.
            Load("Aclist", "AcParentId,AcMastId,Slno", "G1", "A7", 2, "G1", "A8", 1);
            AccountGroupDS ds = new AccountGroupDS();
            Row(ds.Tables["Acmast"], "AcMastId", "G1", "Account", "Deposits", "RefAcMastId", "R1", "AcSuperId", "S1", "AcActId", "ACT",
                "BalSheet", 1, "DrCr", 0, "LocId", "L1");
            // AcceptChanges makes the row Unchanged, so the two assignments below mark it Modified
            // while keeping ACT as the original AcActId. The child lookup checked last uses that
            // original activity together with the group's own id G1, and one AcList read feeds the
            // re-linking.
            ds.AcceptChanges();
            ds.Tables["Acmast"].Rows[0]["AcParentId"] = "G2";
            ds.Tables["Acmast"].Rows[0]["AcActId"] = "ACT2";

            Assert.True(new AccountGroupDB().post(ds, EntryEnum.Edit));

            var links = Sent("INSERT INTO [AcList]").Select(c => new LoggedInsert(c)).ToList();
            Assert.Equal("N1", links[0]["AcListId"]);
            Assert.Equal("G2", links[0]["AcParentId"]);
            Assert.Equal(new object[] { "A7", "A8" }, links.Select(l => l["AcMastId"]));
            Assert.Equal(new object[] { 3, 2 }, links.Select(l => l["Slno"]));
            Assert.Single(Sent("SELECT AcList.AcParentId,AcList.AcMastId,AcList.Slno FROM Aclist"));
            Assert.Equal("G1", Param(Sent("UPDATE [Acmast]").Single(), "@key"));
            Assert.Contains("AcParentId ='G1' AND AcActId = 'ACT'", Sql("SELECT AcMastId FROM Acmast"));
        }

        [Fact]
        public void SavingASubAccountNumbersItAndLinksItsExtraRow()
        {
            LoadManualNumbering();
            SubAccountDS ds = NewSubAccount();

            Assert.True(new SubAccountDB().post(ds, EntryEnum.Add));

            LoggedInsert account = Inserted("Acmast");
            // Vcno 12 passed through the 4-wide mask gives "0012". That becomes the Account here
            // and, further down, the log description, in place of the name.
            Assert.Equal("0012", account["Account"]);
            Assert.Equal("L1", account["LocId"]);
            Assert.Equal("TN5", account["TNO"]);
            LoggedInsert extra = Inserted("AcExtra");
            // Both link columns of the extra row hold the new account's id S1.
            Assert.Equal("S1", extra["AcMastId"]);
            Assert.Equal("S1", extra["AcSubBaseId"]);
            Assert.Equal("0012", Inserted("LogMast")["LogDesc"]);
            Assert.Equal("S1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void SubAccountsOfAParentAreTheLiveOrTheGivenT()
        {
            Load("AcSub", "AcMastId,Account", "S1", "0012");
            SubAccountDB db = new SubAccountDB();

            // With only the parent id, the query keeps AcSub.T=0; the overload with a second
            // argument puts that value in the T test instead.
            Assert.Equal("0012", db.getByAcParentID("H1").Tables[0].Rows[0]["Account"]);
            db.getByAcParentID("H1", 1);

            Assert.EndsWith("where AcSub.Type=3 and AcSub.AcParentId ='H1' and AcSub.T=0", Log[0].CommandText);
            Assert.EndsWith("and AcSub.T=1", Log[1].CommandText);
        }

        [Fact]
        public void ABalanceConditionOnTheSubAccountStatusBecomesTheClosingBalanceAtTheDate()
        {
            Load("AcSubAll", "AcMastId,Account", "S1", "0012");

            // The balance condition names LedgBalance.Bal but, as the check below shows, becomes
            // the closing balance from dbo.SubAcClBal at the as-on date, with ISNULL turning a
            // missing balance into 0. The rows are ordered by print order, prefix, number and
            // suffix.
            DataSet status = new SubAccountDB().getSubAcBalStatus("AcSubAll.AcParentId='H1'", "2026-06-30", "LedgBalance.Bal > 0", null);

            Assert.Equal("0012", status.Tables[0].Rows[0]["Account"]);
            Assert.EndsWith("WHERE AcSubAll.AcParentId='H1' AND ISNULL(dbo.SubAcClBal(AcSubAll.AcmastId,AcSubAll.AcParentId,'2026-06-30','2026-04-01','#ALL','#ALL'),0) > 0 " +
                "ORDER BY AcSubAll.PrintOrder,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix", Sql("FROM AcSubAll"));
        }

        [Fact]
        public void OpeningBalancesAreSidedByTheAccountsSuperGroup()
        {
            // Three sub-accounts sit under different super groups. S1 (share capital) has OpAmt
            // 500, S2 (loans) has OpCr 100 and OpDr 300, and S3 (deposit liabilities) has OpAmt
            // -50; only S1 carries an OpIntDt and a BmrNo.
            Load("AcSub", "AcMastId,AcSuperId,OpAmt,OpCr,OpDr,OpInt,OpProduct,OpActualInt,OpPaidInt,OpIntDiff,DivDue,OpPInt,OpIntDt,LastTranDt,BmrNo,BmrDt",
                "S1", "#ACMASSHARECAPITAL", 500m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, "2026-04-01", null, "BM7", null,
                "S2", "#ACMASLOANS", 0m, 100m, 300m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, null, null, null, null,
                "S3", "#ACMASDEPOSITLIABILITIES", -50m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, null, null, null, null);
            DataSet list = new SubAccountOPBalDB().getAcSubOpBalList("AcSub.AcParentId='H1'", "AcSub.Account");
            Assert.EndsWith("WHERE AcSub.AcParentId='H1' ORDER BY AcSub.Account", Sql("FROM AcSub"));

            // The list just read is passed back unchanged, and one Update AcOP goes out per row in
            // list order. S1's 500 lands wholly in OpCr, S2's OpAmt becomes 300 - 100 = 200, and
            // S3's -50 becomes OpDr 50 with OpCr 0.
            Assert.True(new SubAccountOPBalDB().updateOpBal(list));

            var updates = Sent("Update AcOP");
            Assert.StartsWith("Update AcOP Set OpAmt = 500, OpCr =500, OpDr =0,", updates[0].CommandText);
            Assert.EndsWith(",OpIntDt = '2026-04-01' WHERE R = 0 AND T = 0 AND AcmastId ='S1'", updates[0].CommandText);
            Assert.StartsWith("Update AcOP Set OpAmt = 200, OpCr =100, OpDr =300,", updates[1].CommandText);
            Assert.EndsWith("WHERE R = 0 AND T = 0 AND AcmastId ='S2'", updates[1].CommandText);
            Assert.StartsWith("Update AcOP Set OpAmt = -50, OpCr =0, OpDr =50,", updates[2].CommandText);
            // The BmrNo BM7 of S1 is written to AcExtra, keyed on S1 alone.
            Assert.Contains("BMRNO ='BM7'", Sql("Update AcExtra"));
            Assert.EndsWith("AcmastId ='S1'", Sql("Update AcExtra"));
        }

        [Fact]
        public void PendingReferencesOfAPartyAreReadForItsSubAccountWhenGiven()
        {
            Load("AcRefSum", "AcRefMastId,RefNo,Bal", "R1", "B/7", 250m);

            // The apostrophe in S'1 is doubled in the query. Passing null for the sub-account
            // drops the AcSubId test and leaves the extra spaces the concatenation produces.
            DataSet pending = new AcRefDB().getAcRefPendingListByParty("A1", "S'1");
            new AcRefDB().getAcRefPendingListByParty("A1", null);

            Assert.Equal("B/7", pending.Tables[0].Rows[0]["RefNo"]);
            Assert.Contains("Where AcRefSum.AcMastId='A1'  And AcRefSum.AcSubId='S''1'  And AcRefSum.Bal<>0", Log[0].CommandText);
            Assert.Contains("Where AcRefSum.AcMastId='A1'   And AcRefSum.Bal<>0", Log[1].CommandText);
        }

        [Fact]
        public void TheReferenceSubLedgerKeepsBillsWithoutANarration()
        {
            Load("Billmast", "BillmastId,Narration", "B1", null);

            Assert.Equal("B1", new AcRefDB().getAcRefSubLedger("AcRefDet.AcSubId='S1'", "").Tables[0].Rows[0]["BillmastId"]);
            // The narration's R test sits in the join's ON clause rather than in the WHERE, and
            // B1, whose narration is null, still comes back.
            Assert.Contains("ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 ", Log.Single().CommandText);
            Assert.Contains("WHERE Billmast.R = 0 AND Billmast.T = 0 AND AcRefDet.AcSubId='S1' ORDER BY", Log.Single().CommandText);
        }

        [Fact]
        public void OnAccountBalancesAreReadFromTheReferenceSums()
        {
            Load("AcRefSum", "AcMastId,AcSubId,AcRefMastId,Bal", "A1", "S1", null, 40m);

            DataSet onAccount = new AcRefDB().getAcRefPendingOnAcListByParty("A1", "S1");

            Assert.Equal(40m, onAccount.Tables[0].Rows[0]["Bal"]);
            // On-account rows are those for the party and sub-account with a non-zero Bal and no
            // reference master (AcRefMastid IS NULL).
            Assert.Contains("Where AcRefSum.AcMastId='A1'  And AcRefSum.AcSubId='S1' And Bal<>0 and AcRefSum.AcRefMastid IS NULL", Log[0].CommandText);
        }

        [Fact]
        public void SavingAPartyHeadChecksItsPrefixAndPreparesTheRow()
        {
            LoadIds("HO1");
            // R is null, so its column is int, and LocId is empty; the save fills them with 0 and
            // L1.
            DataSet ds = Plain("AcPartyHead", "AcPartyHeadId,AcPartyHdPfix,R,LocId", "P1", "MEM", null, "");

            Assert.True(new AcPartyHeadDB().post(ds, EntryEnum.Add));

            // The prefix check looks for a head holding MEM. None is loaded, so the save goes on
            // to insert.
            Assert.EndsWith("where AcPartyHead.AcPartyHdPfix ='MEM'", Sql("SELECT AcPartyHeadId"));
            LoggedInsert head = Inserted("AcPartyHead");
            Assert.Equal("P1", head["AcPartyHeadId"]);
            Assert.Equal(0, head["R"]);
            Assert.Equal("L1", head["LocId"]);
            Assert.Equal("P1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void APartyHeadPrefixHeldByAnotherHeadIsRefused()
        {
            // The prefix lookup returns P9, a head other than P1. The save therefore throws a
            // plain Exception and sends no INSERT.
            Load("AcPartyHead", "AcPartyHeadId", "P9");
            DataSet ds = Plain("AcPartyHead", "AcPartyHeadId,AcPartyHdPfix,R,LocId", "P1", "MEM", null, "");

            Exception refused = Assert.Throws<Exception>(() => new AcPartyHeadDB().post(ds, EntryEnum.Add));

            Assert.Equal("DUPLICATE SEARCHPFIX", refused.Message);
            Assert.Empty(Sent("INSERT"));
        }

        [Fact]
        public void SavingAnAccountNameInAnotherLanguageLogsIt()
        {
            LoadIds("LG1");
            AcUnicodeDS ds = new AcUnicodeDS();
            Row(ds.Tables["AcUnicode"], "AcUnicodeId", "U1", "AcMastId", "A1", "Lang", "KN");

            Assert.True(new AcUnicodeDB().post(ds, EntryEnum.Add));

            LoggedInsert name = Inserted("AcUnicode");
            Assert.Equal("A1", name["AcMastId"]);
            Assert.Equal("L1", name["LocId"]);
            // The log row's FactTableId is the AcUnicode id U1, not the account A1.
            Assert.Equal("U1", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("U1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void ClosedAccountsAreAllowedForALinkOnlyWhenItsRowSaysSo()
        {
            Load("AcLinkHasSub", "AllowClosedAc", 1);
            // The found row's AllowClosedAc is returned, and the quote in H'1 is doubled. When no
            // row comes back, the method returns 0.
            Assert.Equal(1, new AcLinkHasSubDB().getAllowClosedAc("A1", "H'1"));
            Assert.EndsWith("AND AcmastId ='A1' AND AcHeadId ='H''1'", Log[0].CommandText);

            Load("AcLinkHasSub", "AllowClosedAc");
            Assert.Equal(0, new AcLinkHasSubDB().getAllowClosedAc("A1", "H1"));
        }

        [Fact]
        public void PermissionListsAreActivitiesOrAccountsOfTheGivenTable()
        {
            Load("acact", "AcActId,Name", "#BANK", "Bank");

            // The third argument picks the query shape. AcAct wraps the given table in a subquery
            // aliased ac and replaces an empty condition with 1=1. acmast gives a plain
            // id-and-account list ordered by Account. Both keep R=0, T=0 and type=2.
            DataSet acts = new AcPermissionDB().getAcPermissionAct("Account", "", "AcAct");
            new AcPermissionDB().getAcPermissionAct("AcMast", "AcMast.AcActId='#BANK'", "acmast");

            Assert.Equal("Bank", acts.Tables[0].Rows[0]["Name"]);
            Assert.Contains("from Account where R=0 and T=0 and type=2 and 1=1 ) as ac", Log[0].CommandText);
            Assert.Equal("select AcMast.AcMastId,AcMast.Account from AcMast where R=0 and T=0 and type=2 and AcMast.AcActId='#BANK'  order by  AcMast.Account",
                Log[1].CommandText);
        }

        [Fact]
        public void SavingABranchAccountBuildsItsIdFromItsNumber()
        {
            LoadManualNumbering();
            SubAccountDS ds = NewSubAccount();

            Assert.True(new BranchAcDB().post(ds, EntryEnum.Add));

            // Before inserting, the save looks for an account with the same parent and the
            // formatted number "0012".
            Assert.EndsWith("AcMast.AcparentId ='H1' AND  AcMast.Account ='0012'", Sql("SELECT Acmast.AcMastId from AcMast"));
            LoggedInsert account = Inserted("Acmast");
            // The save builds the new id, which is also used for AcExtra, the log and the
            // head-office row. Among its underscore-separated parts are the parent H1, the Pfix BR
            // and the Vcno 12.
            Assert.Equal("C9_H1_B_B_BR_12_", account["AcMastId"]);
            Assert.Equal("0012", account["Account"]);
            LoggedInsert extra = Inserted("AcExtra");
            Assert.Equal("C9_H1_B_B_BR_12_", extra["AcMastId"]);
            Assert.Equal("C9_H1_B_B_BR_12_", extra["AcSubBaseId"]);
            Assert.Equal("C9_H1_B_B_BR_12_", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("C9_H1_B_B_BR_12_", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void ABranchAccountNumberHeldByAnotherAccountIsRefused()
        {
            LoadManualNumbering();
            // The number lookup returns X9, so the number counts as held by another account.
            Load("AcMast", "AcMastId", "X9");

            Exception refused = Assert.Throws<Exception>(() => new BranchAcDB().post(NewSubAccount(), EntryEnum.Add));

            Assert.Equal("DUPLICATE NUMBER", refused.Message);
            Assert.Empty(Sent("INSERT"));
        }

        [Fact]
        public void ABranchAccountWithoutANumberIsRefused()
        {
            SubAccountDS ds = NewSubAccount();
            ds.Tables["Acmast"].Rows[0]["Account"] = "0012";
            // Account is set but the number is cleared. The Edit then fails with the same
            // DUPLICATE NUMBER message, though no other row is loaded.
            ds.Tables["Acmast"].Rows[0]["Vcno"] = DBNull.Value;

            Exception refused = Assert.Throws<Exception>(() => new BranchAcDB().post(ds, EntryEnum.Edit));

            Assert.Equal("DUPLICATE NUMBER", refused.Message);
        }

        [Fact]
        public void SavingAnElementLinkPreparesItAndLogsIt()
        {
            LoadIds("LG1");
            // R is null and LocId empty, as in the party-head test. The save sets them to 0 and L1
            // and logs under FactTable ElementAc.
            DataSet ds = Plain("ElementAc", "ElementAcId,ElementId,VoAcMastId,R,LocId", "E1", "#INT", "A5", null, "");

            Assert.True(new ElementAcDB().post(ds, EntryEnum.Add));

            LoggedInsert link = Inserted("ElementAc");
            Assert.Equal("A5", link["VoAcMastId"]);
            Assert.Equal(0, link["R"]);
            Assert.Equal("L1", link["LocId"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("ElementAc", log["FactTable"]);
            Assert.Equal("E1", log["FactTableId"]);
            Assert.Equal("E1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void AnElementsAccountFallsBackFromTheAccountToItsActivityThenItsSuperGroup()
        {
            Load("Account", "AcActId", "X");
            Assert.Equal("", new ElementDB().getElementAccount("A1", "#INT"));
            // Each ElementAc query is cut just after the quoted element id; "#INT'" is five
            // characters long, hence the + 5, leaving only the clause that differs.
            string[] asked = Sent("FROM ElementAc").Select(c => c.CommandText.Substring(c.CommandText.IndexOf("#INT'") + 5)).ToArray();
            // With no ElementAc match, three queries go out in turn: by account A1, by the
            // activity X read from the Account row, then by AcSuperID 'X'. All of them miss, so
            // the result is "".
            Assert.Equal(new[] { " AND AcMastID ='A1'", " AND AcActId ='X'", " AND AcSuperID ='X'" }, asked);

            // Once an ElementAc row is loaded, the account-level lookup finds V7 and returns it.
            Load("ElementAc", "VoAcmastID", "V7");
            Assert.Equal("V7", new ElementDB().getElementAccount("A1", "#INT"));
        }

        [Fact]
        public void AnElementWithNoRowHasNoType()
        {
            // With no element row, the type is the empty string.
            Assert.Equal("", new ElementDB().getElementType("E9"));
        }
    }
}
