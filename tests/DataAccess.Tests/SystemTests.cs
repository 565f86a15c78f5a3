/*
 * Covers the smaller data access classes: control ids and prefixes, alias names, approvals, back
 * log, installer notes, forms, the language dictionary, query and table reports, export maps, AMC
 * and scripts, remote and support logs, DALHelper, VersionTestDB and TestDB. Most facts load the
 * rows a query should find, call the class, then check the returned value and the exact SQL text,
 * parameters or target database recorded in Log. Saves through post are checked for their main
 * insert and, where the class writes them, the LogMast and DataForHo rows. Some facts change
 * shared Settings values to reach another branch of the code. The last fact runs a small HTTP
 * listener on the loopback address to count requests.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using SqlServerStandIn;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Jobs 61-71: control, alias names, approvals, back log, installer notes, forms, dictionary, query reports,
    /// export maps, AMC and support, DALHelper, version test, TestDB.
    /// </summary>
    public class SystemTests : StandInTest
    {
        /// <summary>
        /// The table is copied into a fresh DataSet because a table that already belongs to a
        /// DataSet cannot be added to another one; the copy is then loaded under the named
        /// database.
        /// </summary>
        private static void LoadIn(string database, DataTable table)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(table.Copy());
            StandInServer.Load(database, ds);
        }

        [Fact]
        public void ControlHandsOutSequenceIdsAndTablePrefixesAndRecreatesItself()
        {
            LoadIds("X1");
            Load("Control", "tblPrefix", "AC");
            ControlDB control = new ControlDB();

            // newSequenceID returns the procedure's value as a string and sends the table name as
            // @tblName.
            Assert.Equal("7", control.newSequenceID("DataForHo"));
            Assert.Equal("DataForHo", Param(Sent("GetNewSequenceID").Single(), "@tblName"));
            // The quote in the control id is doubled in the SQL text.
            Assert.Equal("AC", control.getTblPrefix("C'1"));
            Assert.EndsWith("AND ControlID ='C''1'", Sent("SELECT tblPrefix").Single().CommandText);
            control.recreateControl();
            // recreateControl runs RecreateControl as a stored procedure, not as command text.
            Assert.Equal(CommandType.StoredProcedure, Sent("RecreateControl").Single().CommandType);
        }

        [Fact]
        public void SmallIdsOfABranchLeadWithItsPhidButNotOnTheHeadOfficeAccount()
        {
            LoadIds("X1");
            // On a branch that is not core, the small id leads with a prefix and an underscore,
            // giving 1_X1; setting the location's account id to #HOAC drops the prefix.
            Settings.locationInfo.isCore = (int)EnumIsCore.NotCore;
            Assert.Equal("1_X1", new ControlDB().newPrimaryIDSmall("LogMast"));

            Settings.locationInfo.locAcActID = "#HOAC";
            Assert.Equal("X1", new ControlDB().newPrimaryIDSmall("LogMast"));
        }

        [Fact]
        public void AliasNamesAreInsertedUpdatedAndLookedUp()
        {
            Load("frnkeyref", "originalfield", "AcMastId");
            CheckAliasNameDB alias = new CheckAliasNameDB();

            // insert writes HO as the last value after the five it is given.
            Assert.True(alias.insert("F1", "Voucher", "AcHeadId", "Acmast", "AcMastId"));
            Assert.True(alias.update("F1", "AcSub'Id"));
            Assert.Equal("AcMastId", alias.CheckAliasField("AcHeadId"));
            Assert.EndsWith("VALUES ('F1','Voucher','AcHeadId','Acmast','AcMastId','HO')", Log[0].CommandText);
            // update doubles the quote in the new original field.
            Assert.Equal("update frnkeyref  set originalfield =  'AcSub''Id' where frnkeyrefid = 'F1'", Log[1].CommandText);
            // The lookup skips rows whose original field equals the foreign key itself.
            Assert.Contains("foreignkey = 'AcHeadId' and originalfield <>'AcHeadId'", Log[2].CommandText);
        }

        [Fact]
        public void ApprovalListsAndCountsCarryTheCallersCondition()
        {
            Load("AuthenMast", "LogMastId,FactTableId", "LG1", "A1");
            Load("AuthenBillMast", "Total", 3);
            AuthenticationLstDB authen = new AuthenticationLstDB();

            Assert.Equal("A1", authen.getAuthenMastlst("LocId='L1'").Tables[0].Rows[0]["FactTableId"]);
            Assert.Equal(3, authen.getTotAcAuthenMast("LocId='L1'"));
            // The list query adds the caller's condition to the R and T filters and sorts newest
            // first by edt; the count query also requires an empty or null UCID.
            Assert.Contains("Where R=0 and T=0 AND LocId='L1' ORDER BY edt DESC", Log[0].CommandText);
            Assert.EndsWith("WHERE LocId='L1' AND (UCID IS NULL OR UCID ='')", Log[1].CommandText);
        }

        [Fact]
        public void PhotoApprovalsAreReadFromThePhotoDatabaseWhenItIsSeparate()
        {
            new AuthenticationLstDB().getPhotoSignAuthList("LocId='L1'");
            // With the photo data in a separate database, the same call goes to the catalog name
            // with _P appended.
            Settings.softwareInfo.IsPDataInSameDB = 0;
            new AuthenticationLstDB().getPhotoSignAuthList("LocId='L1'");

            Assert.Equal(new[] { Catalog, Catalog + "_P" }, Log.Select(c => c.Database));
        }

        [Fact]
        public void TheBackLogIsReadFromThePhotoDatabaseWithTheConditionRewritten()
        {
            Load("BackLog", "BackLogId", "BL1");

            // The caller's backlog table prefix is rewritten to the fully qualified table in the
            // photo database, and R = 0 is added.
            DataSet ds = new BackLogDB().getBackLogLstByCondi("backlog.LocId='l1'");

            Assert.Equal("BL1", ds.Tables[0].Rows[0]["BackLogId"]);
            string sent = Log.Single().CommandText;
            Assert.Contains("FROM BackOffice_P.dbo. BackLog ", sent);
            Assert.Contains("WHERE   BackOffice_P.dbo.BackLog.LocId='l1' AND  (BackOffice_P.dbo.BackLog.R = 0)", sent);
        }

        [Fact]
        public void AnInstallerNoteIsSavedAsItIsAndFetchedById()
        {
            InstallerNoteDS ds = new InstallerNoteDS();
            ds.Tables["InstallerNote"].Rows.Add("IN1", "M1", "new menu");
            // The installer note is inserted on its own: exactly one command is expected, with
            // LocId taken from the session as L1 and EDt left null.
            Assert.True(new InstallerNoteDB().post(ds, EntryEnum.Add));

            LoggedInsert note = new LoggedInsert(Log.Single());
            Assert.Equal("IN1", note["InstallerNoteId"]);
            Assert.Equal("L1", note["LocId"]);
            Assert.Equal(DBNull.Value, note["EDt"]);

            Load("InstallerNote", "InstallerNoteId,DevDesc", "IN1", "new menu");
            InstallerNoteDS fetched = new InstallerNoteDS();
            // fillByID passes the id as @installerNoteId.
            new InstallerNoteDB().fillByID(fetched, "IN1");
            Assert.Equal("new menu", fetched.Tables["InstallerNote"].Rows[0]["DevDesc"]);
            Assert.Equal("IN1", Param(Log.Last(), "@installerNoteId"));
        }

        [Fact]
        public void AFormIsSavedWithItsTranNoLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            FormDS ds = new FormDS();
            ds.Tables["Form"].Rows.Add("Sales.Bill", "bill");
            // Besides the Form insert with its TNO, the post writes a LogMast row whose
            // FactTableId is the form id and a DataForHo row naming the Form table.
            Assert.True(new FormDB().post(ds, EntryEnum.Add));

            LoggedInsert form = Inserted("Form");
            Assert.Equal("Sales.Bill", form["FormId"]);
            Assert.Equal("TN5", form["TNO"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("LG1", log["LogMastId"]);
            Assert.Equal("Sales.Bill", log["FactTableId"]);
            Assert.Equal("Form", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTable"));
        }

        [Fact]
        public void ANewWordIsSavedAndLookedUpInTheSessionsLanguage()
        {
            LoadIds("LG1");
            LangDictDS ds = new LangDictDS();
            ds.Tables["LangDict"].Rows.Add("LD1", "Bank", "Banque", "FR");
            Assert.True(new LangDictDB().post(ds, EntryEnum.Add));

            Assert.Equal("Banque", Inserted("LangDict")["LangWord"]);
            Assert.Equal("LD1", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("LD1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));

            Load("LangDict", "LangWord", "Banque");
            // The lookup filters by the English word and by Lang EN.
            Assert.Equal("Banque", new LangDictDB().getWordByEnglisth("Bank"));
            Assert.EndsWith("EngWord ='Bank' AND Lang ='EN'", Log.Last().CommandText);
        }

        [Fact]
        public void AWordAlreadyInTheDictionaryIsRefusedUnlessItIsTheRecordEdited()
        {
            Load("LangDict", "LangDictId", "LD9");
            LangDictDS ds = new LangDictDS();
            // The word Bank's checks that the duplicate lookup doubles the quote.
            ds.Tables["LangDict"].Rows.Add("LD1", "Bank's");

            // Adding a word that the lookup finds under another id, LD9, throws an Exception whose
            // message starts with DUPLICATE.
            Exception e = Assert.Throws<Exception>(() => new LangDictDB().post(ds, EntryEnum.Add));
            Assert.StartsWith("DUPLICATE", e.Message);
            Assert.EndsWith("EngWord ='Bank''s'", Log.Single().CommandText);

            // Editing LD9 itself is allowed because the record found is the one being edited.
            ds.Tables["LangDict"].Rows[0]["LangDictId"] = "LD9";
            LoadIds("LG1");
            Assert.True(new LangDictDB().post(ds, EntryEnum.Edit));
        }

        [Fact]
        public void GenericQueryReportsReadTheirFieldsAndSavedQueries()
        {
            Load("GetGQField", "FieldName", "Account");
            Load("GQDet", "QFields,Qvalue", "Account", "Cash");
            Load("GQMast", "QQueryString", "Account = 'Cash'");
            DACommand command = new DACommand();

            // DSField sends the report id as a parameter, while DSQuery and getQryStrByID build
            // their SQL text with quotes doubled; DSOperatorForId reads two fixed operator ids.
            Assert.Equal("Account", command.DSField("R1").Tables[0].Rows[0]["FieldName"]);
            Assert.Equal("R1", Param(Log[0], "@ReportId"));
            Assert.Equal("Cash", command.DSQuery("Bank's", "R1").Tables[0].Rows[0]["Qvalue"]);
            Assert.Contains("Queryfilename='Bank''s' and GQMast.GQRptMastID='R1'", Log[1].CommandText);
            Assert.Equal("Account = 'Cash'", new QueryDB().getQryStrByID("Q1"));
            Assert.EndsWith("GQMast.GQMastID='Q1'", Log[2].CommandText);
            command.DSOperatorForId();
            Assert.Contains("GQOperator.T=0 and (GQOperatorID='#Opt1' or GQOperatorID='#Opt2')", Log[3].CommandText);
        }

        [Fact]
        public void ATableReportIsSavedWithItsTranNoLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            TableReportDS ds = new TableReportDS();
            ds.Tables["GQTblMast"].Rows.Add("GT1", "Acmast", "Accounts");
            // The save follows the same pattern as the form: an insert with TNO, plus LogMast and
            // DataForHo rows keyed by GT1.
            Assert.True(new TableReportDB().post(ds, EntryEnum.Add));

            LoggedInsert table = Inserted("GQTblMast");
            Assert.Equal("Accounts", table["Alias"]);
            Assert.Equal("TN5", table["TNO"]);
            Assert.Equal("GT1", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("GT1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void ATableIsReadWithDefaultColumnsConditionAndOrder()
        {
            TableReportDB report = new TableReportDB();
            // An empty table name returns null without any query, so Log[0] belongs to the second
            // call.
            Assert.Null(report.getRecordByTableName("", "R=0", "", ""));
            report.getRecordByTableName("Acmast", "", "Account", "");
            report.getRecordByTableName("Acmast", "R=0", "ORDER BY Pname", "AcMastId");

            // Empty columns become *, an empty condition becomes 1=1, and a bare order column is
            // prefixed with Order By; an order that already starts with ORDER BY, and any given
            // columns, are used as they are.
            Assert.Equal("SELECT  *  FROM Acmast WHERE 1=1  Order By Account", Log[0].CommandText);
            Assert.Equal("SELECT AcMastId FROM Acmast WHERE R=0 ORDER BY Pname", Log[1].CommandText);
        }

        [Fact]
        public void AnExportMapIsSavedWithItsNameAsTheLogText()
        {
            LoadIds("LG1");
            InteropDataExportDS ds = new InteropDataExportDS();
            ds.Tables["IntExportMast"].Rows.Add("EM1", "Tally");
            ds.Tables["IntExportDet"].Rows.Add("ED1", "EM1", 1);
            // The master and detail rows are both inserted, and the log's description is the map's
            // Name, Tally.
            Assert.True(new InteropDataExportDB().post(ds, EntryEnum.Add));

            Assert.Equal("Tally", Inserted("IntExportMast")["Name"]);
            Assert.Equal("EM1", Inserted("IntExportDet")["IntExportMastId"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("Tally", log["LogDesc"]);
            Assert.Equal("EM1", log["FactTableId"]);
            Assert.Equal("EM1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));

            Load("IntExportMast", "IntExportMastId,Name", "EM1", "Tally");
            Assert.Equal("Tally", new InteropDataExportDB().getExportMasterListByID("EM1").Tables[0].Rows[0]["Name"]);
        }

        [Fact]
        public void TheAmcCodeIsReadAndRegisteredAndScriptsRunOnce()
        {
            Load("Company", "Pcode", "AMC-2027");
            Load("OneTimeScript", "TotRec", 1);
            AmcRenewalDB amc = new AmcRenewalDB();

            // getAmcDueDate returns the company's Pcode and is the first command in Log.
            Assert.Equal("AMC-2027", amc.getAmcDueDate());
            amc.updateRegistrationCode("K'7");
            Assert.Equal("UPDATE company set Pcode ='K''7'", Log[1].CommandText);
            // isScriptUpdated is true when the loaded count TotRec is 1 for the script name.
            Assert.True(new OneTimeScriptDB().isScriptUpdated("v2.sql"));
            Assert.EndsWith("ScriptName = 'v2.sql'", Log[2].CommandText);
        }

        [Fact]
        public void AFreeRemoteUserIsTakenAndMarkedInUse()
        {
            Load("RemoteUser", "RemoteUserId", "RU3");

            // The free user found is returned and then updated to status 1 with its start time.
            Assert.Equal("RU3", new RemoteLogDB().getRemoteUserId());
            string update = Sent("update RemoteUser").Single().CommandText;
            Assert.StartsWith("update RemoteUser set status = 1, startdt = '", update);
            Assert.EndsWith("' where RemoteUserId = 'RU3'", update);
        }

        [Fact]
        public void NoFreeRemoteUserMarksNothing()
        {
            // With no free user, the id is empty and only the select is sent.
            Assert.Equal(string.Empty, new RemoteLogDB().getRemoteUserId());
            Assert.Single(Log);
        }

        [Fact]
        public void ASupportLogEntryIsSavedWithDataForHeadOffice()
        {
            LoadIds("HO1");
            SupportLogDS ds = new SupportLogDS();
            ds.Tables["SupportLog"].Rows.Add("SL1");
            Assert.True(new SupportLogDB().post(ds, EntryEnum.Add));

            LoggedInsert row = Inserted("SupportLog");
            Assert.Equal("SL1", row["SupportLogId"]);
            // R is written as 0 on insert.
            Assert.Equal(0, row["R"]);
            Assert.Equal("SL1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void DatabaseStatusSizeBackupsAndDevicesAreReadAndWritten()
        {
            Load("backupset", "backup_finish_date", "2026-05-01");
            Load("master_files", "DBSize", 250);
            Load("AuthDevice", "SysName", "PC1");
            DALHelper helper = new DALHelper();

            Assert.Equal("ONLINE", helper.getDataBaseStatus());
            // The status and the last database backup are queried for the current catalog
            // BackOffice, while the size query uses the name passed in with its quote doubled.
            Assert.Equal("SELECT databasepropertyex('BackOffice', 'STATUS')", Log[0].CommandText);
            Assert.Equal("2026-05-01", helper.getLastBackUpDate());
            Assert.Contains("type = 'D'  AND database_name = 'BackOffice' order by", Log[1].CommandText);
            Assert.Equal(250d, helper.getDataBaseSize("Branch'2"));
            Assert.Contains("DB_NAME(database_id) = 'Branch''2' AND type = 0", Log[2].CommandText);
            // GetAuthorisedSettings matches SysName exactly and MacId as a substring through LIKE.
            Assert.Equal("PC1", DALHelper.GetAuthorisedSettings("PC1", "AB12").Tables[0].Rows[0]["SysName"]);
            Assert.EndsWith("where SysName = 'PC1' and MacId  like '%AB12%'", Log[3].CommandText);
            Assert.True(DALHelper.updateMajorVerSyncDt("D1", "2026-05-01"));
            Assert.Equal("Update AuthDevice set MajorVerSyncDt='2026-05-01' where AuthDeviceId = 'D1'", Log[4].CommandText);
        }

        [Fact]
        public void ADataSetIsTestInsertedAndThePrimaryKeyFoundInTheDboSchema()
        {
            FormDS ds = new FormDS();
            ds.Tables["Form"].Rows.Add("Sales.Bill", "bill");
            // insertAndTestDataSet inserts the form with LocId filled from the session.
            Assert.True(new VersionTestDB().insertAndTestDataSet(ds));
            LoggedInsert form = new LoggedInsert(Log.Single(c => c.CommandText.StartsWith("INSERT")));
            Assert.Equal("Sales.Bill", form["FormId"]);
            Assert.Equal("L1", form["LocId"]);

            Load("TABLE_CONSTRAINTS", "CONSTRAINT_NAME", "PK_Acmast");
            // The primary key constraint lookup is limited to the dbo schema.
            Assert.Equal("PK_Acmast", new VersionTestDB().getPrimaryKeyCONSTRAINT_NAME("Acmast"));
            Assert.EndsWith("TABLE_NAME = 'Acmast' AND TABLE_SCHEMA ='dbo'", Log.Last().CommandText);
        }

        [Fact]
        public void ACustomersConnectionStringLeadsToItsCompanyDetails()
        {
            Load("AisCust", "ConStr", "Data Source=hq;Initial Catalog=Branch2");
            // Company is loaded with different names in Branch2 and in the default catalog, so
            // getting Branch Two back shows that getCompDetails opened the database named in the
            // connection string.
            LoadIn("Branch2", Load("Company", "Name", "Branch Two"));
            Load("Company", "Name", "Head Office");
            TestDB test = new TestDB();

            string conStr = test.getConStrByCustID("C9");
            Assert.Equal("C9", Param(Log[0], "@AisCustId"));
            Assert.Equal("Branch Two", test.getCompDetails(conStr).Tables[0].Rows[0]["Name"]);
            Assert.Equal("Branch2", Log[1].Database);
        }

        [Fact]
        public void TheConnectionServiceIsAskedThreeTimesOverTheTwoConnectionsAllowed()
        {
            // Requests from getDBFromWcf are expected to arrive at this loopback port, where they
            // are counted.
            TcpListener service = new TcpListener(IPAddress.Loopback, 57669);
            service.Start();
            int asked = 0;
            Task.Run(() =>
            {
                while (true)
                {
                    // Each accepted connection is served on its own task, so a connection kept
                    // open does not block accepting the next one.
                    TcpClient client = service.AcceptTcpClient();
                    Task.Run(() =>
                    {
                        try
                        {
                            NetworkStream stream = client.GetStream();
                            StreamReader request = new StreamReader(stream);
                            // Requests are read on one connection until the client closes it, so a
                            // reused connection can carry more than one request.
                            for (string line = request.ReadLine(); line != null; line = request.ReadLine())
                            {
                                // A blank line ends a request's headers: the request is counted
                                // and answered with a fixed 200 response whose 14 byte body is
                                // Data Source=hq.
                                if (line.Length == 0)
                                {
                                    Interlocked.Increment(ref asked);
                                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 14\r\n\r\nData Source=hq");
                                    stream.Write(answer, 0, answer.Length);
                                }
                            }
                        }
                        catch (IOException)
                        {
                        }
                    });
                }
            });
            try
            {
                // With two connections allowed, the third request has to wait for one to be freed;
                // the 20 second limit makes a hang fail the fact instead of blocking the run.
                Assert.True(Task.Run(() => new TestDB().getDBFromWcf()).Wait(20000), "the third request waits for a connection");
                Assert.Equal(3, asked);
            }
            finally
            {
                // Stopping the listener in finally releases the port even when an assertion fails.
                service.Stop();
            }
        }
    }
}
