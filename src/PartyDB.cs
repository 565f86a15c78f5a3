/*
 * Runs read and update queries against the party, account and address tables and returns the
 * results as DataSets or single strings and numbers. Each public method builds its own SQL text,
 * creates a new DataBase object, opens a connection in a using block, runs one or two statements
 * and hands the result back without keeping any state. Values from callers are embedded in the SQL
 * after escapeSql doubles their single quotes, except where a caller passes a whole WHERE
 * predicate, which goes in as written. Common.Settings.dbNoLockString is appended after most table
 * names, and many lookups also filter on R = 0.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so instances carry no state and calls can be made in any order; every
    /// method opens and disposes its own connection.
    /// </summary>
    public class PartyDB
    {
        /// <summary>
        /// Returns every PartyHeads column for the rows whose PartyMastId equals the given id, not
        /// a column named after the head.
        /// </summary>
        public System.Data.DataSet getPartyHeadFeatureByID(string partyHeadId)
        {
            // The id is passed through escapeSql, so a value such as O'Neil becomes O''Neil inside
            // the quoted literal; a null id concatenates as nothing and compares against ''.
            string strSQL = "SELECT PartyHeads.* FROM PartyHeads  " + Common.Settings.dbNoLockString + "  WHERE PartyMastId ='" + escapeSql(partyHeadId) + "'";
            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// Prefix search that tries the party number first and the name second, and reports through
        /// partyORname which one matched.
        /// </summary>
        public DataSet getListByPartyNoOrName(string typedString, string filterString, out string partyORname)
        {
            DataBase dataBase = new DataBase();
            // The out value must be set on every path, including the one where typedString is
            // empty and no query runs.
            partyORname = string.Empty;
            string selectClause = "SELECT PartyList.MemberNo, PartyList.PartyMastId, PartyList.Name, PartyList.Pname, PartyList.Add1, PartyList.PartyNo,PartyList.Add2, PartyList.Add3, PartyList.DoorNo, PartyList.post,PartyList.PinCode,PartyList.PanNo,PartyList.T, PartyList.MemHdPfix,PartyList.AskMem,PartyList.UcId, PartyList.mobileno, PartyList.resphoneno,PartyList.officephoneno,PartyList.PriPartyMastId FROM PartyList  " + Common.Settings.dbNoLockString;
            // Starts as an empty DataSet with no tables, so an empty typedString returns a DataSet
            // whose Tables collection is empty rather than null.
            DataSet myDataSet = new DataSet();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // A null typedString is not equal to string.Empty, so it enters this branch;
                // escapeSql returns null, which concatenates as nothing and leaves the pattern as
                // '%', matching every row the filter allows.
                if (typedString != string.Empty)
                {
                    // filterString is inserted verbatim before the AND, so it must be a complete
                    // predicate such as a condition on PartyList columns.
                    partyORname = "PARTYNO";
                    myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, selectClause + " WHERE " + filterString + " AND PartyList.PartyNo like '" + escapeSql(typedString) + "%' ORDER BY PFIX,VCNO,SFIX");
                    // Example: typedString "SM" first tries PartyNo LIKE 'SM%'; if that yields no
                    // rows, the same prefix is tried against Name and the flag becomes "NAME".
                    if (myDataSet.Tables[0].Rows.Count == 0)
                    {
                        myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, selectClause + " WHERE " + filterString + " AND PartyList.Name like '" + escapeSql(typedString) + "%' ORDER BY PFIX,VCNO,SFIX");
                        partyORname = "NAME";
                    }
                    // After both attempts an empty result clears the flag, so callers see
                    // "PARTYNO", "NAME" or an empty string, the last meaning nothing matched.
                    if (myDataSet.Tables[0].Rows.Count == 0)
                    {
                        partyORname = string.Empty;
                    }
                }
            }
            return myDataSet;
        }

        /// <summary>
        /// condiString is placed verbatim after WHERE, so it must be a complete predicate; an empty
        /// string leaves "WHERE  ORDER BY" and the statement fails on the server.
        /// </summary>
        public DataSet getCustomerListByCondi(string condiString)
        {
            string strSQL = "SELECT PartyList.MemberNo, PartyList.PartyMastId, PartyList.Name, PartyList.Pname,PartyList.Add1, PartyList.PartyNo,PartyList.Add2, PartyList.Add3, PartyList.DoorNo,PartyList.post,PartyList.PinCode, PartyList.T,PartyList.PanNo, PartyList.MemHdPfix,PartyList.AskMem,PartyList.UcId,PartyList.mobileno, PartyList.resphoneno,PartyList.officephoneno,PartyList.PriPartyMastId  FROM PartyList  " + Common.Settings.dbNoLockString + " WHERE " + condiString + " ORDER BY Pfix,VcNo,Sfix";
            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// Exact-match lookup, unlike the prefix search above: an equal PartyNo is tried first and
        /// only if no row comes back is the same text compared with Name.
        /// </summary>
        public DataSet getIdAndNameByPartyNoOrName(string partyNoOrName)
        {
            DataBase database = new DataBase();
            DataSet myDataSet;

            string strSQL = "SELECT PartyList.PartyMastId, PartyList.PartyNo,PartyList.Name, PartyList.MemberNo,PartyList.AskMem,PartyList.PriPartyMastId FROM PartyList  " + Common.Settings.dbNoLockString;
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL + " WHERE PartyList.PartyNo ='" + escapeSql(partyNoOrName) + "'");
                // The returned DataSet does not record which column matched; a value that equals
                // both a party number and a name resolves by party number.
                if (myDataSet.Tables[0].Rows.Count == 0)
                {
                    myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL + " WHERE PartyList.Name ='" + escapeSql(partyNoOrName) + "'");
                }
            }
            return myDataSet;
        }

        /// <summary>
        /// Returns the identifying columns of PartyList for one PartyMastId; an unknown id yields a
        /// table with no rows.
        /// </summary>
        public DataSet getPartyNoByID(string partyMastId)
        {
            DataBase database = new DataBase();
            DataSet myDataSet;
            string strSQL = "SELECT PartyList.PartyMastId,PartyList.PartyNo,PartyList.Name, PartyList.MemberNo, PartyList.AskMem,PartyList.PriPartyMastId FROM PartyList  " + Common.Settings.dbNoLockString + " WHERE PartyList.PartyMastId = '" + escapeSql(partyMastId) + "'";
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// Looks up the party linked to an AcMast row, considering only rows where R is 0.
        /// </summary>
        public string getPartyMastIDbyAcmastID(string acmastID)
        {
            DataBase database = new DataBase();
            string strSQL = "SELECT PartyMastId FROM AcMast  " + Common.Settings.dbNoLockString + " WHERE (R = 0) AND  AcMastId='" + escapeSql(acmastID) + "'";
            object scalarValue;
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // A null scalar becomes an empty string; a DBNull value is not checked here, but
            // DBNull.ToString() also gives an empty string, so both cases return "".
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The inner join drops the account when its PartyMast row is missing or has R other than
        /// 0, so the DataSet can be empty even for an existing AcMast id.
        /// </summary>
        public DataSet getPartyAndPriPartyMastIDByAcmastID(string acmastId)
        {
            string strSQL = "SELECT Acmast.PartyMastId,PartyMast.PriPartyMastID FROM AcMast  " + Common.Settings.dbNoLockString + " INNER JOIN PartyMast " + Common.Settings.dbNoLockString + " ON Acmast.Partymastid = PartyMast.PartyMastId AND PartyMast.R = 0 WHERE Acmast.R = 0 AND  AcMastId='" + escapeSql(acmastId) + "'";
            DataSet myDataset;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                myDataset = database.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return myDataset;
        }

        /// <summary>
        /// Reads from AcSub without the no-lock suffix or an R filter, and the CASE falls back to
        /// PartyMastid whenever pripartymastid is null, so a row always yields one of the two ids.
        /// </summary>
        public string getPriPartyMastID(string acmastID)
        {
            string strSql = "select case when pripartymastid is null then PartyMastid else pripartymastid end as partymastid  from AcSub where AcmastId ='" + escapeSql(acmastID) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Builds one row of party details for a single PartyMastId, adding the language-specific
        /// name and address from PartyAddK and the names of the organisation type and salutation.
        /// </summary>
        public DataSet getPartyAddressByPartymastID(string partyMastID)
        {
            string dbNoLockString = Common.Settings.dbNoLockString;
            // The language code comes from Common.Settings.generalSetting.lang after Trim and is
            // not escaped; because every join is LEFT OUTER, a party without a PartyAddK row in
            // that language, or without an OrgType or OrgSalute, still returns its PartyAll row
            // with nulls in those columns.
            string selectClause = "SELECT PartyAll.*,OrgType.Name AS OrgTypeName,OrgSalute.Name As OrgSaluteName, PartyAddK.PartyMastKID,PartyAddK.SaluteK,PartyAddK.NameK, PartyAddK.PnameK, PartyAddK.DoorNoK,PartyAddK.Add1K,PartyAddK.Add2K, PartyAddK.Add3K, PartyAddK.PostK ,PartyAll.AadharIdNo FROM  PartyAll " + dbNoLockString + " LEFT OUTER JOIN  PartyAddK " + dbNoLockString + " ON PartyAll.PartymastId = PartyAddK.PartymastId  AND PartyAddK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "' LEFT OUTER JOIN  OrgType " + dbNoLockString + " ON PartyAll.OrgTypeId = OrgType.OrgTypeId LEFT OUTER JOIN  OrgSalute " + dbNoLockString + " ON PartyAll.OrgSaluteId = OrgSalute.OrgSaluteId  WHERE PartyAll.PartyMastId ='" + escapeSql(partyMastID) + "'";

            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, selectClause);
            }
            return myDataSet;
        }

        /// <summary>
        /// Passes "#PA", which getFullAddress does not test for, so every AddressAll row of the
        /// party is joined and a party can appear once per address.
        /// </summary>
        public DataSet getPermanentAddress(string condiString)
        {
            return getFullAddress(condiString, "#PA");
        }

        /// <summary>
        /// Passes "#CA", the one category getFullAddress checks, which restricts the join to the
        /// address whose AddcategoryId equals the party's ComAddressId.
        /// </summary>
        public DataSet getCommunicationAddress(string condiString)
        {
            return getFullAddress(condiString, "#CA");
        }

        /// <summary>
        /// Runs a two-statement T-SQL batch: the first SELECT ... INTO fills the temporary table
        /// #FULLADDRESS with account, party and address columns for the rows matching condstring,
        /// and the second reads it back with a balance column added. SELECT INTO returns no result
        /// set, so the DataSet receives the second query's rows.
        /// </summary>
        private DataSet getFullAddress(string condstring, string addCatergory)
        {
            DataBase database = new DataBase();

            // AcSub is joined to its parent account in Account through AcParentId, which supplies
            // the DrCr flag used for the balance sign further down.
            string strSQL = " SELECT Account.pfix As AcPfix,Account.DrCr, AcSub.PartyMastId,AcSub.AcMastId, AcSub.Account, AcSub.Pfix,AcSub.Pzero, AcSub.Vcno, AcSub.Sfix,AcSub.ShortAc," +
                            " AcSub.AcSuperId, AcSub.AcActId, AcSub.AcParentId, AcSub.BalSheet,AcSub.Type, PartyAll.Pfix AS PartyNoPfix, PartyAll.Vcno As PartyNoVcno, PartyAll.Sfix As PartyNoSfix, PartyAll.PartyNo," +
                            "PartyAll.sex, PartyAll.BirthDt, PartyAll.AreaName, PartyAll.Dt, PartyAll.AreaNameK, PartyAll.VillageName,PartyAll.PlaceNameK,PartyAll.Talukname, PartyAll.TaluknameK, PartyAll.DistrictName," +
                            "PartyAll.DistrictNameK,PartyAll.StateName, PartyAll.StateNameK, PartyAll.CountryName, PartyAll.CountryNameK,PartyAll.MemberNo, PartyAll.MemId,PartyAll.OrgTypeId,AddressAll.Name, AddressAll.Pname," +
                            " AddressAll.DoorNo, AddressAll.Add1, AddressAll.Add2, AddressAll.Add3,AddressAll.post, AddressAll.PinCode,  AddressAll.Prelation,PartyAll.ageOnOpDt,PartyAll.occupationnamek,PartyAll.OccupationName," +
                            " AddressAll.salute,AddressAll.OrgSaluteId,AddressAll.OrgSaluteName, AddressAll.OrgSaluteNameK, AddressAllK.saluteK, AddressAllK.NameK, AddressAllK.PnameK, AddressAllK.DoorNoK, AddressAllK.Add1K, AddressAllK.Add2K," +
                            "AddressAllK.Add3K, AddressAllK.PostK  into #FULLADDRESS " +
                            "FROM AcSub  " + Common.Settings.dbNoLockString + "  INNER JOIN Account  " + Common.Settings.dbNoLockString + "  ON AcSub.AcParentId = Account.AcMastId LEFT OUTER JOIN  PartyAll  " + Common.Settings.dbNoLockString + "  ON AcSub.PartyMastId = PartyAll.PartyMastId ";
            // This inner join follows a left join to PartyAll, so AcSub rows without a matching
            // PartyAll and AddressAll row are dropped from the result.
            strSQL += " INNER JOIN AddressAll  " + Common.Settings.dbNoLockString + "  ON PartyAll.PartyMastId = AddressAll.PartyMastId ";
            // Only the exact string "#CA" adds the extra join condition; any other category,
            // including "#PA", leaves all addresses of the party joined.
            if (addCatergory == "#CA")
            {
                strSQL += " AND PartyAll.ComAddressId = AddressAll.AddcategoryId ";
            }
            // condstring is inserted verbatim as the WHERE predicate of the INTO statement. In the
            // balance subquery, rows whose parent has DrCr = 1 are negated: an ACSUBSUM bal of 500
            // under such a parent contributes -500, and an account with no ACSUBSUM rows gets BAL
            // 0 through ISNULL.
            strSQL += " LEFT OUTER JOIN AddressAllK  " + Common.Settings.dbNoLockString + "  ON AddressAll.AddressId = AddressAllK.AddressID " +
                " WHERE " + condstring +
                " SELECT #FULLADDRESS.*,ISNULL(bal.bal,0) AS BAL " +
                " from #FULLADDRESS  " +
                "left join (select ACSUBSUM.acsubid, SUM(ACSUBSUM.bal * (CASE WHEN #FULLADDRESS.DRCR = 1 THEN -1 ELSE 1 END))  AS bal " +
                "from #FULLADDRESS  " +
                "inner join ACSUBSUM  " + Common.Settings.dbNoLockString + "  " +
                "on #FULLADDRESS.acmastid=ACSUBSUM.acsubid  " +
                "and #FULLADDRESS.acparentid = ACSUBSUM.acmastid  " +
                "GROUP BY ACSUBSUM.ACsubID) as bal ON #FULLADDRESS.ACMASTID = BAL.ACsubID ";

            DataSet myDataSet;
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// Reads PartyAdd without the no-lock suffix and only where PartyAdd.T is 0; the PartyAddK
        /// join has no language condition, so a party with several PartyAddK rows comes back as
        /// several rows.
        /// </summary>
        public DataSet getPartySharedFieldList(string partyMastID)
        {
            string strSQL = "SELECT PartyAdd.salute,PartyAdd.name,PartyAdd.prelation,PartyAdd.pname, PartyAdd.doorno,PartyAdd.add1,PartyAdd.add2,PartyAdd.add3,PartyAdd.pinmastid," +
                            " PartyAdd.Pincode,PartyAdd.post, PartyAdd.areaid,PartyAdd.villageid,PartyAdd.resphonecode,PartyAdd.resphoneno," +
                            " PartyAdd.officephonecode,PartyAdd.officephoneno,PartyAdd.mobilecode,PartyAdd.mobileno," +
                            " PartyAdd.email,PartyAdd.panno,PartyAdd.faxno,PartyAdd.sex,PartyAdd.casteid," +
                            " PartyAdd.occupationid,PartyAdd.designationid,PartyAdd.categoryid,PartyAdd.birthdt," +
                            " PartyAdd.IntroPartyId,PartyAdd.IntroName,PartyAdd.AskMem, PartyAddK.namek,PartyAddK.salutek,"+
                            " PartyAddK.pnamek,PartyAddK.doornok, PartyAddK.add1k,PartyAddK.add2k,PartyAddK.add3k,PartyAddK.postk " +
                            " FROM PartyAdd LEFT OUTER JOIN PartyAddK " +
                            " ON PartyAdd.PartyMastId = PartyAddK.PartyMastId" +
                            " WHERE PartyAdd.T = 0 AND PartyAdd.PartyMastId ='" + escapeSql(partyMastID) + "'";
            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// TOP 1 means the table holds zero or one row, so callers can test whether any Acmast row
        /// refers to the party by checking the row count; no R filter is applied.
        /// </summary>
        public DataSet getTopRecByPartyMastID(string paraPartyMastID)
        {
            string strSQL = "SELECT TOP 1 PartyMastId FROM Acmast  " + Common.Settings.dbNoLockString + "  WHERE PartyMastId ='" + escapeSql(paraPartyMastID) + "'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                ds = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Matches on both the parent account id and the Account column, with memberNo compared
        /// against Account, and returns an empty string when the scalar call yields null.
        /// </summary>
        public string getPartyNoByMemberNo(string acParentID,string memberNo)
        {
            string strSQL = "SELECT PartyNo FROM ShareViewAll "+ Common.Settings.dbNoLockString + " WHERE AcParentId ='"+ escapeSql(acParentID) + "' AND Account ='" + escapeSql(memberNo) + "'" ;
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Reverse of the PartyNo lookups above: returns the PartyMastId for an exact PartyNo, or
        /// an empty string when the scalar call yields null.
        /// </summary>
        public string getPartyMastIDByPartyNo(string partyNo)
        {
            string strSQL = "SELECT PartyMastId FROM PartyList " + Common.Settings.dbNoLockString + " WHERE PartyNo ='" + escapeSql(partyNo) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The only query in this class that passes its input as a command parameter instead of
        /// embedding it, so strParentId needs no quote escaping.
        /// </summary>
        public DataSet getCustomerListByParentID(string strParentId)
        {
            // The left join to PartyMem gives one row per PartyMem row of each party, or a single
            // row with null member columns when there is none; rows are ordered by VCNo, then
            // Code.
            string strSQL = "SELECT PartyAll.PartyMastId, PartyAll.dt, PartyAll.Pfix, PartyAll.Pzero, PartyAll.Vcno, PartyAll.Sfix, " +
                            "PartyAll.PartyNo, PartyAll.Name, PartyAll.Prelation, PartyAll.Pname, PartyAll.DoorNo, PartyAll.Add1, " +
                            "PartyAll.Add2, PartyAll.Add3, PartyAll.post, PartyAll.PinCode, PartyAll.sex, PartyAll.MobileNo, " +
                            "PartyAll.VillageName, PartyAll.AreaName,partyall.TalukName  ,PartyAll.DistrictName, " +
                            "PartyMem.name AS memName,PartyMem.PhoneCode,PartyMem.PhoneNo,PartyMem.Code " +
                            "FROM  PartyAll Left JOIN " +
                            "PartyMem ON PartyAll.PartyMastId = PartyMem.PartyMastId " +
                            "WHERE PartyAll.PartyMastId IN (SELECT AcSub.PartyMastId FROM AcSub WHERE AcSub.AcParentId = @ParentId) Order By PartyAll.VCNo,PartyMem.Code";
            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            // The command is built and its @ParentId parameter added before any connection exists,
            // and the command is then run on the connection opened below.
            DbCommand cmd = dataBase.getSqlStringCommand(strSQL);
            dataBase.addInParameter(cmd, "@ParentId", DbType.String, strParentId);
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, cmd);
            }

            return myDataSet;
        }

        /// <summary>
        /// Parses IsExpired as an int and returns 0 when the scalar call yields null; a DBNull
        /// value reaches int.Parse as an empty string, which throws FormatException.
        /// </summary>
        public int getIsExpired(string partyMastID)
        {
            string strSQL = "SELECT IsExpired FROM PartyMast " + Common.Settings.dbNoLockString + " WHERE PartyMastID = '" + escapeSql(partyMastID) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return int.Parse(scalarValue.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Returns Dt, IsExpired, T and UCId together so callers can test several status columns
        /// with one query; an unknown id yields an empty table.
        /// </summary>
        public DataSet getPartyEligibleStatus(string partymastid)
        {
            string strSQL = "SELECT Dt,IsExpired,T,UCId FROM PartyMast "+ Common.Settings.dbNoLockString + " WHERE PartyMastID = '" + escapeSql(partymastid) + "'";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }
        /// <summary>
        /// Same pattern as getIsExpired but for column T: null gives 0, and DBNull reaches
        /// int.Parse as an empty string and throws FormatException.
        /// </summary>
        public int getIsDisabled(string partyMastID)
        {
            string strSQL = "SELECT T FROM PartyMast " + Common.Settings.dbNoLockString + " WHERE PartyMastID = '" + escapeSql(partyMastID) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return int.Parse(scalarValue.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Only PartyMast rows where R is 0 are considered; a null result or a DBNull introducer
        /// both end up as an empty string.
        /// </summary>
        public string getPartyIntroducerID(string partyMastiD)
        {
            string strSQL = "SELECT IntroPartyId FROM PartyMast " + Common.Settings.dbNoLockString + " WHERE R = 0 AND PartyMastId ='" + escapeSql(partyMastiD) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns T and IsExpired for one party as a DataSet instead of two separate scalar calls.
        /// </summary>
        public DataSet getPartyActiveStatus(string partyMastID)
        {
            string strSQL = "SELECT T, IsExpired FROM PartyMast" + Common.Settings.dbNoLockString + " WHERE PartyMastId ='" + escapeSql(partyMastID) + "'";
            DataSet myDataSet;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                myDataSet = database.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }

        /// <summary>
        /// Only notes with R = 0 are read; both null and DBNull are turned into an empty string.
        /// </summary>
        public string getPartyNote(string partyMastID)
        {
            string strSQL = "SELECT Remark FROM PartyNote " + Common.Settings.dbNoLockString + " WHERE R = 0 AND PartymastId ='" + escapeSql(partyMastID) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null && scalarValue != DBNull.Value)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        public string getPartySex(string partyMastID)
        {
            string strSQL = "SELECT Sex FROM PartyMast " + Common.Settings.dbNoLockString + " WHERE PartymastId ='" + escapeSql(partyMastID) + "'";
            object scalarValue;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                scalarValue = database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null && scalarValue != DBNull.Value)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies member account details from Acmast into PartyMast and fills the empty account
        /// links in surity, for every Acmast row whose parent is memAcmastID.
        /// </summary>
        public bool updatePartyMemberNo(string memAcmastID)
        {
            try
            {
                AccountDB accDB = new AccountDB();
                // The prefix is fetched before either UPDATE is built, because it is written into
                // PartyMast.MemHdPfix as a literal rather than joined from a table.
                string acPfix = accDB.getAcPfix(memAcmastID);
                // Each PartyMast row is matched to Acmast through PartyMastId, and its member
                // fields are overwritten from that Acmast row's id, parent, Pfix, Pzero, VcNo,
                // Sfix, Account and AccountK.
                string strSQLOne = "UPDATE PartyMast SET MemId = Acmast.AcmastId,MemHdID =Acmast.AcParentId,MemHdPfix ='" + escapeSql(acPfix) + "',MemNoPfix =Acmast.Pfix,MemNoPzero =Acmast.Pzero,MemNoVcno =Acmast.VcNo,MemNoSfix =Acmast.Sfix,MemberNo =Acmast.Account,MemShortAc = Acmast.AccountK  FROM  Partymast INNER JOIN Acmast ON PARTYMAST.PARTYMASTID = ACMAST.Partymastid WHERE ACMAST.ACPARENTID = '" + escapeSql(memAcmastID) + "'";

                DataBase dataBase = new DataBase();
                // Only surity rows whose AcSubId is still null are changed, so running this again
                // leaves rows that are already linked unchanged; edt is set from the entry date
                // returned by GetEntrydt after Utility.CleanDateTime.
                string strSQLTwo = " UPDATE surity SET acsubid = Acmast.AcmastId,AcHeadId =Acmast.AcParentId, edt= '" + Utility.CleanDateTime(dataBase.GetEntrydt().ToString()) + "' FROM  surity INNER JOIN Acmast ON surity.PARTYMASTID = ACMAST.Partymastid  and ACMAST.ACPARENTID = '" + escapeSql(memAcmastID) + "' where surity.AcSubId  is null ";

                // Both statements run on one connection, the PartyMast update first; this method
                // opens no transaction of its own.
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, strSQLOne);
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, strSQLTwo);
                }
                // Any exception thrown while building or running either statement, including from
                // getAcPfix or GetEntrydt, is caught and reported only as false.
                return true;
            }
            catch
            { return false; }

        }

        /// <summary>
        /// Lists ShgPromoter rows with Type = 2 and both R and T equal to 0, sorted by name, for
        /// use as a selection list.
        /// </summary>
        public DataSet getSHGPromoters()
        {
            string strSQL = "SELECT ShgPromoterID, name FROM ShgPromoter " + Common.Settings.dbNoLockString + " WHERE Type = 2 AND (R = 0) AND (T = 0)   ORDER BY NAME";
            DataSet myDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return myDataSet;
        }
        /// <summary>
        /// Reads PartyMastK without the no-lock suffix and requires both R and T to be 0; no
        /// matching row and a null name both give an empty string.
        /// </summary>
        public string getNameK(string partymastid)
        {
            string strSQL = "SELECT namek from PartyMastK WHERE Partymastid ='" + escapeSql(partymastid) + "' AND R = 0 AND T = 0";
            object scalarValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalarValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue == null || scalarValue == DBNull.Value)
            {
                return string.Empty;
            }
            return scalarValue.ToString();
        }

        /// <summary>
        /// Returns true when at least one VoTDS row with TdsCr above 0 belongs to the party,
        /// matched either as PartyMastId or as PriPartyMastId.
        /// </summary>
        public bool isTDSDeductedParty(string partyMastId)
        {
            string strSQL = "SELECT TOP 1 TDSCR FROM VoTDS " + Common.Settings.dbNoLockString + " WHERE TdsCr > 0 AND (PartyMastId ='" + escapeSql(partyMastId) + "' OR PriPartyMastId ='" + escapeSql(partyMastId) + "')";
            object scalarValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalarValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }

            // Because the query already filters TdsCr > 0, any returned value is nonzero; a null
            // scalar is treated as 0 and gives false.
            if (((scalarValue == null) ? 0 : decimal.Parse(scalarValue.ToString())) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the PAN number or an empty string; a DBNull value also gives "" through
        /// DBNull.ToString().
        /// </summary>
        public string getPanNO(string partymastid)
        {
            string strSQL = "select PanNo from PartyMast " + Common.Settings.dbNoLockString + " WHERE Partymastid ='" + escapeSql(partymastid) + "'";
            object scalarValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalarValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads GstNo from Partyextra; both a null scalar and DBNull give an empty string.
        /// </summary>
        public string getGSTNoByPasrtyMastID(string partyMastID)
        {
            string strSQL = "SELECT GstNo FROM Partyextra " + Common.Settings.dbNoLockString + " WHERE PartyMastId ='" + escapeSql(partyMastID) + "'";
            object scalarValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                scalarValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (scalarValue != null && scalarValue != DBNull.Value)
            {
                return scalarValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b; null is returned unchanged, and when concatenated into the SQL text it
        /// adds nothing.
        /// </summary>
        private static string escapeSql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

    }
}
