/*
 * Exercises NomastDB's numbering through xUnit facts. Each fact loads the rows its queries should
 * find, calls one NomastDB method, and checks both the number built and the SQL or procedure
 * parameters sent. Mask and Sequence set up the two inputs most facts share: the mask elements and
 * the next number from GetNewNoAddSequence. NewAccountNo runs newAcNo inside InTransaction with
 * fixed numbering, head, location and section ids. The mask facts trace how elements, sorted by
 * their order column, are padded, separated and joined into the final number.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Numbering: the NoMast save, the number configuration and the numbers NomastDB builds from its
    /// Number and the mask (NoMastMask, NoMaskDet) configured for the numbering.
    /// </summary>
    public class NumberingTests : StandInTest
    {
        /// <summary>
        /// Mask arguments come in groups of six values in exactly this column order, so each group
        /// is one NoMaskDet element.
        /// </summary>
        private const string MaskColumns = "NoElementType,NoElementOrd,ElementWidth,PrefixChar,Saparator,SaparatorPosition";

        /// <summary>The numbering's mask #MK1 with its elements: type, order, width, padding char, separator, its position.</summary>
        private static void Mask(params object[] elements)
        {
            // The NoMastMask row supplies the mask id #MK1, which the lookups are later asserted
            // against as NomaskID ='#MK1'.
            Load("NoMastMask", "NoMaskId", "#MK1");
            Load("NoMaskDet", MaskColumns, elements);
        }

        /// <summary>The next number that the procedure GetNewNoAddSequence hands out.</summary>
        private static void Sequence(object vcno, string no)
        {
            // Prefix A, suffix X and gen code L are fixed here; only vcno and the returned number
            // vary, and a null vcno is the case that makes number building fail.
            Load("GetNewNoAddSequence", "mOutPFix,mOutVcno,mOutSFix,mOutNo,mNoGenCode,mSQSaparator", "A", vcno, "X", no, "L", "");
        }

        private static T InTransaction<T>(Func<IDbTransaction, DataBase, T> build)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                // The connection is disposed as soon as build returns, so build must finish all
                // its work on the transaction before returning; the transaction is neither
                // committed nor rolled back here.
                return build(con.BeginTransaction(), db);
            }
        }

        private static Number NewAccountNo(string locPfix, string secPfix)
        {
            // NM1, H1, L1 and S1 are the ids the facts assert on: H1 appears in the Account query,
            // and L1 and S1 in the sequence parameters.
            return InTransaction((tran, db) => new NomastDB().newAcNo("NM1", "H1", "L1", "S1", locPfix, secPfix, tran, db));
        }

        /// <summary>
        /// Besides the Nomast insert, the post must write a LogMast entry holding the id and the
        /// name, and a DataForHo row keyed by the same id.
        /// </summary>
        [Fact]
        public void NoMastSaveWritesTheNumberingWithItsLog()
        {
            LoadIds("N1");
            NomastDS ds = new NomastDS();
            DataRow row = ds.Tables["Nomast"].NewRow();
            row["NoMastId"] = "NM1";
            row["Name"] = "Loans";
            ds.Tables["Nomast"].Rows.Add(row);

            Assert.True(new NomastDB().post(ds, EntryEnum.Add));

            Assert.Equal("TN5", Inserted("Nomast")["TNO"]);
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal(new object[] { "NM1", "Loans" }, new[] { log["FactTableId"], log["LogDesc"] });
            Assert.Equal("NM1", Param(Sent("INSERT INTO DataForHo").Single(), "@FactTableId"));
        }

        [Fact]
        public void AnAccountNumberJoinsTheMaskElementsInTheirOrderZeroPaddingTheNumber()
        {
            Sequence(42, "A42X");
            Load("Account", "Pfix", "SB");
            // Sorted by their order column, the five elements give BR (the location prefix passed
            // in), SB (the Account Pfix), A (the sequence prefix), 42 padded to width 5 with '0'
            // as 00042, and X, joined as BRSBA00042X.
            Mask(5, 4, 5, "0", "", 0, 1, 1, 0, "", "", 0, 3, 2, 0, "", "", 0, 4, 3, 0, "", "", 0, 6, 5, 0, "", "", 0);

            Number number = NewAccountNo("BR", "S1");

            Assert.Equal("BRSBA00042X", number.no);
            // shortAc is the sequence's own number A42X, not the masked one.
            Assert.Equal("A42X", number.shortAc);
            var next = Sent("GetNewNoAddSequence").Single();
            // newAcNo hands the sequence a fixed 1900-01-01 date, whereas newRefNo passes its
            // caller's date.
            Assert.Equal(new object[] { "NM1", new DateTime(1900, 1, 1), "L1", "S1", "001" }, next.Parameters.Take(5).Select(p => p.Value));
            Assert.Contains("AcmastId = 'H1'", Sent("FROM Account").Single().CommandText);
            Assert.Single(Sent("NomaskID ='#MK1'"));
        }

        [Fact]
        public void AnUnpaddedElementTakesItsSeparatorBeforeOrAfterAsPlaced()
        {
            Sequence(42, "");
            // Order 1 gives A with separator / at position 1, so after it; order 2 gives 42
            // unpadded with - at position 0, so before it; then X, which gives A + / + - + 42 + X.
            Mask(4, 1, 0, "", "/", 1, 5, 2, 0, "", "-", 0, 6, 3, 0, "", "", 0);

            Number number = NewAccountNo("BR", "S1");

            Assert.Equal("A/-42X", number.no);
            // With the sequence returning an empty number, shortAc comes out equal to the built
            // number.
            Assert.Equal("A/-42X", number.shortAc);
        }

        [Fact]
        public void TheSectionIsZerosWhenItIsTheLocationElsePaddedWithSpaces()
        {
            Sequence(42, "");
            // The section element has width 3 and no padding char. When section and location are
            // both BR it becomes 000, giving BR00042; with section S1 it is space padded to ' S1',
            // giving BR S142.
            Mask(1, 1, 0, "", "", 0, 2, 2, 3, "", "", 0, 5, 3, 0, "", "", 0);

            Assert.Equal("BR00042", NewAccountNo("BR", "BR").no);
            Assert.Equal("BR S142", NewAccountNo("BR", "S1").no);
            // Reloading the mask with a single section element padded by a space yields just the
            // padded section.
            Mask(2, 1, 3, " ", "", 0);
            Assert.Equal(" S1", NewAccountNo("BR", "S1").no);
        }

        [Fact]
        public void WithoutAMaskOfItsOwnTheNumberingTakesTheMaskOfItsTypeElseTheFirstMask()
        {
            Sequence(42, "");
            // No NoMastMask row is loaded, so the lookup by NoMastId finds nothing. The second
            // lookup then goes by the numbering's type T2 with NoMastId null, and when that also
            // finds nothing, #NOMASK1 is used.
            Load("NoMast", "NoMastId,NoMastType", "NM1", "T2");
            Load("NoMaskDet", MaskColumns, 5, 1, 3, "0", "", 0);

            // The one element pads 42 to width 3 with '0'.
            Assert.Equal("042", NewAccountNo("BR", "S1").no);
            Assert.Contains("NoMastMask.R=0  and NoMastId = 'NM1'", Sent("FROM NoMastMask")[0].CommandText);
            Assert.Contains("NoMastMask.R=0  and NoMastId   is null  and NoMastType = 'T2'", Sent("FROM NoMastMask")[1].CommandText);
            Assert.Single(Sent("NomaskID ='#NOMASK1'"));
        }

        [Fact]
        public void ANumberingThatHandsOutNoNumberFails()
        {
            // A null vcno from the sequence makes newAcNo throw a plain Exception instead of
            // returning a Number.
            Sequence(null, "");

            Exception e = Assert.Throws<Exception>(() => NewAccountNo("BR", "S1"));

            Assert.Equal("Invalid Number (Number is Empty)", e.Message);
        }

        [Fact]
        public void APartyNumberByDistrictAndTalukTakesTheFourthMaskOthersTheSecond()
        {
            // newPartyNoByMannual takes the number 7 directly, and the elements give D1, T2 and 7
            // padded to 0007.
            Load("NoMaskDet", MaskColumns, 7, 1, 0, "", "", 0, 8, 2, 0, "", "", 0, 5, 3, 4, "0", "", 0);
            NomastDB db = new NomastDB();

            Number number = db.newPartyNoByMannual("#PG", "BR", "S1", "A", 7, "X", "D1", "T2", null, null);
            Assert.Equal("D1T20007", number.no);
            // Numbering #PG is asserted to read #NOMASK4, and #PM to read #NOMASK2.
            Assert.Single(Sent("NomaskID ='#NOMASK4'"));

            db.newPartyNoByMannual("#PM", "BR", "S1", "A", 7, "X", "D1", "T2", null, null);
            Assert.Single(Sent("NomaskID ='#NOMASK2'"));
        }

        [Fact]
        public void AReferenceNumberTakesTheLocationAndSectionPrefixesWhenTheNumberingSaysSo()
        {
            Sequence(7, "R-7");
            // BrPrefixType 1 puts the location and section prefixes BR and S1 before the sequence
            // number; reloading it as 0 leaves R-7 unchanged.
            Load("NoMast", "NoMastId,BrPrefixType", "NM1", 1);
            DateTime date = new DateTime(2026, 5, 2);
            Func<Number> next = () => InTransaction((tran, db) => new NomastDB().newRefNo("NM1", "L1", "S1", "BR", "S1", date, tran, db));

            Assert.Equal("BRS1R-7", next().no);
            // Unlike newAcNo, newRefNo passes the caller's date on to the sequence as @date.
            Assert.Equal(date, Param(Sent("GetNewNoAddSequence")[0], "@date"));

            Load("NoMast", "NoMastId,BrPrefixType", "NM1", 0);
            Assert.Equal("R-7", next().no);
        }

        [Fact]
        public void ANewBillNumberIsMaskedThenTakesTheLocationAndSectionPrefixes()
        {
            Sequence(7, "A7X");
            Load("NoMast", "NoMastId,BrPrefixType", "NM1", 1);
            Load("LocSec", "BrPfix", "B");
            // The single element pads 7 to 007, and both prefixes come out as the loaded BrPfix B,
            // so the bill number is BB007.
            Mask(5, 1, 3, "0", "", 0);
            DataTable billMast = new DataTable("Billmast");
            foreach (string column in "LocId,SecId,NoMastId,NoEntryType,Vcno,Pfix,Sfix,Dt,BillNo".Split(','))
            {
                billMast.Columns.Add(column);
            }
            // Eight values for nine columns leave BillNo null for createNewTransactionNumber to
            // fill.
            DataRow row = billMast.Rows.Add("L1", "S1", "NM1", "0", "0", "", "", "2026-05-02");

            InTransaction((tran, db) => { new NomastDB().createNewTransactionNumber(row, "BillNo", "Dt", tran, db); return 0; });

            Assert.Equal("BB007", row["BillNo"]);
        }

        [Fact]
        public void AManualAccountNumberIsBuiltFromItsTypedPartsWithoutTakingANumber()
        {
            Load("Account", "Pfix", "SB");
            // The elements give SB from Account, A from the row's Pfix, Vcno 42 padded to 00042,
            // and the row's Sfix X.
            Mask(3, 1, 0, "", "", 0, 4, 2, 0, "", "", 0, 5, 3, 5, "0", "", 0, 6, 4, 0, "", "", 0);
            DataTable acMast = new DataTable("AcMast");
            foreach (string column in "SecId,LocId,NoMastId,AcParentId,Pfix,NoEntryType,IsFromCenter,Vcno,Sfix,Pzero,Account,AccountK".Split(','))
            {
                acMast.Columns.Add(column);
            }
            // With NoEntryType 1 and a null transaction and DataBase, the number is built from the
            // row's own Vcno, and no sequence is asked.
            DataRow row = acMast.Rows.Add("S1", "L1", "NM1", "H1", "A", "1", null, "42", "X");

            new NomastDB().createNewAccountNumber(row, null, null);

            Assert.Equal("SBA00042X", row["Account"]);
            // AccountK holds the unmasked parts A, 42 and X.
            Assert.Equal("A42X", row["AccountK"]);
            Assert.Empty(Sent("GetNewNoAddSequence"));
        }

        [Fact]
        public void TheNumberConfigurationIsReadWithThePrefixesTheMaskEnables()
        {
            // The configured pfix ' A ' is expected back trimmed as A.
            Load("GetNoConfigDetailByNomastid", "prdTypeId,pfix,sfix,noEntryType,chkDupli,nogencode,SQFilltype", "#NY", " A ", "X", 1, 1, "LS", 0);
            // The mask's elements are of types 4 and 6, and enablePfix and enableSfix both come
            // back as 1; the separator / of the first element becomes sqSaparator.
            Mask(4, 1, 0, "", "/", 1, 6, 2, 0, "", "", 0);
            DateTime date = new DateTime(2026, 5, 2);

            Number number = new NomastDB().getNoConfig("NM1", date, "L1", "S1");

            Assert.Equal(new object[] { "#NY", "A", "LS", 1, 1, 1, "/" },
                new object[] { number.prdTypeId, number.pPfix, number.noGenCode, number.chkDupli, number.enablePfix, number.enableSfix, number.sqSaparator });
            // The procedure receives the numbering, the date, the location and the section in that
            // order.
            Assert.Equal(new object[] { "NM1", date, "L1", "S1" }, Log[0].Parameters.Select(p => p.Value));

            // A result with the column but no row makes getNoConfig throw DALException.
            Load("GetNoConfigDetailByNomastid", "prdTypeId");
            Assert.Throws<DALException>(() => new NomastDB().getNoConfig("NM9", date, "L1", "S1"));
        }

        [Fact]
        public void AManualNumberIsADuplicateOnlyInTheYearAndPlaceItsNumberingCounts()
        {
            Load("GetNoConfigDetailByNomastid", "prdTypeId,pfix,sfix,noEntryType,chkDupli,nogencode,SQFilltype", "#NY", "", "", 1, 1, "LS", 0);
            Load("NoMastMask", "NoMaskId", "#MK1");
            // The Voucher lookup finds an existing record V9 with the same bill number.
            Load("Voucher", "VoucherId", "V9");
            DataTable voucher = new DataTable("Voucher");
            voucher.Columns.Add("VoucherId");
            foreach (string column in "NoEntryType,NoMastId,Dt,LocId,SecId,BillNo".Split(','))
            {
                voucher.Columns.Add(column);
            }
            voucher.PrimaryKey = new[] { voucher.Columns[0] };
            DataRow row = voucher.Rows.Add("V1", "1", "NM1", "2026-06-15", "L1", "S1", "B7");
            Func<bool> valid = () => InTransaction((tran, db) => new NomastDB().validateDuplicateTransactionManualNumber(row, voucher, "BillNo", "Dt", tran, db));

            // Row V1 collides with V9, so the number is invalid. The query limits the match to the
            // numbering, location, section and the calendar year of the row's date 2026-06-15,
            // that is from 2026-01-01 up to 2027-01-01.
            Assert.False(valid());
            Assert.Contains("Voucher.BillNo='B7' AND Voucher.R = 0  AND Voucher.NomastId ='NM1' AND Voucher.LocId ='L1' AND Voucher.SecId ='S1' " +
                "AND Voucher.Dt>= '2026-01-01' AND Voucher.Dt< '2027-01-01'", Sent("Select Voucher.VoucherId")[0].CommandText);
            // Once the row is itself V9, the only match is the record being edited, so the number
            // is valid.
            row["VoucherId"] = "V9";
            Assert.True(valid());
        }

        [Fact]
        public void TheLastNumberIsTheNumberingsLatestAndTheNextIsNineDigits()
        {
            Load("Billmast", "pfix,vcno,sfix", "B", 41, "");
            Load("notran", "LastNo", 41);
            NomastDB nomast = new NomastDB();

            // getLastNo appends the caller's condition to the numbering filter and orders newest
            // first by edt.
            Assert.Equal(41, nomast.getLastNo("NM1", "Billmast", "LocId='L1'").Tables[0].Rows[0]["vcno"]);
            Assert.Contains("where  nomastid = 'NM1' and r=0  and t = 0  and  LocId='L1' order by edt desc", Log[0].CommandText);
            // The last number 41 from notran plus one is 42, left padded with zeros to nine
            // digits.
            Assert.Equal("000000042", nomast.getLastNoByNoMastID("NM1"));
        }
    }
}
