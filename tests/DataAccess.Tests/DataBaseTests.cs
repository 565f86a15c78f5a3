/*
 * Exercises DataBase's save and fill path through the commands it sends, which the base class
 * records in Log. Small helpers build a one-row CommentMastDS and run work on a DataBase inside
 * one transaction that is committed once the work returns. The tests cover how changed rows become
 * DELETE, UPDATE and INSERT commands, and how rows are prepared with location, PHID and flags.
 * They also cover the LogMast and DataForHo records a save writes, filling by id, keeping the
 * original PHID on edit, and the update-or-insert merge.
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
    /// The rules of DataBase's save and fill path that every post and fillByID rests on.
    /// </summary>
    public class DataBaseTests : StandInTest
    {
        /// <summary>
        /// Builds an unsaved CommentMastDS with one added row holding the given id and the note
        /// "first note", which a later test reads back from serialized bytes.
        /// </summary>
        private static CommentMastDS NewComment(string id)
        {
            CommentMastDS ds = new CommentMastDS();
            DataRow row = ds.Tables["CommentMast"].NewRow();
            row["CommentMastId"] = id;
            row["Note"] = "first note";
            ds.Tables["CommentMast"].Rows.Add(row);
            return ds;
        }

        /// <summary>
        /// Opens a connection from a fresh DataBase, begins a transaction, and hands both to the
        /// work; Commit runs only if the work returns without throwing.
        /// </summary>
        private static void InTransaction(Action<DataBase, IDbTransaction> work)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                IDbTransaction tran = con.BeginTransaction();
                work(db, tran);
                tran.Commit();
            }
        }

        /// <summary>
        /// Saves the DataSet for the given entry type, naming the master table and its id column,
        /// in its own committed transaction.
        /// </summary>
        private static void Save(DataSet ds, EntryEnum entry, string table, string id)
        {
            InTransaction((db, tran) => db.UpdateDataset(ds, entry, tran, table, id));
        }

        [Fact]
        public void EachChangedRowBecomesItsCommandKeyedByItsId()
        {
            AccountDS ds = new AccountDS();
            ds.Tables["Acmast"].Rows.Add(ds.Tables["Acmast"].NewRow());
            ds.Tables["Acmast"].Rows[0]["AcMastId"] = "A1";
            ds.Tables["AcHdExtra"].Rows.Add(ds.Tables["AcHdExtra"].NewRow());
            ds.Tables["AcHdExtra"].Rows[0]["AcHdExtraId"] = "X1";
            ds.Tables["AcHdExtra"].Rows.Add(ds.Tables["AcHdExtra"].NewRow());
            ds.Tables["AcHdExtra"].Rows[1]["AcHdExtraId"] = "X2";
            // AcceptChanges leaves all three rows Unchanged, so only the edits below produce
            // commands.
            ds.AcceptChanges();
            // The key itself is changed, so the UPDATE has to find the row by its original value
            // A1 rather than the current A2.
            ds.Tables["Acmast"].Rows[0]["AcMastId"] = "A2";
            ds.Tables["Acmast"].Rows[0]["Account"] = "Cash";
            // Only the X1 row is deleted; X2 stays unchanged, so exactly one DELETE is expected.
            ds.Tables["AcHdExtra"].Rows[0].Delete();
            DataRow added = ds.Tables["P20AcHdExtra"].NewRow();
            added["P20AcHdExtraId"] = "P1";
            ds.Tables["P20AcHdExtra"].Rows.Add(added);

            Save(ds, EntryEnum.Edit, "Acmast", "AcMastId");

            // The expected order here is the delete, then the update, then the insert; the UPDATE
            // lists the changed columns as @p0 and @p1 and binds the old key as @key.
            Assert.Equal(3, Log.Count);
            Assert.StartsWith("DELETE FROM [AcHdExtra] WHERE [AcHdExtraId] = @key", Log[0].CommandText);
            Assert.Equal("X1", Param(Log[0], "@key"));
            Assert.StartsWith("UPDATE [Acmast] SET [AcMastId] = @p0, [Account] = @p1", Log[1].CommandText);
            Assert.EndsWith("WHERE [AcMastId] = @key", Log[1].CommandText);
            Assert.Equal("A1", Param(Log[1], "@key"));
            Assert.Equal("Cash", Param(Log[1], "@p1"));
            Assert.StartsWith("INSERT INTO [P20AcHdExtra] ([P20AcHdExtraId], [AcMastId]", Log[2].CommandText);
            Assert.Equal("P1", Param(Log[2], "@p0"));
            // After the save no changes are pending on the DataSet.
            Assert.False(ds.HasChanges());
        }

        [Fact]
        public void PreparingSetsTheFieldsOfANewRowAndDeletesByFlag()
        {
            CommentMastDS ds = NewComment("C1");
            // For Add, the row gets R and T of 0, the session location L1, the active PHID 001 and
            // a DateTime in EDt, all taken from the session set up by the base class.
            new DataBase().prepareDsForUpdation(ds, "CommentMast", EntryEnum.Add);
            DataRow row = ds.Tables["CommentMast"].Rows[0];
            Assert.Equal(0, row["R"]);
            Assert.Equal(0, row["T"]);
            Assert.Equal("L1", row["LocId"]);
            Assert.Equal("001", row["PHID"]);
            Assert.IsType<DateTime>(row["EDt"]);

            // After acceptance, a Delete entry does not remove the row: it sets R to 1, which
            // leaves the row Modified.
            ds.AcceptChanges();
            new DataBase().prepareDsForUpdation(ds, "CommentMast", EntryEnum.Delete);
            Assert.Equal(1, row["R"]);
            Assert.Equal(DataRowState.Modified, row.RowState);
        }

        [Fact]
        public void ADataSetFlaggedForPreparationIsPreparedByTheUpdate()
        {
            CommentMastDS ds = NewComment("C1");
            // The PrepareDSForUpdation extended property makes UpdateDataset run the preparation
            // itself, so the INSERT already carries LocId and R.
            ds.ExtendedProperties.Add("PrepareDSForUpdation", true);

            Save(ds, EntryEnum.Add, "CommentMast", "CommentMastId");

            LoggedInsert insert = Inserted("CommentMast");
            Assert.Equal("L1", insert["LocId"]);
            Assert.Equal(0, insert["R"]);
        }

        [Fact]
        public void TrackUpdateLogsTheRecordAndTheLogIsWritten()
        {
            // Every new primary id comes out as LG1, which becomes the LogMastId.
            LoadIds("LG1");
            CommentMastDS ds = NewComment("C1");
            // The stored EDt is old and accepted; the last assertion checks that the log row is
            // not stamped with it.
            ds.Tables["CommentMast"].Rows[0]["EDt"] = new DateTime(2020, 1, 1);
            ds.AcceptChanges();
            InTransaction((db, tran) =>
            {
                // TrackUpdate runs before UpdateDataset in the same transaction.
                db.TrackUpdate(ds, EntryEnum.Edit, tran, "CommentMast", "CommentMastId");
                db.UpdateDataset(ds, EntryEnum.Edit, tran, "CommentMast", "CommentMastId");
            });

            LoggedInsert log = Inserted("LogMast");
            Assert.Equal("LG1", log["LogMastId"]);
            Assert.Equal("CommentMast", log["FactTable"]);
            Assert.Equal("C1", log["FactTableId"]);
            Assert.Equal((int)EntryEnum.Edit, log["EntryType"]);
            Assert.Equal("U1", log["UId"]);
            Assert.True((DateTime)log["EDt"] > DateTime.Today.AddDays(-1), "an unchanged record is logged at the entry date");
        }

        [Fact]
        public void DataForHeadOfficeCarriesTheRecordAndItsData()
        {
            // The new DataForHo id is HO1 and the sequence id is 7, which turns up as @SeqNo.
            LoadIds("HO1");
            CommentMastDS ds = NewComment("C1");
            InTransaction((db, tran) => db.UpdateDataForHO(ds, EntryEnum.Add, tran, "CommentMast", "CommentMastId"));

            var sent = Sent("INSERT INTO DataForHo").Single();
            Assert.Equal("HO1", Param(sent, "@DataForHoId"));
            Assert.Equal("CommentMast", Param(sent, "@FactTable"));
            Assert.Equal("C1", Param(sent, "@FactTableId"));
            // An Add sends IsNewData 1; the user tests see 0 for an Edit.
            Assert.Equal(1, Param(sent, "@IsNewData"));
            Assert.Equal("7", Param(sent, "@SeqNo"));
            DataSet data = new DataSet();
            // The record travels as XML bytes in @ByteData, so reading them back has to give the
            // row's note.
            data.ReadXml(new MemoryStream((byte[])Param(sent, "@ByteData")));
            Assert.Equal("first note", data.Tables["CommentMast"].Rows[0]["Note"]);
        }

        [Fact]
        public void FillByIdFillsTheTablesOfTheIdButNotTheLog()
        {
            // Two related tables hold rows for A1; each column takes the type of its first value.
            Load("Acmast", "AcMastId,Account", "A1", "Cash");
            Load("AcHdExtra", "AcHdExtraId,AcMastId", "X1", "A1");
            AccountDS ds = new AccountDS();
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                db.FillDatasetByID(ds, con, "AcMastId", "A1");
            }

            Assert.Equal("Cash", ds.Tables["Acmast"].Rows[0]["Account"]);
            Assert.Single(ds.Tables["AcHdExtra"].Rows);
            // Three queries, each binding A1 as @id, and none of them touches LogMast.
            Assert.Equal(3, Log.Count);
            Assert.All(Log, c => Assert.Equal("A1", Param(c, "@id")));
            Assert.DoesNotContain(Log, c => c.CommandText.Contains("LogMast"));
        }

        [Fact]
        public void AnEditKeepsTheRecordsOriginalPhid()
        {
            CommentMastDS ds = NewComment("C1");
            ds.Tables["CommentMast"].Rows[0]["PHID"] = "001";
            ds.AcceptChanges();
            // PHID changes from 001 to 002 after AcceptChanges, so the row's original version
            // still holds 001.
            ds.Tables["CommentMast"].Rows[0]["PHID"] = "002";

            // For Edit the modified row's original PHID is copied back over its current value.
            new DataBase().ResetPhidtoOriginStateForModified(ds, "CommentMast", EntryEnum.Edit);

            Assert.Equal("001", ds.Tables["CommentMast"].Rows[0]["PHID"]);
        }

        [Fact]
        public void MergedMasterDataUpdatesOrInsertsEachRow()
        {
            CommentMastDS ds = NewComment("C1");
            // The row is sent as one conditional statement: UPDATE when a row with the key exists,
            // otherwise INSERT.
            new DataBase().MergeMasterData(ds);

            var sent = Sent("IF EXISTS").Single();
            Assert.StartsWith("IF EXISTS (SELECT 1 FROM [CommentMast] WHERE [CommentMastId] = @key) UPDATE [CommentMast]", sent.CommandText);
            Assert.Contains(" ELSE INSERT INTO [CommentMast]", sent.CommandText);
            Assert.Equal("C1", Param(sent, "@key"));
        }
    }
}
