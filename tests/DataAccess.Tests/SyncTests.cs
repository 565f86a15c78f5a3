/*
 * Drives VPN_HelperDB, DataForHoDB and IntegStatusDB through the sync of pending data between the
 * branches and the head office. FormData serializes a one-row FormDS with its schema into the
 * bytes that DataForHo and DataForBR rows carry in ByteData. The tests follow a pending row from
 * the oldest unsynced DataForHo entry to IsSync=1 and a SyncMast stamp, and a server call made by
 * type and method name. They also cover branch data fanned out to other locations, pending data
 * applied and marked IsSync=2, the clean-up of old synced rows, and integration status queries
 * against the main and photo databases.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Jobs 72-73: sync with the head office and the branches, pending sync data and integration status.
    /// </summary>
    public class SyncTests : StandInTest
    {
        /// <summary>
        /// The schema is written with the data so that a reader can rebuild the Form table and its
        /// columns from the bytes alone.
        /// </summary>
        private static byte[] FormData(string formId, string remark)
        {
            FormDS form = new FormDS();
            form.Tables["Form"].Rows.Add(formId, remark);
            MemoryStream data = new MemoryStream();
            form.WriteXml(data, XmlWriteMode.WriteSchema);
            return data.ToArray();
        }

        [Fact]
        public void ThePendingRowIsSentToTheHeadOfficeAndMarkedSynced()
        {
            // HO7 carries form bytes and HO8 carries none; only one row is taken by the Top 1
            // query, and HO7 is the one sent.
            Load("DataForHo", "DataForHoId,FactTable,EDt,ByteData",
                "HO7", "Acmast", new DateTime(2026, 5, 3, 10, 20, 30), FormData("Sales.Bill", "bill"), "HO8", "Acmast", new DateTime(2026, 5, 4), null);
            VPN_HelperDB vpn = new VPN_HelperDB();

            Assert.True(vpn.getDataForHOandUpdate());
            // Asking by id rebuilds the DataSet from that row's bytes, and an unknown id gives a
            // DataSet with no tables.
            Assert.Equal("bill", vpn.getUpdateDSDataForHoByID("HO7").Tables["Form"].Rows[0]["Remark"]);
            Assert.Empty(vpn.getUpdateDSDataForHoByID("HO9").Tables);

            Assert.StartsWith("SELECT Top 1 * from DataForHo", Log[0].CommandText);
            Assert.Contains("isSync=0 order by SeqNo, CDT", Log[0].CommandText);
            Assert.Equal("Update DataForHo Set IsSync=1 where DataForHoId='HO7' and R=0 and T=0 ", Sent("Update DataForHo").Single().CommandText);
            string syncMast = Sent("Update SyncMast").Single().CommandText;
            // TDt is the sent row's EDt written as year-month-day hours:minutes:seconds.
            Assert.StartsWith("Update SyncMast Set TDt='2026-05-03 10:20:30', EDt='", syncMast);
            Assert.EndsWith("' where SyncMastId='#FORBRANCH'", syncMast);
        }

        [Fact]
        public void NothingPendingSendsNothingAndMarksNothing()
        {
            // With no DataForHo rows only the first SELECT is sent, and the result is false.
            Assert.False(new VPN_HelperDB().getDataForHOandUpdate());
            Assert.Single(Log);
        }

        [Fact]
        public void AServerCallRunsTheNamedMethodAndHandsBackItsOutValues()
        {
            Load("PartyList", "PartyMastId,PartyNo", "P1", "M-12");
            // The third slot is an out value that holds PARTYNO after the call.
            object[] parameters = { "M-1", "PartyList.R=0", null };

            // The class and the method are named as strings and called with the array as
            // arguments; the like filter is the first argument followed by %.
            DataSet ds = new VPN_HelperDB().getServerDataSet("DataAccess.PartyDB", "getListByPartyNoOrName", ref parameters);

            Assert.Equal("P1", ds.Tables[0].Rows[0]["PartyMastId"]);
            Assert.Equal("PARTYNO", parameters[2]);
            Assert.Contains("WHERE PartyList.R=0 AND PartyList.PartyNo like 'M-1%'", Log.Single().CommandText);
        }

        [Fact]
        public void DataForBranchesIsPreparedForEachOtherLocationAndSaved()
        {
            LoadIds("BR1");
            // LocSec holds 001, L2 and L3, and detail rows are expected for L2 and L3 only.
            Load("LocSec", "LocSecId", "001", "L2", "L3");
            FormDS branch = new FormDS();
            branch.Tables["Form"].Rows.Add("Sales.Bill", "bill");
            VPN_HelperDB vpn = new VPN_HelperDB();

            // prepareDsForDataForBR wraps the record as a DataForBR row with detail rows, and
            // updateDataForBR saves them with id BR1, tran no TN5 and notify id N1.
            Assert.True(vpn.updateDataForBR(vpn.prepareDsForDataForBR(branch, "Form", "FormId", "N1")));

            LoggedInsert data = Inserted("DataForBR");
            Assert.Equal("BR1", data["DataForBrId"]);
            Assert.Equal("Sales.Bill", data["FactTableId"]);
            Assert.Equal("TN5", data["TNO"]);
            Assert.Equal("N1", data["NotifyId"]);
            // ByteData holds no zero bytes and still reads back as XML with the Form row.
            Assert.DoesNotContain((byte)0, (byte[])data["ByteData"]);
            DataSet sent = new DataSet();
            sent.ReadXml(new MemoryStream((byte[])data["ByteData"]));
            Assert.Equal("bill", sent.Tables["Form"].Rows[0]["Remark"]);
            var details = Sent("INSERT INTO [DataForBRDet]").Select(c => new LoggedInsert(c)).ToList();
            Assert.Equal(new object[] { "L2", "L3" }, details.Select(d => d["DistLocId"]));
            // Detail ids are the header id plus a running suffix, so the second one is BR1_2.
            Assert.Equal("BR1_2", details[1]["DataForBrDetId"]);
        }

        [Fact]
        public void ARecordsPendingDataIsSavedForTheBranchesThroughTheHeadOfficeAndMarkedSent()
        {
            Load("DataForHO", "DataForHOId,FactTable,FactTableId,ByteData", "HO7", "Form", "Sales.Bill", FormData("Sales.Bill", "bill"));
            VPN_HelperDB vpn = new VPN_HelperDB();

            // The pending rows for the Form record Sales.Bill are read, their data inserted into
            // Form, and the DataForHo row marked IsSync=2.
            Assert.True(vpn.getDistDSByFactIdAndSendForBr("Form", "Sales.Bill"));

            Assert.Contains("where FactTableId='Sales.Bill' and IsSync=0 and FactTable='Form'", Log[0].CommandText);
            Assert.Equal("bill", Inserted("Form")["Remark"]);
            Assert.Equal("Update DataForHo Set IsSync=2 where DataForHoId='HO7' and R=0 and T=0 ", Sent("Update DataForHo").Single().CommandText);
            FormDS form = new FormDS();
            form.Tables["Form"].Rows.Add("Sales.Return", "return");
            // saveToBusiness calls the named business method with the given arguments and returns
            // its result as text; the second Form insert comes from this call.
            Assert.Equal("True", vpn.saveToBusiness("BusinessRules.VPN_Helper", "updateDataForBR", new object[] { form }));
            Assert.Equal(2, Sent("INSERT INTO [Form]").Count);
        }

        [Fact]
        public void TheOldestPendingDataIsFoundAndOldSyncedDataDeleted()
        {
            Load("DataForHo", "CDT", "2026-05-03 10:00");
            DataForHoDB dataForHo = new DataForHoDB();

            // The oldest unsynced CDT comes back as the stored string.
            Assert.Equal("2026-05-03 10:00", dataForHo.getLastPendingDataForHO());
            Assert.Contains("where IsSync=0 and R=0 and T=0 order by CDT", Log[0].CommandText);
            dataForHo.deleteSyncDataForHO();
            dataForHo.deleteSyncDataForBR();
            // Synced DataForHo rows go after 15 days by CDT and synced DataForBr rows after 7 days
            // by EDt, then a further delete removes DataForBr rows whose ids are not in a
            // subquery.
            Assert.Contains("where IsSync=1 and CDT<getdate()-15", Log[1].CommandText);
            Assert.Contains("where IsSync=1 and EDt<getdate()-7", Log[2].CommandText);
            Assert.StartsWith("Delete from DataForBr where DataForBrId not in", Log[3].CommandText);
        }

        [Fact]
        public void IntegrationStatusReadsTheLatestSyncAndPhotoStatusThePhotoDatabase()
        {
            Load("SyncMast", "LocId,ToDate", "L2", "2026-05-03");

            Assert.Equal("L2", new IntegStatusDB().getIntegrationStatusByCondi("SyncMast.LocId='L2'").Tables[0].Rows[0]["LocId"]);
            Assert.Contains("SyncMast.T=0 and SyncMast.LocId='L2' and SyncMast.locid+", Log[0].CommandText);
            Assert.Contains("t=0 and SyncMast.LocId='L2' group by locid )", Log[0].CommandText);
            // With photo data in a separate database, the query runs on the catalog name plus _P
            // and joins LocSec through the main catalog's qualified name.
            Settings.softwareInfo.IsPDataInSameDB = 0;
            new IntegStatusDB().getIntegrationStatus_P_ByCondi("PhSyncMast.LocId='L2'");
            Assert.Equal(Catalog + "_P", Log[1].Database);
            Assert.Contains("INNER JOIN BackOffice.DBO.LocSec ON PhSyncMast.LocId=BackOffice.DBO.LocSec.LocSecId", Log[1].CommandText);
        }
    }
}
