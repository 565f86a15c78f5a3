/*
 * Checks that ControlDB.NewPrimaryId returns the id read from GetNewPrimaryID, sends the table
 * name as @tblName, and adds "_1" once the location is not core.
 */
using DataAccess;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    public class ControlTests : StandInTest
    {
        [Fact]
        public void NewPrimaryIdReadsTheProceduresOutputAndMarksABranchId()
        {
            Load("GetNewPrimaryID", "returnId", "AC42");

            Assert.Equal("AC42", new ControlDB().NewPrimaryId("Acmast"));
            Assert.Equal("Acmast", Param(Sent("GetNewPrimaryID")[0], "@tblName"));

            Settings.locationInfo.isCore = (int)EnumIsCore.NotCore;
            Assert.Equal("AC42_1", new ControlDB().NewPrimaryId("Acmast"));
        }
    }
}
