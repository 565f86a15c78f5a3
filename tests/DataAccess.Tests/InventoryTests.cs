/*
 * Exercises the inventory and trade-report data-access classes: item and consignment-item
 * searches, track numbers, products, stock levels, current and accounted stock, and fills of cost
 * and purchase figures into a caller's DataSet. The search methods report through an out string
 * which column matched and return the rows found. Consignment items are tried by name, then by
 * code, and then listed in full, while an empty item search lists all items at once. Saves are
 * checked through their INSERTs, log and head-office rows, and stock reads through the sums,
 * conversions and SQL shapes they produce.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    public class InventoryTests : StandInTest
    {
        [Fact]
        public void AnItemIsLookedUpByNameWithinTheLocationsProduct()
        {
            // The item search reads this location setting and appends it as the PipeProductID
            // filter at the end of its query.
            Settings.locationInfo.itemProductRef = "P1";
            Load("ItMast", "ItMastId,CitCode,ItName", "I1", "C1", "Ram's Salt");
            string foundBy;

            // The apostrophe in Ram's is doubled inside a LIKE prefix match. A hit on the name
            // sets foundBy to ITNAME, and only that one query goes out.
            DataSet ds = new InvDALHelperDB().getListByCodeOrItName("Ram's", out foundBy);

            Assert.Equal("ITNAME", foundBy);
            Assert.Equal("I1", ds.Tables[0].Rows[0]["ItMastId"]);
            string sql = Log.Single().CommandText;
            Assert.Contains("ItMast.type=2 and ItMast.R=0 and ItMast.T=0 and ItMast.ItName like 'Ram''s%'", sql);
            Assert.EndsWith("And itmast.PipeProductID = 'P1'", sql);
        }

        [Fact]
        public void AnEmptyItemSearchListsAllItems()
        {
            Load("ItMast", "ItMastId,ItName", "I1", "Salt");
            string foundBy;

            // An empty search skips the LIKE, sets foundBy to "" and lists every item with type 2
            // and R and T of 0 in a single query.
            DataSet ds = new InvDALHelperDB().getListByCodeOrItName("", out foundBy);

            Assert.Equal("", foundBy);
            Assert.Single(ds.Tables[0].Rows);
            Assert.EndsWith("WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= 0", Log.Single().CommandText);
        }

        [Fact]
        public void APurchaseOrderIsWrittenWithTheSessionsLocation()
        {
            DataSet ds = new DataSet();
            DataTable order = ds.Tables.Add("OrderMast");
            order.Columns.Add("OrderMastId");
            order.Columns.Add("R", typeof(int));
            order.Columns.Add("LocId");
            order.Columns.Add("PHID");
            // Only the id is given. R, LocId and PHID start null, and the post fills them with 0,
            // L1 and "001".
            order.Rows.Add("O1");

            Assert.True(new InvDALHelperDB().postOrder(ds, EntryEnum.Add));

            LoggedInsert insert = Inserted("OrderMast");
            Assert.Equal("O1", insert["OrderMastId"]);
            Assert.Equal(0, insert["R"]);
            Assert.Equal("L1", insert["LocId"]);
            Assert.Equal("001", insert["PHID"]);
        }

        [Fact]
        public void AConsignmentItemIsLookedUpByName()
        {
            Load("ConsItem", "ConsItemId,CitCode,ItName", "K1", "B1", "Bolt");
            string foundBy;

            // The name is tried first here as well, with the quote in Bo'l doubled.
            DataSet ds = new ConsItemDALHelperDB().getCNItemListByCodeOrItName("Bo'l", out foundBy);

            Assert.Equal("ITNAME", foundBy);
            Assert.Equal("K1", ds.Tables[0].Rows[0]["ConsItemId"]);
            Assert.EndsWith("ConsItem.R=0 and ConsItem.T=0 and ConsItem.ItName like 'Bo''l%'", Log.Single().CommandText);
        }

        [Fact]
        public void AnUnknownConsignmentItemIsSoughtByCodeThenAllAreListed()
        {
            string foundBy;

            // With nothing loaded, "Nut" is tried as a name and then as a code, and finally the
            // whole live list is read, which is also empty; foundBy stays "".
            DataSet ds = new ConsItemDALHelperDB().getCNItemListByCodeOrItName("Nut", out foundBy);

            Assert.Equal("", foundBy);
            Assert.Empty(ds.Tables[0].Rows);
            Assert.Equal(3, Log.Count);
            Assert.Contains("ItName like 'Nut%'", Log[0].CommandText);
            Assert.EndsWith("AND CitCode LIKE 'Nut%'", Log[1].CommandText);
            Assert.EndsWith("WHERE Type=2 AND R=0 AND T= 0", Log[2].CommandText);
        }

        [Fact]
        public void TrackNumbersOfAnItemAreReadForItsTrackNo()
        {
            Load("ItRefmast", "ItRefmastId,TrackNo", "R1", "T9");

            // The third argument narrows the item's track numbers to T9. The query also holds a
            // sub-select on the item and the location.
            DataSet ds = new ItBatchDB().getItTrackNoList("I1", "L1", "T9");

            Assert.Equal("R1", ds.Tables[0].Rows[0]["ItRefmastId"]);
            string sql = Log.Single().CommandText;
            Assert.Contains("WHERE ItmastId = 'I1' AND LocId = 'L1'", sql);
            Assert.Contains("WHERE ItRefmast.ItmastId ='I1' AND ItRefMast.R = 0 AND ItRefMast.T = 0 AND ItRefmast.TrackNO ='T9' ORDER BY", sql);
        }

        [Fact]
        public void AnUnknownTrackNoFallsBackToAllTrackNumbersOfTheItem()
        {
            // No row comes back for T0, so a second query drops the TrackNO test and lists every
            // track number of I1.
            new ItBatchDB().getItTrackNoList("I1", "L1", "T0");

            Assert.Equal(2, Log.Count);
            Assert.Contains("TrackNO ='T0'", Log[0].CommandText);
            Assert.DoesNotContain("TrackNO", Log[1].CommandText);
            Assert.Contains("WHERE ItRefmast.ItmastId ='I1'", Log[1].CommandText);
        }

        [Fact]
        public void ProductsAreListedByTheCallersConditionAndOrder()
        {
            Load("PipeProduct", "PipeProductId,Name", "PP1", "Pipes");

            // The caller's condition is ANDed after R=0 and T=0, and the order string follows
            // ORDER BY unchanged.
            DataSet ds = new ItemClassDB().getProductByCondi("Type=2", "Name");

            Assert.Equal("Pipes", ds.Tables[0].Rows[0]["Name"]);
            Assert.EndsWith("FROM PipeProduct WHERE R=0 and T=0 and Type=2 ORDER BY Name", Log.Single().CommandText);
        }

        [Fact]
        public void AStockLevelIsSavedWithItsItemsLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            ItemLevelDS ds = new ItemLevelDS();
            // Rows are added by position, so the values follow the typed tables' column order: id,
            // date and RefNo for the master, and id, master id, item, date and MinQty for the
            // detail.
            ds.Tables["ItemLevelMast"].Rows.Add("IL1", new DateTime(2026, 5, 1), "REF1");
            ds.Tables["ItemLevelDet"].Rows.Add("D1", "IL1", "I1", new DateTime(2026, 5, 1), 5m);

            Assert.True(new ItemLevelDB().post(ds, EntryEnum.Add));

            LoggedInsert mast = Inserted("ItemLevelMast");
            Assert.Equal("REF1", mast["RefNo"]);
            Assert.Equal("L1", mast["LocId"]);
            Assert.Equal("TN5", mast["TNO"]);
            Assert.Equal(5m, Inserted("ItemLevelDet")["MinQty"]);
            // The log description here is the master id IL1, not the RefNo.
            AssertLoggedAndSentToHo("ItemLevelMast", "IL1", "IL1");
        }

        [Fact]
        public void CurrentStockSumsThePhysicalBalanceOfTheFilter()
        {
            Load("Trig_CurItem", "PhyBalQty", 12.5m);

            // The caller's filter goes after WHERE, and SUM(PhyBalQty) comes back as a decimal.
            Assert.Equal(12.5m, new ITStockDB().getCurrentItStock("ItMastId='I1'"));

            string sql = Log.Single().CommandText;
            Assert.StartsWith("SELECT SUM(PhyBalQty) AS PhyBalQty FROM Trig_CurItem", sql);
            Assert.EndsWith("WHERE ItMastId='I1'", sql);
        }

        [Fact]
        public void NoStockIsZero()
        {
            // A DBNull sum, as when no row matches, is returned as 0.
            Load("Trig_CurItem", "PhyBalQty", DBNull.Value);

            Assert.Equal(0m, new ITStockDB().getCurrentItStock("ItMastId='I1'"));
        }

        [Fact]
        public void AccountedStockOfPipesIsConvertedToMetresAndTons()
        {
            // I1 is marked StockCount "P" and I2 "N". Both carry pipemtr 6 and pipeTon 0.5, with
            // BalQty 4 and 3.
            Load("ITALL", "ItMastId,StockCount,BalQty,BalMQty,BalTQty,pipemtr,pipeTon",
                "I1", "P", 4m, 0m, 0m, 6m, 0.5m,
                "I2", "N", 3m, 0m, 0m, 6m, 0.5m);

            DataSet ds = new StockDB().GetAccountedQtyLocWise("ItAll.ItGrpName='G1'", "ItAll.ItName", "", "ItAll.ItName", "2026-05-31");

            DataTable t = ds.Tables[0];
            // For I1, BalMQty = BalQty 4 × pipemtr 6 = 24 and BalTQty = 4 × 0.5 = 2, while I2
            // keeps BalMQty 0 because it is not marked "P".
            Assert.Equal(24m, t.Rows[0]["BalMQty"]);
            Assert.Equal(2m, t.Rows[0]["BalTQty"]);
            Assert.Equal(0m, t.Rows[1]["BalMQty"]);
            string sql = Log.Single().CommandText;
            Assert.StartsWith("SELECT itall.* ,ItAll.ItName ,tranloc.tranlocname", sql);
            Assert.Contains("where ItAll.ItGrpName='G1' AND ItAll.R=0", sql);
            // This overload writes the as-on date straight into the SQL text and adds ItAll.R=0
            // after the caller's condition.
            Assert.Contains("billsum.dt<= '2026-05-31'", sql);
            Assert.EndsWith("ORDER BY ItAll.ItName", sql);
        }

        [Fact]
        public void AccountedStockCountsOnlyTheBillsUpToTheDayAsked()
        {
            Load("ItAll", "ItMastId,BalQty", "I1", 4m);

            Assert.Equal(4m, new StockDB().GetAccountedQty("ItAll.ItGrpName='G1'", "ItAll.ItName", "ItAll.ItName", "ItAll.ItName", "2026-05-31").Tables[0].Rows[0]["BalQty"]);
            // Unlike the location-wise read, this one passes the date as the @dtAsOn parameter,
            // which limits the joined bill sums.
            Assert.Contains("ON ITALL.ITMASTID = BILLSUM.ITMASTID AND BILLSUM.dt <= @dtAsOn where", Log.Single().CommandText);
            Assert.Equal("2026-05-31", Param(Log.Single(), "@dtAsOn"));
        }

        [Fact]
        public void CostMethodStockJoinsTheReferenceMasterOnItsOwnKey()
        {
            new StockDB().GetAccountedQtyLocWiseWithMasterCostMethod("ItRefMast.TrackNo='T1'", "ItRefMast.TrackNo", "", "", "2026-05-31");

            Assert.Contains("LEFT JOIN ITRefMast ON ItRefDet.itrefmastid = ITRefMast.itrefmastid ", Log.Single().CommandText);
        }

        [Fact]
        public void LocationWiseStockGroupsByTheStockCountItsHavingTests()
        {
            StockDB stock = new StockDB();
            stock.GetAccountedQtyLocWise("ItAll.ItGrpName='G1'", "ItAll.ItName", "2026-05-31");
            stock.GetPhisicalStockLocWise("ItAll.ItGrpName='G1'", "ItAll.ItName", "", "ItAll.ItName", "2026-05-31");

            // The three-argument overload groups by location, item and StockCount and tests
            // StockCount in a HAVING clause. The physical-stock read groups by the reference-sum
            // item and location.
            Assert.Contains("GROUP BY billsum.locid ,ItAll.ITMASTID,ItAll.StockCount  HAVING (ItAll.StockCount <> 'T'", Log[0].CommandText);
            Assert.Contains("GROUP BY   ItRefSum.itmastid,ItRefSum.LOCID,ItAll.StockCount  HAVING", Log[1].CommandText);
        }

        [Fact]
        public void EachBillsCostIsFilledAsADoubleAndNoCostAsZero()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add().Columns.Add("BillMastId");
            ds.Tables[0].Rows.Add("B1");
            // The fill queries with each row's BillMastId as @BillMastId and writes the cost into
            // CostValue, a column the table did not have; 125.75 arrives as a double.
            Load("CostBySalesBillid", "Cost", 125.75);
            new TradeRepDB().fillCostValue(ds, "CostValue");
            Assert.Equal(125.75, ds.Tables[0].Rows[0]["CostValue"]);

            // A DBNull cost is written as 0.0. Log[1] is the second call's query, which still asks
            // for B1, one query per row.
            Load("CostBySalesBillid", "Cost", DBNull.Value);
            new TradeRepDB().fillCostValue(ds, "CostValue");
            Assert.Equal(0.0, ds.Tables[0].Rows[0]["CostValue"]);
            Assert.Equal("B1", Param(Log[1], "@BillMastId"));
        }

        [Fact]
        public void PartyWisePurchaseOfTheDayFillsEachPartysAmountAndQuantity()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add().Columns.Add("acsubid");
            ds.Tables[0].Rows.Add("S'1");
            Load("billmast", "acsubid,crdr,tqty", "S'1", 150.5, 10.0);

            // The third argument names the quantity column and the fourth the amount column: crdr
            // 150.5 goes to Amt and tqty 10 goes to Qty.
            new TradeRepDB().fillDSAsonDtPartyWisePurchase(ds, "2026-05-31", "Qty", "Amt");

            Assert.Equal(150.5, ds.Tables[0].Rows[0]["Amt"]);
            Assert.Equal(10.0, ds.Tables[0].Rows[0]["Qty"]);
            // The date and the party id are written inline, with the quote in S'1 doubled.
            Assert.Contains("where billmast.dt='2026-05-31' and billmast.acsubid = 'S''1' and", Log.Single().CommandText);
        }
    }
}
