/*
 * Checks UserDB, UserRoleDB, UserMenuItemDB, FavoriteDB, UserConfigDB, ConfigMastDB and
 * ConfigRuleDB through the SQL they send and the rows they write. NewUser builds an unsaved UserDS
 * with one AppUser row. The tests cover login and password checks with quoted values, and the
 * duplicate user name rule on save. They also cover the tran no, LogMast and DataForHo rows
 * written for roles, menu items, favorites, configurations and rule sets. Last comes the order in
 * which a configuration value is sought: the user's own row, then the user's rule set, then
 * ConfigMast.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Common.Model;
using Xunit;

namespace DataAccess.Tests
{
    public class UserTests : StandInTest
    {
        /// <summary>
        /// Rows.Add fills columns in order, so the id and the name go into the first two AppUser
        /// columns.
        /// </summary>
        private static UserDS NewUser(string id, string name)
        {
            UserDS ds = new UserDS();
            ds.Tables["AppUser"].Rows.Add(id, name);
            return ds;
        }

        [Fact]
        public void AuthenticationAsksForTheNameAndPasswordAndHandsBackTheUser()
        {
            // The password holds a quote, which the SQL text has to carry doubled; the extra
            // condition is appended after AND.
            Load("AppUser", "AppUserId,AppUserName,RuleSetId", "U7", "ravi", "RS2");

            DataSet ds = new UserDB().authenticateUser("ravi", "pa'ss", "IsInActive=0");

            Assert.Equal("RS2", ds.Tables[0].Rows[0]["RuleSetId"]);
            Assert.EndsWith("WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserName = 'ravi' and password = 'pa''ss' AND IsInActive=0",
                Log.Single().CommandText);
        }

        [Fact]
        public void AWrongPasswordIsNotValid()
        {
            // With no AppUser row the check fails; the query matches the name, the password and
            // the home location.
            Assert.False(new UserDB().isValidPassword("ravi", "wrong", "L1"));
            Assert.EndsWith("APPUSER.APPUSERNAME ='ravi' AND APPUSER.Password ='wrong' AND APPUSER.HOMELOCID ='L1'", Log.Single().CommandText);

            // Once the query returns a row, the same call returns true.
            Load("AppUser", "AppUserId", "U7");
            Assert.True(new UserDB().isValidPassword("ravi", "right", "L1"));
        }

        [Fact]
        public void AUserKeepsItsOwnNameButCannotTakeAnothers()
        {
            LoadIds("LG1");
            // The name lookup returns U7, the id of the user being edited, so the edit is allowed;
            // a later save of U8 under the same name is refused.
            Load("AppUser", "AppUserId", "U7");
            UserDS ds = NewUser("U7", "ravi");
            ds.AcceptChanges();
            ds.Tables["AppUser"].Rows[0]["FullName"] = "Ravi K";

            Assert.True(new UserDB().post(ds, EntryEnum.Edit));

            Assert.Contains("AppUser.AppUserName = 'ravi'", Log.First(c => c.CommandText.StartsWith("SELECT AppUser.AppUserId")).CommandText);
            Assert.Equal("U7", Param(Sent("UPDATE [AppUser]").Single(), "@key"));
            Assert.Equal("ravi", Inserted("LogMast")["LogDesc"]);
            // An edit sends IsNewData 0, and the LogMast description is the user name.
            Assert.Equal(0, Param(Sent("INSERT INTO DataForHo").Single(), "@IsNewData"));

            // The refusal comes as a DALException, and no INSERT into AppUser is sent.
            DALException e = Assert.Throws<DALException>(() => new UserDB().post(NewUser("U8", "ravi"), EntryEnum.Add));
            Assert.StartsWith("DUPLICATE USER NAME", e.Message);
            Assert.Empty(Sent("INSERT INTO [AppUser]"));
        }

        [Fact]
        public void ANewRoleIsSavedWithATranNoLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            UserRoleDS ds = new UserRoleDS();
            ds.Tables["Rolemast"].Rows.Add("RM1", "Clerk");

            // A role save inserts with tran no TN5 and the session location, logs the role name as
            // LogDesc, and forwards the Rolemast record.
            Assert.True(new UserRoleDB().post(ds, EntryEnum.Add));

            LoggedInsert role = Inserted("Rolemast");
            Assert.Equal("TN5", role["TNO"]);
            Assert.Equal("L1", role["LocId"]);
            Assert.Equal("Clerk", Inserted("LogMast")["LogDesc"]);
            Assert.Equal("RM1", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("Rolemast", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTable"));
        }

        [Fact]
        public void ANewUsersMenuItemsAreSavedWithATranNoLogAndDataForHeadOffice()
        {
            LoadIds("LG1");
            UserMenuItemDS ds = new UserMenuItemDS();
            ds.Tables["AppUser"].Rows.Add("U7", "ravi");
            ds.Tables["UserM"].Rows.Add("UM1", "U7", "M4");

            // The AppUser row and its UserM row share TN5; the log and the DataForHo entry are
            // keyed by the user id U7 rather than the menu row.
            Assert.True(new UserMenuItemDB().post(ds, EntryEnum.Add));

            Assert.Equal("TN5", Inserted("AppUser")["TNO"]);
            Assert.Equal(new object[] { "U7", "M4" }, new[] { Inserted("UserM")["AppUserID"], Inserted("UserM")["MenuItemId"] });
            Assert.Equal("ravi", Inserted("LogMast")["LogDesc"]);
            Assert.Equal("U7", Inserted("LogMast")["FactTableId"]);
            Assert.Equal("U7", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void AUsersMenuItemsAreFetchedById()
        {
            Load("UserM", "UserMID,AppUserID,MenuItemId", "UM1", "U7", "M4", "UM2", "U7", "M5");
            UserMenuItemDS ds = new UserMenuItemDS();

            // fillByID binds the user id as @id and fills both UserM rows for it in the order
            // returned.
            new UserMenuItemDB().fillByID(ds, "U7");

            Assert.Equal(new object[] { "M4", "M5" }, ds.Tables["UserM"].Rows.Cast<DataRow>().Select(r => r["MenuItemId"]));
            Assert.Equal("U7", Param(Sent("FROM [UserM]").Single(), "@id"));
        }

        [Fact]
        public void AFavoriteIsSavedWithDataForHeadOfficeButNoLog()
        {
            LoadIds("HO1");
            DataSet ds = new DataSet();
            DataTable favorite = ds.Tables.Add("Favorite");
            favorite.Columns.Add("FavoriteId");
            favorite.Columns.Add("MenuItemId");
            favorite.Columns.Add("TNO");
            favorite.Columns.Add("R", typeof(int));
            favorite.Columns.Add("LocId");
            favorite.Columns.Add("EDt", typeof(DateTime));
            // Only the id and the menu item are given; TNO, R, LocId and EDt are filled in by
            // post.
            favorite.Rows.Add("F1", "M1");

            Assert.True(new FavoriteDB().post(ds, EntryEnum.Add));

            LoggedInsert insert = Inserted("Favorite");
            Assert.Equal("M1", insert["MenuItemId"]);
            Assert.Equal("TN5", insert["TNO"]);
            Assert.Equal(0, insert["R"]);
            Assert.Equal("L1", insert["LocId"]);
            Assert.IsType<DateTime>(insert["EDt"]);
            Assert.Equal("F1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
            // No command mentions LogMast, so a favorite is forwarded but not logged.
            Assert.Empty(Sent("LogMast"));
        }

        [Fact]
        public void AUserConfigurationIsLoggedForTheGivenUserLocationAndPhid()
        {
            LoadIds("LG1");
            ConfigMastDS ds = new ConfigMastDS();
            ds.Tables["ConfigMast"].Rows.Add("CM1", "Round off");

            // The location, PHID and user passed in go to the LogMast row only, while the
            // ConfigMast row still takes the session location L1; the log's MId is #B39.
            Assert.True(new UserConfigDB().post(ds, EntryEnum.Add, "L2", "002", "U5"));

            Assert.Equal("L1", Inserted("ConfigMast")["LocId"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("ConfigMast", log["FactTable"]);
            Assert.Equal("CM1", log["FactTableId"]);
            Assert.Equal("U5", log["UId"]);
            Assert.Equal("#B39", log["MId"]);
            Assert.Equal("L2", log["LocId"]);
            Assert.Equal("002", log["PHID"]);
            Assert.Equal("CM1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void AConfigurationWithNoUserOrRuleSetValueIsTakenFromConfigMast()
        {
            // U9's rule set is RS7, and with no UserConfig rows both lookups come back empty, so
            // the values are read from ConfigMast.
            Load("AppUser", "RuleSetId", "RS7");
            Load("ConfigMast", "ConfigMastID,ValueType,NumValue,CharValue,CharSubValue,DtValue",
                "CM1", "N", 12.75m, "YES", "Y1", new DateTime(2026, 4, 1));

            Config config = new ConfigMastDB().getConfigObjectByID("CM1", "U9");

            Assert.Equal("N", config.valueType);
            Assert.Equal(12.75m, config.numValue);
            // intNumValue drops the fraction, so 12.75 gives 12.
            Assert.Equal(12, config.intNumValue);
            Assert.Equal("YES", config.charValue);
            Assert.Equal("Y1", config.charSubValue);
            Assert.Equal(new DateTime(2026, 4, 1), config.dtValue);
            // Four queries in order: the user's config, the user's rule set, the rule set's
            // config, then ConfigMast with Settings.dbNoLockString.
            Assert.Equal(4, Log.Count);
            Assert.Contains("WHERE UserConfig.ConfigMastID='CM1' AND UserConfig.AppUserID='U9' ", Log[0].CommandText);
            Assert.Contains("Where AppUserID='U9'", Log[1].CommandText);
            Assert.Contains("WHERE UserConfig.ConfigMastID='CM1' AND UserConfig.RuleSetID='RS7' ", Log[2].CommandText);
            Assert.EndsWith("FROM ConfigMast  " + Settings.dbNoLockString + "  WHERE ConfigMastID='CM1'", Log[3].CommandText);
        }

        [Fact]
        public void AnAccountsConfigurationFallsBackToConfigMastWhenTheAccountHasNoRow()
        {
            // ConfigMast holds only the character value A4 with type S, and NumValue is null.
            Load("ConfigMast", "NumValue,ValueType,DtValue,CharValue", null, "S", null, "A4");

            // The third query reads the account's row from AcMast; with nothing found there, the
            // character value comes from ConfigMast.
            Assert.Equal("A4", new ConfigMastDB().getAcConfigSByAcMastID("CM1", "A9", "U1"));
            Assert.Contains("FROM AcMast  " + Settings.dbNoLockString + "  WHERE AcMastID='A9'", Log[2].CommandText);
            // A null NumValue gives 0.
            Assert.Equal(0, new ConfigMastDB().getConfigMastNByID("CM1"));
        }

        [Fact]
        public void AMissingConfigurationIsSoughtUnderTheSessionsUserAndRuleSet()
        {
            // Without a user argument the session user U1 and its rule set RS1 are used; since
            // nothing is found, the Config keeps a null type, a zero number and DateTime.MinValue.
            Config config = new ConfigMastDB().getConfigObjectByID("CM9");

            Assert.Null(config.valueType);
            Assert.Equal(0m, config.numValue);
            Assert.Equal(DateTime.MinValue, config.dtValue);
            Assert.Contains("UserConfig.AppUserID='U1'", Log[0].CommandText);
            Assert.Contains("UserConfig.RuleSetID='RS1'", Log[2].CommandText);
        }

        [Fact]
        public void ANewRuleSetAndItsConfigurationsShareOneTranNo()
        {
            LoadIds("LG1");
            ConfigRuleDS ds = new ConfigRuleDS();
            ds.Tables["RuleSet"].Rows.Add("RS3", "Strict");
            ds.Tables["UserConfig"].Rows.Add("UC1", "RS3", "CM1");
            ds.Tables["UserConfig"].Rows.Add("UC2", "RS3", "CM2");

            // One post inserts the RuleSet and both UserConfig rows with the same tran no TN5,
            // logs the rule set's name, and forwards one DataForHo record keyed by RS3.
            Assert.True(new ConfigRuleDB().post(ds, EntryEnum.Add));

            Assert.Equal("TN5", Inserted("RuleSet")["TNO"]);
            Assert.All(Sent("INSERT INTO [UserConfig]"), c => Assert.Equal("TN5", new LoggedInsert(c)["TNO"]));
            Assert.Equal(2, Sent("INSERT INTO [UserConfig]").Count);
            Assert.Equal("Strict", Inserted("LogMast")["LogDesc"]);
            Assert.Equal("RS3", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }
    }
}
