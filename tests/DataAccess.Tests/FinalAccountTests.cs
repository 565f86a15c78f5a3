/*
 * Covers FinalAcDB, LinkListDB and RepAcLinkDB through the SQL they send and the rows they return.
 * Year-wise balances are prepared and forwarded as DataForHo data, and the empty year-wise DataSet
 * is keyed by id. Opening profit is read from ywise or from voucher depending on the location and
 * the books' begin date, and provision entries choose a voucher type and a location filter. Linked
 * lists put quoted filters into the SQL text. Report account links are logged and forwarded, and a
 * print order is written only on edit.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Jobs 19 to 21: final accounts, linked lists, report account links.
    /// </summary>
    public class FinalAccountTests : StandInTest
    {
        [Fact]
        public void SavingYearWiseBalancesPreparesTheRowsAndSendsThemToHeadOffice()
        {
            LoadIds("HO1");
            DataSet ds = new DataSet();
            DataTable ywise = ds.Tables.Add("ywise");
            ywise.Columns.Add("ywiseId");
            ywise.Columns.Add("Cr", typeof(decimal));
            ywise.Columns.Add("R", typeof(int));
            ywise.Columns.Add("LocId");
            // R and LocId are left null, so the 0 and L1 seen in the insert come from post
            // preparing the rows.
            ywise.Rows.Add("Y1", 900m, null, null);

            Assert.True(new FinalAcDB().post(ds, EntryEnum.Add));

            LoggedInsert row = Inserted("ywise");
            Assert.Equal(900m, row["Cr"]);
            Assert.Equal(0, row["R"]);
            Assert.Equal("L1", row["LocId"]);
            var sent = Sent("INSERT INTO DataForHo").Single();
            Assert.Equal("ywise", Param(sent, "@FactTable"));
            Assert.Equal("Y1", Param(sent, "@FactTableId"));
        }

        [Fact]
        public void TheEmptyYearWiseDataSetAsksForNoRowsAndIsKeyedById()
        {
            Load("Ywise", "YwiseId,Cr", "Y1", 900m);

            DataSet ds = new FinalAcDB().getYwiseEmptyDS();

            // The where 1=2 clause returns the columns with no rows even though Y1 is loaded, and
            // the table in the DataSet is named in lower case.
            Assert.Equal("Select * from Ywise  where 1=2 ", Log.Single().CommandText);
            Assert.Equal("YwiseId", ds.Tables["ywise"].PrimaryKey.Single().ColumnName);
        }

        [Fact]
        public void ProfitAtYearStartIsLastYearsCarriedProfitUnlessTheBooksBeginThatYear()
        {
            Load("ywise", "Profit", 150m);
            Load("voucher", "Profit", 40m);
            // With location #ALL the profit comes from ywise on the day before the year start; for
            // L2, whose loaded BookBeginDT equals the year start, it is read from vouchers dated
            // before that start.
            Load("LocSec", "BookBeginDT", "2026-04-01");
            FinalAcDB finalAc = new FinalAcDB();

            Assert.Equal(150m, finalAc.opNetProfitAtYearStart("2026-04-01", "#ALL", "#ALL", "2020-04-01"));
            var carried = Log.Last();
            // #ALL for the location becomes the filter 1=1, and a given location becomes LocId
            // =@locId.
            Assert.Contains("from ywise where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt=@dt AND 1=1", carried.CommandText);
            Assert.Equal("2026-03-31", Param(carried, "@dt"));

            Assert.Equal(40m, finalAc.opNetProfitAtYearStart("2026-04-01", "L2", "#ALL", "2020-04-01"));
            var booked = Log.Last();
            Assert.Contains("from voucher where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt<@dt AND LocId =@locId", booked.CommandText);
            Assert.Equal("2026-04-01", Param(booked, "@dt"));
            Assert.Equal("L2", Param(booked, "@locId"));
        }

        [Fact]
        public void ProvisionEntriesTakeTheVoucherTypeOfTheirKindAndTheLocationUnlessAll()
        {
            Load("ProvTrMast", "EffectCode,Dr", "E1", 10m);

            // The last argument picks the voucher type: 1 binds @vcTypeId #401 and 0 binds #403;
            // location L1 adds a LocId filter, while #ALL leaves it out.
            DataSet entries = new FinalAcDB().GetProvisionEntry("2026-04-01", "2027-03-31", "L1", "#ALL", 1);
            new FinalAcDB().GetProvisionEntry("2026-04-01", "2027-03-31", "#ALL", "#ALL", 0);

            Assert.Equal(10m, entries.Tables["ProvTrDet"].Rows[0]["Dr"]);
            Assert.Equal("#401", Param(Log[0], "@vcTypeId"));
            Assert.Equal("L1", Param(Log[0], "@locId"));
            Assert.Contains(" and ProvTrMast.LocId=@locId  group by", Log[0].CommandText);
            Assert.Equal("#403", Param(Log[1], "@vcTypeId"));
            Assert.DoesNotContain("@locId", Log[1].CommandText);
        }

        [Fact]
        public void TheLinkedListOfASubAccountIsReadForItsPeriodAndLocation()
        {
            Load("Voucher", "Account,AcMastId,ClBal", "Interest", "A9", 75m);

            // The sub-account id holds a quote, which the SQL text has to carry doubled; the
            // dates, location and section are written straight into the text.
            DataSet list = new LinkListDB().getLinkedListByAcMastID("S'1", "2026-04-01", "2026-06-30", "2026-04-01", "L1", "S1");

            Assert.Equal("Interest", list.Tables[0].Rows[0]["Account"]);
            string sql = Log.Single().CommandText;
            Assert.Contains("voucher.acsubid ='S''1' and Voucher.Dt >='2026-04-01' and Voucher.Dt <= '2026-06-30'  and voucher.LocID = 'L1' and Voucher.SecId ='S1'", sql);
            Assert.Contains("Where Voucher.AcSubID = 'S''1' and voucher.Dt<='2026-06-30'", sql);
        }

        [Fact]
        public void SavingAReportAccountLinkLogsIt()
        {
            // Every new id comes out as LG1.
            LoadIds("LG1");
            RepAcLinkDS ds = new RepAcLinkDS();
            DataRow link = ds.Tables["RepAcLink"].NewRow();
            link["RepAcLinkId"] = "RL1";
            link["AcMastId"] = "A1";
            link["DispName"] = "Interest";
            ds.Tables["RepAcLink"].Rows.Add(link);

            // A post writes the link row with the session location, a LogMast row keyed by the
            // link id, and a DataForHo record for it.
            Assert.True(new RepAcLinkDB().post(ds, EntryEnum.Add));

            LoggedInsert row = Inserted("RepAcLink");
            Assert.Equal("Interest", row["DispName"]);
            Assert.Equal("L1", row["LocId"]);
            Assert.Equal("RL1", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("RL1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void APrintOrderIsWrittenOnlyForAnEdit()
        {
            RepAcLinkDS ds = new RepAcLinkDS();
            ds.Tables["RepAcLink"].Rows.Add(ds.Tables["RepAcLink"].NewRow());
            ds.Tables["RepAcLink"].Rows[0]["RepAcLinkId"] = "RL1";
            // The row is accepted first, so setting PrintOrder leaves it Modified with only that
            // change pending.
            ds.AcceptChanges();
            ds.Tables["RepAcLink"].Rows[0]["PrintOrder"] = 5;

            // An Add entry sends no command at all.
            new RepAcLinkDB().postOrder(ds, EntryEnum.Add);
            Assert.Empty(Log);

            new RepAcLinkDB().postOrder(ds, EntryEnum.Edit);
            var update = Sent("UPDATE [RepAcLink]").Single();
            Assert.Equal("RL1", Param(update, "@key"));
            // The UPDATE is keyed on RL1 and carries 5 as @p3.
            Assert.Contains("[PrintOrder] = @p3", update.CommandText);
            Assert.Equal(5, Param(update, "@p3"));
        }
    }
}
