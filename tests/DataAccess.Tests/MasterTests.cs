/*
 * Exercises the data-access classes of the general and small masters: AllMast entries, groups and
 * bill sets, parties, temple parties, places, pin codes, IFSC codes, locations with their
 * financial periods, code lists, period slabs, templates, comments, denominations, vehicles, trade
 * config, sub-organisations and tax tables. Save tests post a typed or plain DataSet and check the
 * stamped TNO or TranNo, any parent-list rows, and the log and head-office rows. Duplicate checks
 * are primed with a found row whose id differs from the one saved. The refusal is a DALException
 * for some classes, carrying the text in its message or inner exception, and a plain Exception for
 * others. Lookup tests check how conditions, quotes, parameters and fall-back order reach the SQL.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using SqlServerStandIn;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// General masters, parties, places, locations and the small masters.
    /// </summary>
    public class MasterTests : StandInTest
    {
        /// <summary>
        /// The name Rice's holds an apostrophe so the duplicate check shows its quoting. EntityId
        /// E1 scopes that check, and AllParentId G1 feeds the parent list.
        /// </summary>
        private static AllmastDS NewAllmast()
        {
            AllmastDS ds = new AllmastDS();
            Row(ds.Tables["AllMast"], "AllMastId", "A1", "Name", "Rice's", "EntityId", "E1", "AllParentId", "G1", "Type", 2);
            return ds;
        }

        [Fact]
        public void AllmastSaveWritesTheMasterItsParentListLogAndHeadOfficeData()
        {
            LoadIds("N1");
            Assert.True(new AllmastDB().post(NewAllmast(), EntryEnum.Add));

            // The name check looks for the same name within entity E1, with the quote doubled.
            Assert.Contains("Allmast.Name='Rice''s' AND Allmast.EntityID ='E1'", Sent("SELECT Allmast.AllMastId")[0].CommandText);
            LoggedInsert master = Inserted("AllMast");
            Assert.Equal("Rice's", master["Name"]);
            Assert.Equal("TN5", master["TNO"]);
            // The AllList row links the new master A1 under G1 with SlNo 1, takes the id N1 given
            // to LoadIds and shares the master's TN5.
            LoggedInsert list = Inserted("AllList");
            Assert.Equal(new object[] { "N1", "G1", "A1", 1, "TN5" },
                new[] { list["AllListId"], list["AllParentId"], list["AllMastId"], list["SlNo"], list["TNO"] });
            AssertLoggedAndSentToHo("AllMast", "A1", "Rice's");
        }

        [Fact]
        public void AllmastSaveWithAConnectionStringWritesIntoThatDatabase()
        {
            LoadIds("N1");
            // The connection string's Initial Catalog picks the database, so both the master
            // insert and the head-office row go to Branch2.
            Assert.True(new AllmastDB().post(NewAllmast(), EntryEnum.Add, "Data Source=localhost;Initial Catalog=Branch2"));

            Assert.Equal("Branch2", Sent("INSERT INTO [AllMast]").Single().Database);
            Assert.Equal("Branch2", Sent("INSERT INTO DataForHo").Single().Database);
        }

        [Fact]
        public void AllmastNameTakenInTheEntityIsRefused()
        {
            Load("Allmast", "AllMastId", "A9");

            // The found A9 differs from A1, so the save throws a DALException whose message
            // includes DUPLICATE NAME, before any INSERT.
            DALException e = Assert.Throws<DALException>(() => new AllmastDB().post(NewAllmast(), EntryEnum.Add));

            Assert.Contains("DUPLICATE NAME", e.Message);
            Assert.Empty(Sent("INSERT"));
        }

        [Fact]
        public void AllmastEditRebuildsItsParentList()
        {
            LoadIds("N2");
            Load("AllList", "AllListId,AllMastId,AllParentId", "L7", "A1", "G0");
            AllmastDS ds = NewAllmast();
            // AcceptChanges followed by the name change leaves the row Modified, so the Edit post
            // updates it rather than inserting.
            ds.AcceptChanges();
            ds.AllMast.Rows[0]["Name"] = "Wheat";

            new AllmastDB().post(ds, EntryEnum.Edit);

            // On edit, the old parent link L7 is deleted by key and a new link N2 inserted, and
            // the master is updated by key A1. No GetTranNo command is sent, so no new transaction
            // number is taken.
            Assert.Equal("L7", Param(Sent("DELETE FROM [AllList]").Single(), "@key"));
            Assert.Equal("N2", Inserted("AllList")["AllListId"]);
            Assert.Equal("A1", Param(Sent("UPDATE [AllMast]").Single(), "@key"));
            Assert.Empty(Sent("GetTranNo"));
        }

        [Fact]
        public void AllmastGroupSaveWritesTheGroupWithoutParentList()
        {
            LoadIds("N1");
            Assert.True(new AllmastGroupDB().post(NewAllmast(), EntryEnum.Add));

            Assert.Equal("TN5", Inserted("AllMast")["TNO"]);
            // The group save stamps TNO but sends no command that names AllList.
            Assert.Empty(Sent("AllList"));
            AssertLoggedAndSentToHo("AllMast", "A1", "Rice's");
        }

        [Fact]
        public void PermissionActivitiesAreTheEntitiesOfTheCondition()
        {
            Load("AllMast", "EntityId,Name", "E1", "Rice");

            DataSet ds = new AllPermissionDB().getAllPermissionAct("AllMast", "EntityId='E1'", "AllAct");

            Assert.Equal("Rice", ds.Tables[0].Rows[0]["Name"]);
            string sql = Log.Single().CommandText;
            Assert.Contains("Inner Join Entity", sql);
            // The Entity join supplies the names, and the caller's condition comes before the T=0
            // test.
            Assert.Contains("where AllMast.EntityId='E1' And AllMast.T=0", sql);
        }

        [Fact]
        public void PermissionMastersComeFromTheGivenTableAndAnEmptyConditionTakesAll()
        {
            new AllPermissionDB().getAllPermissionAct("AllMast A", "", "AllMast");

            // The table argument may carry an alias. An empty condition becomes 1=1 after the
            // fixed R, T and type tests.
            Assert.Contains("from AllMast A where R=0 and T=0 and type=2 and 1=1", Log.Single().CommandText);
        }

        [Fact]
        public void PartyLookupByNumberReturnsTheMatchingParties()
        {
            Load("PartyList", "PartyMastId,PartyNo", "P1", "M12");
            string found;

            // "M1'" is matched as a number prefix with its quote doubled. The caller's condition
            // leads the WHERE, and a hit sets found to PARTYNO.
            DataSet ds = new PartyDB().getListByPartyNoOrName("M1'", "PartyList.T=0", out found);

            Assert.Equal("PARTYNO", found);
            Assert.Equal("P1", ds.Tables[0].Rows[0]["PartyMastId"]);
            Assert.Contains("WHERE PartyList.T=0 AND PartyList.PartyNo like 'M1''%'", Log.Single().CommandText);
        }

        [Fact]
        public void PartyLookupFallsBackToTheNameThenToNothing()
        {
            string found;
            DataSet ds = new PartyDB().getListByPartyNoOrName("Ra", "1=1", out found);

            Assert.Equal("", found);
            Assert.Empty(ds.Tables[0].Rows);
            // With nothing loaded, the number query goes first and the name query second; found
            // ends as "" and no rows come back.
            Assert.Contains("PartyList.Name like 'Ra%'", Log[1].CommandText);
        }

        [Fact]
        public void APartysCommunicationAddressIsJoinedOnItsCategory()
        {
            Load("AcSub", "PartyMastId,Name", "P1", "Ravi");

            Assert.Equal("Ravi", new PartyDB().getCommunicationAddress("AcSub.AcMastId='S1'").Tables[0].Rows[0]["Name"]);
            // The address join matches both the party and the party's ComAddressId against the
            // address category, and then left-joins AddressAllK.
            Assert.Contains("ON PartyAll.PartyMastId = AddressAll.PartyMastId  AND PartyAll.ComAddressId = AddressAll.AddcategoryId  LEFT OUTER JOIN AddressAllK",
                Log.Single().CommandText);
        }

        [Fact]
        public void TheCustomerListHoldsThePartiesOfTheParentsSubAccounts()
        {
            Load("PartyAll", "PartyMastId,Name", "P1", "Ravi");

            Assert.Equal("Ravi", new PartyDB().getCustomerListByParentID("H1").Tables[0].Rows[0]["Name"]);
            // The parent id travels as @ParentId into a sub-select of that parent's sub-accounts.
            Assert.Contains("WHERE PartyAll.PartyMastId IN (SELECT AcSub.PartyMastId FROM AcSub WHERE AcSub.AcParentId = @ParentId)", Log.Single().CommandText);
            Assert.Equal("H1", Param(Log.Single(), "@ParentId"));
        }

        [Fact]
        public void PartyMemberNumbersComeFromTheMembershipHead()
        {
            Load("Account", "Pfix", "SH");

            // The Pfix SH of the Account row is read first and written as MemHdPfix for the
            // members under M1. A second UPDATE covers surity rows that have no AcSubId.
            Assert.True(new PartyDB().updatePartyMemberNo("M1"));

            string members = Sent("UPDATE PartyMast").Single().CommandText;
            Assert.Contains("MemHdPfix ='SH'", members);
            Assert.Contains("WHERE ACMAST.ACPARENTID = 'M1'", members);
            Assert.Contains("ACMAST.ACPARENTID = 'M1' where surity.AcSubId  is null", Sent("UPDATE surity").Single().CommandText);
        }

        [Fact]
        public void TemplePartySaveWritesThePartyWithItsTranNo()
        {
            LoadIds("N1");
            TemplePartyMastDS ds = new TemplePartyMastDS();
            Row(ds.Tables["PartyMastTemple"], "PartyMastTempleId", "T1", "PartyNo", "7", "Name", "Ravi");

            Assert.True(new TemplePartyMastDB().post(ds, EntryEnum.Add));

            LoggedInsert party = Inserted("PartyMastTemple");
            // This master stores its transaction number in TranNo, and its log description is
            // DBNull.
            Assert.Equal("TN5", party["TranNo"]);
            Assert.Equal("Ravi", party["Name"]);
            AssertLoggedAndSentToHo("PartyMastTemple", "T1", DBNull.Value);
        }

        [Fact]
        public void TemplePartiesAreListedByTheCondition()
        {
            Load("PartyMastTemple", "PartyMastTempleId,Name", "T1", "Ravi");

            Assert.Equal("Ravi", new TemplePartyMastDB().partyListByCondi("PartyNo='7'").Tables[0].Rows[0]["Name"]);
            // The caller's condition follows R = 0 and ends the query.
            Assert.EndsWith("WHERE R = 0 AND PartyNo='7'", Log.Single().CommandText);
        }

        [Fact]
        public void GodCategoriesAreTheLiveOnes()
        {
            Load("GodCategory", "GodCategoryId,Name", "G1", "Siva");

            Assert.Equal("Siva", new GodDB().getGodCategory().Tables[0].Rows[0]["Name"]);
            // The query keeps only rows with R=0 and T=0.
            Assert.Contains("GodCategory.R=0 and GodCategory.T=0", Log.Single().CommandText);
        }

        /// <summary>
        /// The id is a parameter so that one test can save both a new place and the place the
        /// duplicate lookup finds.
        /// </summary>
        private static PlaceMastDS NewPlace(string id)
        {
            PlaceMastDS ds = new PlaceMastDS();
            Row(ds.Tables["PlaceMast"], "PlaceMastId", id, "PlaceName", "Kollam", "PlaceParentId", "D1");
            return ds;
        }

        [Fact]
        public void PlaceSaveChecksTheNameUnderItsParentAndWritesThePlace()
        {
            LoadIds("N1");
            Assert.True(new PlaceMastDB().post(NewPlace("P1"), EntryEnum.Add));

            // The name check is scoped to the parent D1.
            Assert.Contains("Placemast.PlaceParentId = 'D1' AND Placemast.PlaceName ='Kollam'", Sent("FROM Placemast")[0].CommandText);
            Assert.Equal("TN5", Inserted("PlaceMast")["TNO"]);
            AssertLoggedAndSentToHo("PlaceMast", "P1", "Kollam");
        }

        [Fact]
        public void PlaceNameTakenByAnotherPlaceIsRefusedButNotByItself()
        {
            LoadIds("N1");
            Load("Placemast", "PlaceMastId", "P9");

            // The lookup returns P9. Adding P1 is refused with a DALException, while editing P9
            // succeeds because the id found is its own.
            DALException e = Assert.Throws<DALException>(() => new PlaceMastDB().post(NewPlace("P1"), EntryEnum.Add));
            Assert.Contains("DUPLICATE PLACE NAME", e.Message);
            Assert.True(new PlaceMastDB().post(NewPlace("P9"), EntryEnum.Edit));
        }

        private static PinMastDS NewPin()
        {
            PinMastDS ds = new PinMastDS();
            // The post " Kollam " has spaces on both sides; the check in the save test shows it
            // trimmed to 'Kollam'.
            Row(ds.Tables["PinMast"], "PinMastId", "N7", "PinCode", "691001", "Post", " Kollam ");
            return ds;
        }

        [Fact]
        public void PinSaveChecksThePostAndWritesThePin()
        {
            LoadIds("N1");
            Assert.True(new PinMastDB().post(NewPin(), EntryEnum.Add));

            Assert.Contains("WHERE Post ='Kollam'", Sent("FROM PinMast")[0].CommandText);
            Assert.Equal("691001", Inserted("PinMast")["PinCode"]);
            AssertLoggedAndSentToHo("PinMast", "N7", DBNull.Value);
        }

        [Fact]
        public void PinPostTakenByAnotherPinIsRefused()
        {
            Load("PinMast", "PinMastId", "N9");

            // The lookup returns N9 while the pin is N7, so the edit fails. DUPLICATE POST is the
            // message of the inner exception wrapped in the DALException.
            DALException e = Assert.Throws<DALException>(() => new PinMastDB().post(NewPin(), EntryEnum.Edit));

            Assert.Equal("DUPLICATE POST", e.InnerException.Message);
            Assert.Empty(Sent("INSERT"));
        }

        [Fact]
        public void PinSavedInEntryModeCarriesTheSecurityFlagAndNoLog()
        {
            LoadIds("N1");
            // The third argument lands in the inserted row's T column. This path writes no LogMast
            // but still writes one head-office row.
            Assert.True(new PinMastDB().postEntryMode(NewPin(), EntryEnum.Add, 2));

            Assert.Equal(2, Inserted("PinMast")["T"]);
            Assert.Empty(Sent("LogMast"));
            Assert.Single(Sent("INSERT INTO DataForHo"));
        }

        [Fact]
        public void IfscLookupByCodeReturnsTheMatchingBranches()
        {
            Load("IFSCCodeList", "IFSCMastId,BKName", "SBIN0001", "SBI");
            string column;

            DataSet ds = new IFSCCodeDB().getIFSCCODELIST("SBIN", "R=0", out column);

            Assert.Equal("IFSCMASTID", column);
            Assert.Equal("SBI", ds.Tables[0].Rows[0]["BKName"]);
            // The typed text goes as the @typedString parameter with % appended. IFSCMASTID is
            // tried first, and the out column names the column that matched.
            Assert.Contains("WHERE R=0 AND IFSCCodeList.IFSCMASTID like @typedString", Log.Single().CommandText);
            Assert.Equal("SBIN%", Param(Log.Single(), "@typedString"));
        }

        [Fact]
        public void IfscLookupTriesBankBranchAndMicrInTurn()
        {
            string column;
            // With nothing loaded, each column is tried by one query in the order below, and
            // column ends as "".
            new IFSCCodeDB().getIFSCCODELIST("Kol", "R=0", out column);

            Assert.Equal("", column);
            string[] columns = { "IFSCMASTID", "BKName", "BranchName", "MICRCODE" };
            Assert.Equal(columns.Length, Log.Count);
            for (int i = 0; i < columns.Length; i++)
            {
                Assert.Contains("AND IFSCCodeList." + columns[i] + " like @typedString", Log[i].CommandText);
            }
        }

        /// <summary>
        /// Builds a new location B2 with its financial-year start and end dates; the save uses
        /// these dates to find or open a FinPeriod.
        /// </summary>
        private static LocDS NewLocation()
        {
            LocDS ds = new LocDS();
            Row(ds.Tables["locSec"], "locSecId", "B2", "Name", "Town", "YearStartDt", new DateTime(2026, 4, 1),
                "YearEndDt", new DateTime(2027, 3, 31));
            return ds;
        }

        /// <summary>
        /// Reads the EDt the save stamped on the inserted locSec row and formats it to match the
        /// text of the FinPeriod SQL exactly.
        /// </summary>
        private static string SavedEDt()
        {
            return ((DateTime)Inserted("locSec")["EDt"]).ToString("yyyy-MM-dd HH:mm:ss");
        }

        [Fact]
        public void LocationSaveWritesTheLocationAndOpensItsFinancialYear()
        {
            LoadIds("N1");
            Assert.True(new LocDB().post(NewLocation(), EntryEnum.Add));

            Assert.Equal("Town", Inserted("locSec")["Name"]);
            Assert.Equal("TN5", Inserted("locSec")["TNO"]);
            AssertLoggedAndSentToHo("locSec", "B2", "B2");
            // The save looks for a FinPeriod with the same start and end. Finding none, it inserts
            // #F2627 for L1, carrying the location's EDt.
            Assert.Contains("YearStartDt ='2026-04-01' AND YearEndDt ='2027-03-31'", Sent("SELECT FinPeriodId")[0].CommandText);
            Assert.Contains("VALUES ('#F2627','2026-04-01','2027-03-31','L1','" + SavedEDt() + "','L1')",
                Sent("INSERT INTO FinPeriod").Single().CommandText);
        }

        [Fact]
        public void LocationSaveSendsAnExistingFinancialYearToHeadOfficeInsteadOfAddingIt()
        {
            LoadIds("N1");
            Load("FinPeriod", "FinPeriodId", "#F2627");

            new LocDB().post(NewLocation(), EntryEnum.Add);

            Assert.Empty(Sent("INSERT INTO FinPeriod"));
            // With that FinPeriod found, no insert is sent. A select over FinPeriod carrying the
            // location's EDt goes out instead, and the last head-office row is for #F2627.
            Assert.Contains("EDt='" + SavedEDt() + "'", Sent("from FinPeriod WHERE T = 0")[0].CommandText);
            Assert.Equal("#F2627", Param(Sent("INSERT INTO DataForHo").Last(), "@FactTableId"));
        }

        [Fact]
        public void EntryLocationsAreTheUsersOwnOrThoseRightedToTheHomeLocation()
        {
            // With IsSelectedEntry 1 the list comes from the user's own UserLS rows. With 0 it
            // comes through LocRight for location L1.
            Load("AppUser", "IsSelectedEntry", 1);
            new LocDB().getEntryLocationsByUserID("U2");
            Assert.Contains("UserLS.AppUserID ='U2'", Log.Last().CommandText);

            Load("AppUser", "IsSelectedEntry", 0);
            new LocDB().getEntryLocationsByUserID("U2");
            Assert.Contains("INNER JOIN LocRight", Log.Last().CommandText);
            Assert.Contains("LocRight.LocSecID ='L1'", Log.Last().CommandText);
        }

        [Fact]
        public void OnlyTheHeadOfficeAccountActivityMakesAHeadOffice()
        {
            // AcActId #HOAC makes isHeadOffice true, while #BRDIV gives false.
            Load("LocSec", "AcActId", "#HOAC");
            Assert.True(new LocDB().isHeadOffice("H1"));
            Assert.Contains("LocSecId ='H1'", Log.Single().CommandText);

            Load("LocSec", "AcActId", "#BRDIV");
            Assert.False(new LocDB().isHeadOffice("H1"));
        }

        private static PlCodeMastDS NewPlCode()
        {
            PlCodeMastDS ds = new PlCodeMastDS();
            Row(ds.Tables["Plcodemast"], "PlcodemastId", "C1", "PlcodeName", "Male", "PLEntityId", "#SEX", "IntCode", 1);
            return ds;
        }

        [Fact]
        public void PlCodeSaveChecksTheNameAndWritesTheCode()
        {
            LoadIds("N1");
            Assert.True(new PLCodeMastDB().post(NewPlCode(), EntryEnum.Add));

            Assert.Contains("Plcodename ='Male'", Sent("SELECT PlcodemastId")[0].CommandText);
            Assert.Equal(1, Inserted("Plcodemast")["IntCode"]);
            AssertLoggedAndSentToHo("Plcodemast", "C1", "Male");
        }

        [Fact]
        public void PlCodeNameTakenIsRefused()
        {
            Load("Plcodemast", "PlcodemastId", "C9");

            // Unlike the DALException masters, this refusal is a plain Exception with the bare
            // message.
            Exception e = Assert.Throws<Exception>(() => new PLCodeMastDB().post(NewPlCode(), EntryEnum.Add));

            Assert.Equal("DUPLICATE NAME", e.Message);
        }

        [Fact]
        public void PlCodeListsFilterTheCodesReadOnce()
        {
            Load("PLCodeMast", "PLCodeName,PLEntityId,IntCode", "Male", "#SEX", 1, "Female", "#SEX", 2, "Cash", "#PAY", 3);
            PLCodeMastDB db = new PLCodeMastDB();

            // Both lists come from one query. The rows read by the first call are kept in db, and
            // each call filters them by its condition and sorts by its order: IntCode 1 and 2 for
            // #SEX, and Cash alone for #PAY.
            DataTable sexes = db.getPLCodeList("PLEntityId='#SEX'", "IntCode").Tables[0];
            DataTable pays = db.getPLCodeList("PLEntityId='#PAY'", "IntCode").Tables[0];

            Assert.Equal(new object[] { 1, 2 }, sexes.Rows.Cast<DataRow>().Select(r => r["IntCode"]));
            Assert.Equal("Cash", pays.Rows[0]["PLCodeName"]);
            Assert.Contains("PLCodeMast.type = 2", Log.Single().CommandText);
            // getSaluteByPLGrpCode sends its own query, appending the condition after AND and
            // ordering by PLCodeName.
            db.getSaluteByPLGrpCode("StrCode IS NOT NULL");
            Assert.EndsWith("AND StrCode IS NOT NULL Order by PLCodeMast.PLCodeName", Log.Last().CommandText);
        }

        [Fact]
        public void PeriodSlabSaveWritesTheSlab()
        {
            LoadIds("N1");
            PrdSlabTrDS ds = new PrdSlabTrDS();
            Row(ds.Tables["PrdSlabTr"], "PrdSlabTrId", "S1", "Name", "Quarterly", "FLimit", 100m);

            Assert.True(new PrdSlabTrDB().post(ds, EntryEnum.Add));

            Assert.Equal(100m, Inserted("PrdSlabTr")["FLimit"]);
            AssertLoggedAndSentToHo("PrdSlabTr", "S1", DBNull.Value);
        }

        [Fact]
        public void SlabLookupsPassTheirPeriodAmountAndDate()
        {
            Load("GetPrdSlabTrDet", "PrdSlabTrDetId", "D1");
            Load("PrdSlabTr", "PrdSlabTrId", "S3");
            PrdSlabTrDB db = new PrdSlabTrDB();

            Assert.Equal("D1", db.getPeriodSlab("S1", "2026-04-01", "2026-06-30").Tables[0].Rows[0][0]);
            db.getAmountSlab("S1", 5000m);
            Assert.Equal("S3", db.getTopPrdSlabTrID("T1", "2026-05-02"));

            // The slab id and the two date strings go as parameters in that order, with the dates
            // as DateTime values. The amount goes as @Amt, while the top-slab lookup writes the
            // type and date into the SQL text.
            Assert.Equal(new object[] { "S1", new DateTime(2026, 4, 1), new DateTime(2026, 6, 30) }, Log[0].Parameters.Select(p => p.Value));
            Assert.Equal(5000m, Param(Log[1], "@Amt"));
            Assert.Contains("PrdSlabTypeId ='T1' AND DT <='2026-05-02'", Log[2].CommandText);
        }

        [Fact]
        public void CalculationTemplateSaveWritesItsHeadAndLines()
        {
            LoadIds("N1");
            CalcTmpDS ds = new CalcTmpDS();
            Row(ds.Tables["CalcTmpM"], "CalcTmpMId", "M1", "TmpName", "Interest");
            Row(ds.Tables["CalcTmpD"], "CalcTmpDId", "D1", "CalcTmpMId", "M1", "PrcntRate", 9.5m);

            Assert.True(new CalcTmpDB().post(ds, EntryEnum.Add));

            Assert.Equal("Interest", Inserted("CalcTmpM")["TmpName"]);
            LoggedInsert line = Inserted("CalcTmpD");
            Assert.Equal(9.5m, line["PrcntRate"]);
            // The detail line's LocId, not set by the test, is filled with L1 by the save.
            Assert.Equal("L1", line["LocId"]);
            AssertLoggedAndSentToHo("CalcTmpM", "M1", DBNull.Value);
        }

        [Fact]
        public void CommentSaveWritesTheComment()
        {
            LoadIds("N1");
            CommentMastDS ds = new CommentMastDS();
            Row(ds.Tables["CommentMast"], "CommentMastId", "C1", "Note", "call back", "FactTableId", "V1");

            Assert.True(new CommentMastDB().post(ds, EntryEnum.Add));

            Assert.Equal("call back", Inserted("CommentMast")["Note"]);
            AssertLoggedAndSentToHo("CommentMast", "C1", DBNull.Value);
        }

        private static DataSet NewDenomination()
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add("Denomi");
            t.Columns.Add("DenomiId");
            t.Columns.Add("LocId");
            t.Columns.Add("Dt", typeof(DateTime));
            t.Columns.Add("OpCash", typeof(decimal));
            t.Columns.Add("R", typeof(int));
            t.Columns.Add("EDt", typeof(DateTime));
            // Only four values are given, so R and EDt stay null for the save to fill.
            t.Rows.Add("D1", "L1", new DateTime(2026, 5, 2), 250m);
            return ds;
        }

        [Fact]
        public void DenominationSaveChecksTheDayOfTheLocationAndWritesIt()
        {
            LoadIds("N1");
            Assert.True(new DenomiDB().post(NewDenomination(), EntryEnum.Add));

            // The duplicate check is per location and day.
            Assert.Contains("LocId ='L1' AND Dt ='2026-05-02'", Sent("SELECT DenomiId")[0].CommandText);
            Assert.Equal(250m, Inserted("Denomi")["OpCash"]);
            AssertLoggedAndSentToHo("Denomi", "D1", DBNull.Value);
        }

        [Fact]
        public void DenominationOfADayAlreadyCountedIsRefusedButMayBeDeleted()
        {
            LoadIds("N1");
            Load("Denomi", "DenomiId", "D9");

            // The found D9 refuses the add with DUPLICATE ENTRY inside a DALException, yet a
            // Delete of the same row still returns true.
            DALException e = Assert.Throws<DALException>(() => new DenomiDB().post(NewDenomination(), EntryEnum.Add));
            Assert.Equal("DUPLICATE ENTRY", e.InnerException.Message);
            Assert.True(new DenomiDB().post(NewDenomination(), EntryEnum.Delete));
        }

        [Fact]
        public void VehicleSaveWritesTheVehicle()
        {
            LoadIds("N1");
            VehicleMastDS ds = new VehicleMastDS();
            Row(ds.Tables["VehicleMast"], "VehicleMastId", "V1", "VehicleNo", "KL-02", "VehicleName", "Van");

            Assert.True(new VehicleMastDB().post(ds, EntryEnum.Add));

            Assert.Equal("KL-02", Inserted("VehicleMast")["VehicleNo"]);
            AssertLoggedAndSentToHo("VehicleMast", "V1", "Van");
        }

        /// <summary>
        /// Builds bill type B1 under parent G1 with one BillTypeSet row; the save writes both, plus
        /// the parent link.
        /// </summary>
        private static BillSetDS NewBillSet()
        {
            BillSetDS ds = new BillSetDS();
            Row(ds.Tables["AllMast"], "AllMastId", "B1", "Name", "Sales", "EntityId", "#BT", "AllParentId", "G1");
            Row(ds.Tables["BillTypeSet"], "BillTypeSetId", "S1", "AllMastId", "B1", "IsLineNar", 1);
            return ds;
        }

        [Fact]
        public void BillSetSaveWritesTheBillTypeItsSettingsAndParentList()
        {
            LoadIds("N1");
            Assert.True(new BillSetDB().post(NewBillSet(), EntryEnum.Add));

            Assert.Equal("TN5", Inserted("AllMast")["TNO"]);
            Assert.Equal(1, Inserted("BillTypeSet")["IsLineNar"]);
            LoggedInsert list = Inserted("AllList");
            Assert.Equal(new object[] { "G1", "B1" }, new[] { list["AllParentId"], list["AllMastId"] });
            AssertLoggedAndSentToHo("AllMast", "B1", "Sales");
            // Exactly one head-office row has FactTable AllList, for the new parent link.
            Assert.Single(Sent("INSERT INTO DataForHo"), c => "AllList".Equals(Param(c, "@FactTable")));
        }

        [Fact]
        public void BillSetNameTakenIsRefused()
        {
            Load("Allmast", "AllMastId", "B9");

            // The found B9 makes the add fail with a plain Exception.
            Exception e = Assert.Throws<Exception>(() => new BillSetDB().post(NewBillSet(), EntryEnum.Add));

            Assert.Equal("DUPLICATE NAME", e.Message);
        }

        [Fact]
        public void ABillTypeWithNoSettingsNeitherLocksAfterPrintNorHasASaveType()
        {
            // Neither lookup finds a row, so lock-after-print is false and the save type is 0.
            Assert.False(new BillSetDB().isLockAfterPrint("B1"));
            Assert.Equal(0, new BillSetDB().getSaveType("B1"));
        }

        [Fact]
        public void TradeConfigItemHasTheAccountsOfTheTaxRateOrNone()
        {
            Load("Tradeconfig", "TradeHeadId,TradeSubId,VatHeadId", "H1", null, "V1");
            // The tax rate 12.5 is written into the query, and the null TradeSubId becomes "" in
            // the item.
            Common.Model.BillItem item = new BillSetDB().getTradeConfigItAcmastId("B1", 12.5);
            Assert.Equal(new[] { "H1", "", "V1" }, new[] { item.acmastID, item.acsubID, item.vatAcmastID });
            Assert.Contains("Tradeconfig.AllMastId = 'B1' AND Tradeconfig.TaxRate = 12.5", Log.Single().CommandText);

            Load("Tradeconfig", "TradeHeadId");
            // With no row, all three account ids come back as "".
            item = new BillSetDB().getTradeConfigItAcmastId("B1", 12.5);
            Assert.Equal(new[] { "", "", "" }, new[] { item.acmastID, item.acsubID, item.vatAcmastID });
        }

        [Fact]
        public void DocumentTypeNumberingIsItsNoMast()
        {
            Load("DocTrType", "NomastId", "NM1");

            Assert.Equal("NM1", new DocTrTypeDB().getNoID("D1"));
            Assert.Contains("DocTrType.DocTrTypeId='D1'", Log.Single().CommandText);
        }

        /// <summary>
        /// The base query already ends in WHERE R = 0, so the lookups append with AND, and the full
        /// list is this text unchanged.
        /// </summary>
        private const string OrgList = "SELECT OrgId, OrgNo, Name FROM SubOrg WHERE R = 0";

        [Fact]
        public void SubOrganisationLookupByNumberReturnsTheMatches()
        {
            Load("SubOrg", "OrgId,OrgNo", "O1", "71");
            string field;

            // When the number prefix matches, the out field returns the column name passed in,
            // OrgNo.
            DataSet ds = new SubOrgNoHelperDB().getListByOrgNoOrName("7'", OrgList, "OrgNo", "Name", out field);

            Assert.Equal("OrgNo", field);
            Assert.Equal("O1", ds.Tables[0].Rows[0]["OrgId"]);
            Assert.Equal(OrgList + " AND OrgNo like '7''%'", Log.Single().CommandText);
        }

        [Fact]
        public void SubOrganisationLookupFallsBackToTheNameThenTheWholeList()
        {
            string field;
            new SubOrgNoHelperDB().getListByOrgNoOrName("Ra", OrgList, "OrgNo", "Name", out field);
            Assert.Equal("", field);
            // The number is tried first, then the name, and then the bare list.
            Assert.Equal(new[] { OrgList + " AND OrgNo like 'Ra%'", OrgList + " AND Name like 'Ra%'", OrgList }, Log.Select(c => c.CommandText));

            new SubOrgNoHelperDB().getIdAndNameByNoOrName("O'1", "SELECT OrgId FROM SubOrg", "OrgNo", "Name", null);
            // This base query has no WHERE, so one is added. The quote in O'1 is doubled, and the
            // null condition becomes 1=1.
            Assert.Equal("SELECT OrgId FROM SubOrg WHERE Name='O''1' AND 1=1", Log.Last().CommandText);
        }

        [Fact]
        public void TaxActSaveWritesTheAct()
        {
            LoadIds("N1");
            TaxActDS ds = new TaxActDS();
            Row(ds.Tables["TaxAct"], "TaxActId", "X1", "TaxCode", "1006", "Name", "Rice", "GS", "G");

            Assert.True(new TaxActDB().post(ds, EntryEnum.Add));

            Assert.Equal("1006", Inserted("TaxAct")["TaxCode"]);
            AssertLoggedAndSentToHo("TaxAct", "X1", "Rice");
        }

        [Fact]
        public void TaxLookupsListTheLiveRowsOfTheirCondition()
        {
            Load("TaxSection", "TaxSectionId", "S1");
            Load("TDSNature", "TDSNatureId", "N1");
            Load("TDSPartyClass", "TDSPartyClassId", "C1");

            Assert.Single(new TaxSectionDB().getTaxSectionList("TaxActId='A1'").Tables[0].Rows);
            Assert.Single(new TDSNatureDB().getByTDSNentityID("E'1").Tables[0].Rows);
            Assert.Single(new TDSPartyClassDB().getTDSPartyClassList("Code='C'").Tables[0].Rows);

            // Each lookup keeps TYPE = 2, appends its condition and orders by its own name column;
            // the TDS nature lookup takes an entity id and doubles its quote.
            Assert.Contains("TYPE = 2 AND TaxActId='A1' ORDER BY SectionName", Log[0].CommandText);
            Assert.Contains("TDSNEntityId ='E''1'", Log[1].CommandText);
            Assert.Contains("TYPE = 2  AND  Code='C' ORDER BY ClassName", Log[2].CommandText);
        }
    }
}
