/*
 * Stores and reads NoMast number-series records and builds new document, account, party and
 * organisation numbers from them. Saving runs inside a transaction, and the reads use SQL text
 * built by joining strings. A new number is made in two steps: the private core newNo overload
 * runs the GetNewNoAddSequence stored procedure in the caller's transaction to get a prefix, a
 * sequence number and a suffix. A set...AsPerNoMask method then rebuilds Number.no from the
 * NoMaskDet rows of a mask. The create... methods write generated or manually entered parts back
 * into a caller's DataRow, the validate... methods look for another row holding the same number,
 * and the getIdFor... methods turn a Number into key strings.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Common;
using Common.Model;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so no state is kept between calls. Each method makes its own DataBase and
    /// connection, except where the caller passes a transaction and DataBase in so the work joins
    /// the caller's unit of work.
    /// </summary>
    public class NomastDB
    {
        public NomastDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b; null is returned as null. Every query here that puts a caller value
        /// between quotes runs it through this method first.
        /// </summary>
        private static string sqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves a NoMast dataset in one ReadCommitted transaction and returns true once it
        /// commits; any failure is rethrown as DALException with the dataset attached. The steps
        /// are TrackUpdate, then UpdateDataset, then UpdateDataForHO. They all share the same
        /// transaction, so none of their writes is kept unless Commit is reached.
        /// </summary>
        public bool post(NomastDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // Only new records get a fresh transaction number in the TNO column before the
                // dataset is prepared, so edits keep the number they already have.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(ds);
                }
                //Prepare the Dataset for Data Updattion
                dataBase.prepareDsForUpdation(ds, "Nomast", entry);

                // Runs before the transaction opens, so it changes only the in-memory dataset.
                dataBase.ResetPhidtoOriginStateForModified(ds, "nomast", entry);

                //start the transaction 
                using (IDbConnection con = dataBase.GetConnection())
                {
                    // The transaction is started on the connection opened just above. The using
                    // block closes that connection after Commit or after an exception.
                    tran = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    //load all datas from Ui to database,and track update
                    dataBase.TrackUpdate(ds, entry, tran, "Nomast", "NomastId");

                    // Copies the first NoMast row's Name into the first LogMast row's LogDesc.
                    // Both tables must already hold a row at index 0, or this line throws and the
                    // save is abandoned before UpdateDataset.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Nomast"].Rows[0]["Name"];
                    //Update DataSet in the database
                    dataBase.UpdateDataset(ds, entry, tran, "NoMast", "NoMastId");
                    dataBase.UpdateDataForHO(ds, entry, tran, "NoMast", "NoMastId");

                    tran.Commit();
                    return true;
                }
            }
            catch (Exception d)
            {
                // Keeps the original exception as the inner exception and adds a fixed marker to
                // the message, so callers can tell a save failure from other DALExceptions.
                throw new DALException(d.Message + " [Updatefailure]", d, ds);
            }
            finally
            {
                // tran is still null if the failure came before BeginTransaction, which is why it
                // is checked before Dispose.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        /// <summary>
        /// A variant of post that sets the entry-mode flag from billTypeSecurity before saving. It
        /// skips the TrackUpdate, phid-reset and LogMast steps and only runs UpdateDataset and
        /// UpdateDataForHO in the transaction.
        /// </summary>
        public bool postEntryMode(NomastDS ds, EntryEnum entry, int billTypeSecurity)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(ds);
                }
                // Runs before prepareDsForUpdation, so the flag it sets is part of what gets
                // prepared and written.
                Utility.fillEntryModeFlag(ds, billTypeSecurity);
                //Prepare the Dataset for Data Updattion
                dataBase.prepareDsForUpdation(ds, "Nomast", entry);
                //start the transaction 
                using (IDbConnection con = dataBase.GetConnection())
                {
                    tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    //Update DataSet in the database
                    dataBase.UpdateDataset(ds, entry, tran, "NoMast", "NoMastId");
                    dataBase.UpdateDataForHO(ds, entry, tran, "NoMast", "NoMastId");

                    tran.Commit();
                    return true;
                }
            }
            catch (Exception d)
            {
                throw new DALException(d.Message + " [Updatefailure]", d, ds);
            }
        }

        /// <summary>
        /// Overwrites TNO in the first NoMast row with the value from TranDB.getTranNo. It expects
        /// that row to exist.
        /// </summary>
        private void replanceTranNo(NomastDS ds)
        {
            string tranNo;
            tranNo = TranDB.getTranNo();
            ds.Tables["Nomast"].Rows[0]["TNO"] = tranNo;
        }
        /// <summary>
        /// Loads the dataset for one NoMast key through the generic FillDatasetByID helper on a
        /// connection that is closed when the method returns.
        /// </summary>
        public void fillByID(NomastDS ds, string nomastID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection con = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, con, "NoMastId", nomastID);
            }
        }
        /// <summary>
        /// Lists live rows (R=0) of series type T, sorted by name; T is an int, so it is joined
        /// into the SQL without quotes.
        /// </summary>
        public DataSet getNoMastList(int T)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoMast.nomastid,NoMast.name,Nomast.LocId FROM NoMast  " + Settings.dbNoLockString + "  WHERE NoMast.R=0 AND NoMast.T=" + T + " order by NoMast.name";
            using (IDbConnection con = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// strCondi is added to the WHERE clause as raw SQL, so it must be a complete boolean
        /// expression that is already escaped. The WHERE also tests plcodeMast columns, so a NoMast
        /// row whose NoMastType has no matching plcodeMast entry is left out even though the join
        /// is a left join.
        /// </summary>
        public DataSet getNoMastListByCondi(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoMast.nomastid,NoMast.name,NOMAST.NoGenCode, plcodeMast.PlCodeName as NoMastType,Nomast.LocId,NoMast.T FROM NoMast  " + Settings.dbNoLockString + " left join plcodeMast " + Settings.dbNoLockString + " on NoMast.NoMastType = plcodeMAst.intcode   WHERE  plcodeMast.plEntityId ='#NOMASTTYPE' and plcodemast.type = 2 and NoMast.R=0 AND " + strCondi + " order by NoMast.name";
            using (IDbConnection con = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Returns the id and name of live, T=0 NoMast rows for one SecId, with the id escaped by
        /// sqlValue.
        /// </summary>
        public DataSet getNoMastListBySecId(string secId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoMast.nomastid,NoMast.name FROM NoMast  " + Settings.dbNoLockString + "  WHERE NoMast.R=0 AND NoMast.T = 0 AND Nomast.SecId ='" + sqlValue(secId) + "'";
            DataSet ds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Looks up a live NoMast by exact Name and returns the scalar result, which is the first
        /// selected column, NoMastId. The result is cast to string, so it is null when nothing
        /// matches.
        /// </summary>
        public string getByName(string name)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoMast.NoMastId,NoMast.Name FROM NoMast  " + Settings.dbNoLockString + "  where NoMast.R=0  and Name='" + sqlValue(name) + "'";

            string id;
            using (IDbConnection con = dataBase.GetConnection())
            {
                id = (string)dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            return id;
        }
        /// <summary>
        /// Returns name, id, abbreviation and NoGenCode for one live NoMast, as a one-table
        /// DataSet.
        /// </summary>
        public DataSet getentityproperty(string nomastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoMast.Name, NoMast.NoMastId,Nomast.Abrv, Nomast.NoGenCode FROM NoMast  " + Settings.dbNoLockString + "  WHERE (NoMast.R = 0)  AND NoMast.NoMastId='" + sqlValue(nomastID) + "'";

            DataSet entityds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                entityds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return entityds;
        }
        /// <summary>
        /// Returns every column of the NoMast row, whether or not it is marked removed (there is no
        /// R filter). Several generators read Rows[0] from it directly, so they need the row to
        /// exist.
        /// </summary>
        public DataSet getByID(string nomastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT * FROM NoMast  " + Settings.dbNoLockString + " WHERE  NoMast.NoMastId='" + sqlValue(nomastID) + "'";
            DataSet ds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// isnull turns a missing BrPrefixType into 0, and Convert.ToInt32 turns a null scalar into
        /// 0. So a row with no value and a null scalar both come back as 0.
        /// </summary>
        public int getBrPrefixTypeByNoMastId(string noMastId)
        {
            DataBase db = new DataBase();
            int result = 0;
            string strSql = "Select isnull(BrPrefixType,0) as BrPrefixType from NoMast  " + Settings.dbNoLockString + "  Where NoMastId='" + sqlValue(noMastId) + "' and R=0 and T=0";
            using (IDbConnection conn = db.GetConnection())
            {
                result = Convert.ToInt32(db.ExecuteScalar(conn, CommandType.Text, strSql));
            }
            return result;
        }
        /// <summary>
        /// Returns pfix, vcno and sfix of the most recent row (ordered by edt) in the named table
        /// for this series. The table name and the optional extra condition go into the SQL as they
        /// are, and the condition is added only when it is not empty.
        /// </summary>
        public DataSet getLastNo(string noMastId, string table, string condi)
        {
            DataBase dataBase = new DataBase();
            string strCondi = " nomastid = '" + sqlValue(noMastId) + "' and r=0  and t = 0 ";
            if (condi != string.Empty)
            {
                strCondi = strCondi + " and  " + condi;
            }
            DataSet ds;
            string strSql = "SELECT top 1 pfix,vcno,sfix  from " + table + "  " + Settings.dbNoLockString + "  where " + strCondi + " order by edt desc";
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns the live NoTran ids tied to one NoConfig.
        /// </summary>
        public DataSet getNoTranIdByNoConfigId(string strNoConfigId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoTraNID FROM NOTRAN   " + Settings.dbNoLockString + "  where NOTRAN.R=0 and NOTRAN.T=0 AND NOTRAN.NOCONFIGID = '" + sqlValue(strNoConfigId) + "'";
            using (IDbConnection con = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Returns the element definitions of one mask in NoElementOrd order. This is the table
        /// that setNoAsPerNoMask walks, and getNoConfig reads its prefix and suffix flags from it.
        /// </summary>
        public DataSet getNomaskDetByNomaskID(string nomaskID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoElementType, NoElementOrd, ElementWidth, PrefixChar ,SqFillType,saparator,SaparatorPosition  FROM NoMaskDet  " + Settings.dbNoLockString + "  WHERE R = 0 AND T = 0 AND NomaskID ='" + sqlValue(nomaskID) + "' ORDER BY NoElementOrd";

            DataSet nomaskdetds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                nomaskdetds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return nomaskdetds;
        }
        /// <summary>
        /// Same columns and ordering as getNomaskDetByNomaskID, but filtered on a single
        /// NoMaskDetID.
        /// </summary>
        public DataSet getNomaskDetByNoMaskDetID(string nomaskDetID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NoElementType, NoElementOrd, ElementWidth, PrefixChar ,SqFillType,  Saparator,SaparatorPosition  FROM NoMaskDet  " + Settings.dbNoLockString + "  WHERE R = 0 AND T = 0 AND NomaskDetID ='" + sqlValue(nomaskDetID) + "' ORDER BY NoElementOrd";
            DataSet nomaskdetds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                nomaskdetds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return nomaskdetds;
        }

        /// <summary>
        /// Adds up the widths of element types 4, 5 and 6 (prefix, sequence number and suffix in
        /// setNoAsPerNoMask). At least one such row must exist: with none, SUM returns NULL and
        /// int.Parse of its empty text throws.
        /// </summary>
        public int getNoWidthByNoMaskID(string paraNomaskID)
        {
            string strSql = "SELECT sum(ElementWidth) as NoWidth FROM NoMaskDet  " + Settings.dbNoLockString + "  WHERE NoMaskId = '" + sqlValue(paraNomaskID) + "' and  noelementType in (4,5,6) and r = 0 and t = 0 ";
            object noWidth;
            DataBase dataBase = new DataBase();
            using (IDbConnection con = dataBase.GetConnection())
            {
                noWidth = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            return int.Parse(noWidth.ToString());
        }
        /// <summary>
        /// filterString is added to the WHERE clause as raw SQL and must be a complete, escaped
        /// condition. This is the only query here that does not add Settings.dbNoLockString.
        /// </summary>
        public DataSet getNomaskDetRows(string filterString)
        {
            string strSql = "select nomaskdet.* FROM nomaskdet WHERE R =0 AND T = 0 AND " + filterString + " ORDER BY NOELEMENTORD";            DataSet noMaskds;            DataBase dataBase = new DataBase();
            using (IDbConnection con = dataBase.GetConnection())
            {
                noMaskds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return noMaskds;
        }
        /// <summary>
        /// Returns the NoGenCode of a live T=0 NoMast, or an empty string when there is no row or
        /// the value is NULL.
        /// </summary>
        public string getNoGenCode(string paraNoMastID)
        {
            string strSql = "SELECT NoGenCode FROM NoMast  " + Settings.dbNoLockString + "  WHERE R = 0 AND T = 0 AND NomastId = '" + sqlValue(paraNoMastID) + "'";
            object obj;
            DataBase dataBase = new DataBase();
            using (IDbConnection con = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Method GetNoGenCode
        /// </summary>
        /// <returns>DataSet = GetNoGenCode();</returns>
        public DataSet GetNoGenCode()
        {
            // Builds a fixed code/name list in memory without touching the database. The variants
            // below look up the table by the name tblnoGenCode and add one row to it.
            DataSet retDs = new DataSet();
            DataTable retDt = new DataTable("tblnoGenCode");
            retDt.Columns.Add("Code", typeof(string));
            retDt.Columns.Add("Name", typeof(string));
            retDt.Rows.Add(new object[] { "S", "sec Wise" });
            retDt.Rows.Add(new object[] { "LS", "Loc Sec Wise" });
            retDt.Rows.Add(new object[] { "L", "Loc Wise" });
            retDt.Rows.Add(new object[] { "LA", "Loc AcHead Wise" });
            retDs.Tables.Add(retDt);
            return retDs;
        }
        /// <summary>
        /// Method GetNoGenCodeForParty
        /// </summary>
        /// <returns>DataSet = GetNoGenCodeForParty();</returns>
        public DataSet GetNoGenCodeForParty()
        {
            // Starts from the base list and adds DT. The lower-case column names still match Code
            // and Name because DataTable column lookup is case-insensitive when only one column
            // matches.
            DataSet retDs = GetNoGenCode();
            DataRow retDr;
            DataTable retDt;
            retDt = retDs.Tables["tblnoGenCode"];
            retDr = retDt.NewRow();
            retDr["code"] = "DT";
            retDr["name"] = "District Taluk Wise";
            retDt.Rows.Add(retDr);
            return retDs;
        }
	    /// <summary>
        /// Method GetNoGenCodeForShareAndTran
        /// </summary>
        /// <returns>DataSet = GetNoGenCodeForShareAndTran();</returns>
        public DataSet GetNoGenCodeForShareAndTran()
        {
            // Starts from the base list and adds N.
            DataSet retDs = GetNoGenCode();
            DataRow retDr;
            DataTable retDt;
            retDt = retDs.Tables["tblnoGenCode"];
            retDr = retDt.NewRow();
            retDr["code"] = "N";
            retDr["name"] = "NoMast Wise";
            retDt.Rows.Add(retDr);
            return retDs;
        }

        /// <summary>
        /// Wraps the core generator with the fixed date 1/1/1900 and an empty AddSq, for callers
        /// that have no document date.
        /// </summary>
        private Number newNo(string nomastID, string locId, string secID,
                string districtId, string talukId, string districtCode,
                string talukCode, string locPfix, string secPfix,
                string parentIdPfix, IDbTransaction tran, DataBase dataBase)
        {
            DateTime dt = DateTime.Parse("1/1/1900");
            return newNo(nomastID, locId, secID, dt, districtId, talukId,
                districtCode, talukCode, locPfix, secPfix, parentIdPfix, tran, dataBase, string.Empty);
        }
        /// <summary>
        /// Reads the number configuration for a series, date, location and section from the
        /// GetNoConfigDetailByNomastid procedure, and throws DALException when the procedure
        /// returns no row. It then sets the prefix and suffix flags by scanning the elements of the
        /// series' mask: a type 4 element turns on enablePfix and supplies sqSaparator, and a type
        /// 6 element turns on enableSfix.
        /// </summary>
        public Number getNoConfig(string nomastID, DateTime dt, string strLocID, string strSecID)
        {
            DataBase dataBase = new DataBase();
            Number number = new Number();

            using (IDbConnection con = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetNoConfigDetailByNomastid");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@NoMastId", DbType.String, nomastID);
                dataBase.addInParameter(cmd, "@date", DbType.DateTime, dt);
                dataBase.addInParameter(cmd, "@LocID", DbType.String, strLocID);
                dataBase.addInParameter(cmd, "@SecID", DbType.String, strSecID);
                DataSet retDs = dataBase.ExecuteDataset(con, cmd);
                DataRow retDr;
                try
                {
                    // Rows[0] on an empty result throws; the catch turns that into an
                    // invalid-number error that carries the returned dataset.
                    retDr = retDs.Tables[0].Rows[0];
                }
                catch (Exception d)
                {
                    throw new DALException(" Invalid NoId  ", d, retDs);
                }
                number.prdTypeId = retDr["prdTypeId"] == null ? string.Empty : retDr["prdTypeId"].ToString();
                number.pPfix = retDr["pfix"] == null ? string.Empty : retDr["pfix"].ToString().Trim();
                number.sPfix = retDr["sfix"] == null ? string.Empty : retDr["sfix"].ToString().Trim();
                number.noEntryType = retDr["noEntryType"] == null ? 0 : int.Parse(retDr["noEntryType"].ToString());
                number.chkDupli = retDr["chkDupli"] == null ? 0 : int.Parse(retDr["chkDupli"].ToString());
                number.noGenCode = retDr["nogencode"] == null ? string.Empty : retDr["nogencode"].ToString();

                number.sqFillType = retDr["SQFilltype"] == null ? 0 : int.Parse(retDr["SQFilltype"].ToString());
                string strnomaskID;
                // The mask is resolved through separate queries on their own connections while con
                // is still open; they do not use this connection.
                strnomaskID = getNoMaskIdByNoMastID(nomastID);
                DataSet nomaskdetds = getNomaskDetByNomaskID(strnomaskID);
                // Both flags start at 0 and can only be switched on by the loop, so a mask with no
                // type 4 or 6 element leaves them off.
                number.enablePfix = 0;
                number.enableSfix = 0;
                foreach (DataRow dr in nomaskdetds.Tables[0].Rows)
                {
                    if (dr["NoElementType"] != null && dr["NoElementType"] != DBNull.Value)
                    {
                        switch (dr["NoElementType"].ToString())
                        {
                            case "4":
                                number.enablePfix = 1;
                                number.sqSaparator = dr["Saparator"] == null ? string.Empty : dr["Saparator"].ToString();
                                break;
                            case "6":
                                number.enableSfix = 1;
                                break;
                        }
                    }
                }
            }
            return number;
        }
        /// <summary>
        /// Uses the active phid from Settings when the caller does not give one.
        /// </summary>
        private Number newAcNoByManual(string nomastId, string acHeadId,
            string locpfix, string secpfix, string pfix, int vcno, string sfix)
        {
            return newAcNoByManual(nomastId, acHeadId, locpfix, secpfix, pfix, vcno, sfix, Settings.companyInfo.ActivePHID);
        }
        /// <summary>
        /// Builds a Number from parts the user typed instead of from the sequence procedure. It
        /// adds the account prefix of acHeadId from AccountDB, then formats it with the series'
        /// mask. When nomastId is empty, the Number is returned without any mask, so its no is not
        /// built here.
        /// </summary>
        private Number newAcNoByManual(string nomastId, string acHeadId,
            string locpfix, string secpfix, string pfix, int vcno, string sfix,string strActivePhid)
        {
            Number number = new Number();
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.locPfix = locpfix;
            number.secPfix = secpfix;
            number.sqSaparator = string.Empty;
            number.phId = strActivePhid;
            AccountDB accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acHeadId);
            number.acPfix = acPfix;
            if (nomastId != string.Empty)
            {
                return setAccountNoAsPerNoMask(number,nomastId);
            }
            return number;
        }
        /// <summary>
        /// Gets the next sequence from the procedure inside the caller's transaction, passing the
        /// account head's prefix through as acPfix. It then rebuilds no with the series' mask, so
        /// the procedure's own no output is replaced.
        /// </summary>
        public Number newAcNo(string nomastId, string acheadId,
            string locId, string secId,
            string locpfix, string secpfix,
            IDbTransaction tran, DataBase dataBase)
        {
            AccountDB accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acheadId);
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, acPfix, tran, dataBase);
            return setAccountNoAsPerNoMask(number,nomastId);
        }

        /// <summary>
        /// Gives the same result as newAcNo for the same arguments.
        /// </summary>
        public Number newOtherMasterNo(string nomastId, string acheadId,
            string locId, string secId,
            string locpfix, string secpfix, IDbTransaction tran,
            DataBase dataBase)
        {
            return newAcNo(nomastId, acheadId, locId, secId, locpfix,
                secpfix, tran, dataBase);
        }
        /// <summary>
        /// Formats with the fixed mask #NOMASK1, without looking at any series.
        /// </summary>
        public Number setAccountNoAsPerNoMask(Number number)
        {
            DataSet nomaskdetds =
                getNomaskDetByNomaskID("#NOMASK1");
            return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
        }
        /// <summary>
        /// Formats with the mask chosen for the series by getNoMaskIdByNoMastID.
        /// </summary>
        public Number setAccountNoAsPerNoMask(Number number, string strNomastID)
        {
            string strNoMAskId = getNoMaskIdByNoMastID(strNomastID);
            DataSet nomaskdetds = getNomaskDetByNomaskID(strNoMAskId);
            return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
        }
        /// <summary>
        /// Picks a mask id in three steps: first a NoMastMask row for this exact series, then a row
        /// with a null NoMastId, which also has to match the series' NoMastType when the series has
        /// one, and finally #NOMASK1. The second step reads Rows[0] of getByID, so the NoMast row
        /// must exist.
        /// </summary>
        public string getNoMaskIdByNoMastID(string strNoMastId)
        {
            string strCondi;
            strCondi = "NoMastId = '" + sqlValue(strNoMastId) + "'";
            string strNoMAskId;
            strNoMAskId = GetNoMaskIDByCondi(strCondi);
            if (strNoMAskId == string.Empty)
            {
                DataSet ds = getByID(strNoMastId);
                strCondi = "NoMastId   is null ";
                if (ds.Tables[0].Rows[0]["NoMAstType"] != null && ds.Tables[0].Rows[0]["NoMAstType"] != DBNull.Value)
                {
                    strCondi = strCondi + " and NoMastType = '" + sqlValue(ds.Tables[0].Rows[0]["NoMAstType"].ToString()) + "'";
                }
                strNoMAskId = GetNoMaskIDByCondi(strCondi);
            }
            if (strNoMAskId == string.Empty)
            {
                strNoMAskId = "#NOMASK1";
            }
            return strNoMAskId;
        }
        /// <summary>
        /// Generates from the sequence procedure with district and taluk ids and codes. The mask is
        /// then chosen from the NoGenCode the procedure returns.
        /// </summary>
        public Number newPartyNo(string nomastId, string locId, string secId,
            string districtId, string talukId,
            string locpfix, string secpfix,
            string districtCode, string talukCode,
            IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, districtId, talukId,
                districtCode, talukCode, locpfix, secpfix, string.Empty, tran, dataBase);
            return setPartyNoAsPerNoMask(number);
        }
        /// <summary>
        /// Uses the active phid from Settings when the caller does not give one.
        /// </summary>
        public Number newPartyNoByMannual(string nomastId, string locpfix,
            string secPfix, string pfix, int vcno, string sfix, string districtCode,
            string talukCode, IDbTransaction tran,
            DataBase dataBase)
        {
            return newPartyNoByMannual(nomastId, locpfix, secPfix, pfix, vcno, sfix,
                districtCode, talukCode, tran, dataBase, Settings.companyInfo.ActivePHID);
        }
        /// <summary>
        /// Builds a party Number from manual parts. The series id alone picks the generation code:
        /// #PG, after trimming, gives DT and anything else gives LS. That code then picks the mask
        /// in setPartyNoAsPerNoMask.
        /// </summary>
        public Number newPartyNoByMannual(string nomastId, string locpfix, string secPfix, string pfix, int vcno, string sfix, string districtCode, string talukCode, IDbTransaction tran, DataBase dataBase,string strActivePhId)
        {
            Number number = new Number();
            number.locPfix = locpfix;
            number.secPfix = secPfix;
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.phId = strActivePhId;
            number.districtCode = districtCode;
            number.talukCode = talukCode;
            number.sqSaparator = string.Empty;
            string strnomastID = nomastId.Trim();
            if(strnomastID =="#PG")
                number.noGenCode = "DT";
            else
                number.noGenCode = "LS";
            return setPartyNoAsPerNoMask(number);
        }
        /// <summary>
        /// DT uses mask #NOMASK4; every other code, including empty, uses #NOMASK2.
        /// </summary>
        public Number setPartyNoAsPerNoMask(Number number)
        {
            string noGenCode = number.noGenCode;
            DataSet nomaskdetds;
            if (noGenCode == "DT")
            {
                nomaskdetds = getNomaskDetByNomaskID("#NOMASK4");
                return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
            }
            nomaskdetds = getNomaskDetByNomaskID("#NOMASK2");
            return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
        }
        /// <summary>
        /// Generates from the procedure without an account prefix and formats with the fixed
        /// #NOMASK1 mask.
        /// </summary>
        public Number newPayOrgNo(string nomastId, string locId, string secId,
            string locpfix, string secpfix, IDbTransaction tran,
            DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase);
            return setAccountNoAsPerNoMask(number);
        }
        /// <summary>
        /// Builds a Number from manual parts and formats it with #NOMASK1 without calling the
        /// database for a sequence. tran and dataBase are not used.
        /// </summary>
        public Number newPayOrgNoByMannual(string locpfix, string secPfix, string pfix, int vcno, string sfix, IDbTransaction tran, DataBase dataBase)
        {
            Number number = new Number();
            number.locPfix = locpfix;
            number.secPfix = secPfix;
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.sqSaparator = string.Empty;
            return setAccountNoAsPerNoMask(number);
        }
        /// <summary>
        /// Looks up NoMaskDet rows by NoMaskDetID, passing #NOMASK3 as that id, and formats the
        /// number with whatever rows come back.
        /// </summary>
        private Number setPayOrgNoAsPerNoMask(Number number)
        {
            DataSet nomaskdetds =
                getNomaskDetByNoMaskDetID("#NOMASK3");
            return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
        }
        /// <summary>
        /// Generates from the procedure and formats with the fixed #NOMASKORGMAST mask.
        /// </summary>
        public Number newAcNoOrgMast(string nomastId, string locId, string secId, string locpfix, string secpfix, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase);
            return setOrgMastNoAsPerNoMask(number);
        }
        /// <summary>
        /// Uses the active phid from Settings when the caller does not give one.
        /// </summary>
        public Number newOrgMastAcNoByManual(string locpfix, string secpfix, string pfix, int vcno, string sfix)
        {
            return newOrgMastAcNoByManual(locpfix, secpfix, pfix, vcno, sfix, Settings.companyInfo.ActivePHID);
        }
        /// <summary>
        /// Builds an organisation Number from manual parts and formats it with the #NOMASKORGMAST
        /// mask.
        /// </summary>
        public Number newOrgMastAcNoByManual(string locpfix, string secpfix, string pfix, int vcno, string sfix,string strActivePHID)
        {
            Number number = new Number();
            number.pPfix = pfix;
            number.sPfix = sfix;
            number.vcNo = vcno;
            number.locPfix = locpfix;
            number.secPfix = secpfix;
            number.sqSaparator = string.Empty;
            number.phId = strActivePHID;
            return setOrgMastNoAsPerNoMask(number);
        }
        private Number setOrgMastNoAsPerNoMask(Number number)
        {
            DataSet nomaskdetds =
                getNomaskDetByNomaskID("#NOMASKORGMAST");
            return setNoAsPerNoMask(number, nomaskdetds.Tables[0]);
        }


        /// <summary>
        /// Keeps the no returned by the procedure as it is, with no mask applied. When the series'
        /// BrPrefixType is 1, it puts the location and section prefixes in front of that no.
        /// </summary>
        private Number newBillNo(string nomastId,
            string locId, string secId,
            string locpfix, string secpfix, DateTime date,
            IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, date, null,
                null, string.Empty, string.Empty, locpfix, secpfix, string.Empty,
                tran, dataBase, string.Empty);
            if (getByID(nomastId).Tables[0].Rows[0]["BrPrefixType"].ToString().Trim()
                == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }
        /// <summary>
        /// Differs from the overload above in two ways: it passes AddSq on to the procedure, and it
        /// reformats no with the series' mask before any location and section prefixes are added.
        /// </summary>
        private Number newBillNo(string nomastId,
            string locId, string secId,
            string locpfix, string secpfix, DateTime date,
            IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, date, null,
                null, string.Empty, string.Empty, locpfix, secpfix, string.Empty,
                tran, dataBase, AddSq);
            number = setAccountNoAsPerNoMask(number, nomastId);
            if (getByID(nomastId).Tables[0].Rows[0]["BrPrefixType"].ToString().Trim()
                == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }
        /// <summary>
        /// Same steps as the first newBillNo overload, but public: the procedure's no, plus
        /// location and section prefixes when BrPrefixType is 1.
        /// </summary>
        public Number newRefNo(string nomastId, string locId, string secId, string locpfix, string secpfix, DateTime date, IDbTransaction tran, DataBase dataBase)
        {
            Number number = newNo(nomastId, locId, secId, date, null,
                null, string.Empty, string.Empty, locpfix, secpfix, string.Empty,
                tran, dataBase, string.Empty);
            if (getByID(nomastId).Tables[0].Rows[0]["BrPrefixType"].ToString().Trim()
                == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }

        /// <summary>
        /// Rebuilds no from scratch by walking the mask rows in NoElementOrd order and choosing one
        /// Number field per element type. Types 1 to 8 give location prefix, section prefix,
        /// account prefix, prefix, sequence number, suffix, district code and taluk code; any other
        /// type reuses the previous element's text. Only types 4, 5 and 6 also add to shortAc. For
        /// example, a type 5 row with width 5, pad character 0 and vcNo 42 adds 00042.
        /// </summary>
        public Number setNoAsPerNoMask(Number number,
            DataTable curNoMaskDetTable)
        {
            number.no = string.Empty;
            number.pZero = string.Empty;
            int eleType;
            int eleWidth;
            int position;
            char prefixChar;
            string str;
            string strElement = string.Empty;
            string strShortAc = string.Empty;
            // Sorting again by NoElementOrd means the caller's row order does not matter.
            foreach (DataRow dr in curNoMaskDetTable.Select("1=1", "NoElementOrd"))
            {
                eleType = int.Parse(dr["NoElementType"].ToString());
                eleWidth = int.Parse(dr["ElementWidth"].ToString());
                strShortAc = string.Empty;
                str = dr["Saparator"] == null || dr["Saparator"] == DBNull.Value ? string.Empty : dr["Saparator"].ToString();
                position = dr["SaparatorPosition"] == null || dr["SaparatorPosition"] == DBNull.Value ? 0 : int.Parse(dr["SaparatorPosition"].ToString());

                if (dr["PrefixChar"].ToString().Trim() != "")
                {
                    // After trimming, PrefixChar must be exactly one character, or char.Parse
                    // throws; a blank value pads with a space instead.
                    prefixChar = char.Parse(dr["PrefixChar"].ToString().Trim());
                }
                else
                {
                    prefixChar = char.Parse(" ");
                }
                switch (eleType)
                {
                    case 1:
                        strElement = number.locPfix.Trim();
                        break;
                    case 2:
                        // When the location and section prefixes are equal, the section element
                        // becomes 0 padded with zeros, for example 000 for width 3, so the
                        // location prefix does not appear twice.
                        if (number.locPfix.Equals(number.secPfix))
                        {
                            strElement = "0";
                            prefixChar = char.Parse("0");
                        }
                        else
                        {
                            strElement = number.secPfix.Trim();
                        }
                        break;
                    case 3:
                        strElement = number.acPfix.Trim();
                        break;
                    case 4:
                        strElement = number.pPfix.Trim();
                        strShortAc = strElement;
                        break;
                    case 5:
                        strElement = number.vcNo.ToString().Trim();
                        strShortAc = strElement;
                        break;
                    case 6:
                        strElement = number.sPfix.Trim();
                        strShortAc = strElement;
                        break;
                    case 7:
                        strElement = number.districtCode.Trim();
                        break;
                    case 8:
                        strElement = number.talukCode.Trim();
                        break;
                }
                // pad the character with prefixchar.                
                if (eleWidth > 0)
                {
                    // PadLeft only adds characters, so a value longer than eleWidth keeps its full
                    // length and is never cut.
                    strElement = strElement.PadLeft(eleWidth, prefixChar);
                    number.no = number.no + strElement;
                    number.shortAc = number.shortAc + strShortAc;
                }
                else if (str != string.Empty)
                {
                    if (position == 0)
                    {
                        number.no = number.no + str.ToString().Trim() + strElement;
                        number.shortAc = number.shortAc + str.ToString().Trim() + strShortAc;
                    }
                    else
                    {
                        number.no = number.no + strElement + str.ToString().Trim();
                        number.shortAc = number.shortAc + strShortAc + str.ToString().Trim();
                    }
                }
                else
                {
                    number.no = number.no + strElement;
                    number.shortAc = number.shortAc + strShortAc;
                }
            }
            return number;
        }
        /// <summary>
        /// Puts the trimmed section prefix in front of the number first and then the location
        /// prefix, so the result reads location, section, number. For example, A, B and 00042 give
        /// AB00042. A null or empty prefix is skipped.
        /// </summary>
        private string filllocsecprefix(string strNo, string locpfix, string secpfix)
        {
            string locsecpfix;
            locsecpfix = strNo;
            if (secpfix != null && secpfix != string.Empty)
            {
                locsecpfix = secpfix.Trim() + locsecpfix;
            }
            if (locpfix != null && locpfix != string.Empty)
            {
                locsecpfix = locpfix.Trim() + locsecpfix;
            }
            return locsecpfix;
        }
        /// <summary>
        /// Joins the series' Abrv and the number with ^, for example INV and AB42 give INV^AB42.
        /// The NoMast row must exist.
        /// </summary>
        private string getIdforCode(string strNo, string nomastID)
        {
            string strId;
            strId = getByID(nomastID).Tables[0].Rows[0]["Abrv"].ToString().Trim() + "^" + strNo;
            return strId;
        }
        /// <summary>
        /// Takes location, section and financial year bounds from Settings.locationInfo.
        /// </summary>
        public bool validateDuplicateTransactionManualNumber(DataRow myRow,
            DataTable myTable, string noFieldName, string dtFieldName, IDbTransaction tran,
            DataBase dataBase)
        {
            return validateDuplicateTransactionManualNumber(myRow,
             myTable, noFieldName, dtFieldName, tran,
             dataBase, Settings.locationInfo.locationID, Settings.locationInfo.yearStartDt,
                Settings.locationInfo.yearEndDt,Settings.locationInfo.SecID);
        }
        /// <summary>
        /// Returns false only when another row in the same table already holds this manual number
        /// within the series' duplicate scope. Rows with NoEntryType 0, series whose chkDupli is
        /// not 1, and prdTypeId values other than the five handled all return true. The scope is
        /// built as extra SQL: the NoGenCode adds location and/or section filters, and prdTypeId
        /// adds a date window.
        /// </summary>
        public bool validateDuplicateTransactionManualNumber(DataRow myRow,
            DataTable myTable, string noFieldName, string dtFieldName, IDbTransaction tran,
            DataBase dataBase,string strlocInfoLocID, string strlocInfoyearStartDt, 
            string strlocInfoyearEndDt,string strlocInfoSecID)
        {
            bool retBl = true;
            if (myRow != null && myRow["NoEntryType"].ToString() != "0")
            {
                string strMastID = string.Empty;
                Number number = getNoConfig(myRow["NoMastId"].ToString(),
                    DateTime.Parse(myRow[dtFieldName].ToString()), strlocInfoLocID, strlocInfoSecID);
                // myTable in a string gives DataTable.ToString(), which is the table name when no
                // DisplayExpression is set. The same text is used as the SQL table name.
                string noconfigCondi = myTable + ".NomastId ='" + sqlValue(myRow["NomastId"].ToString()) + "'";
                if (number.noGenCode != null && number.noGenCode != string.Empty)
                {
                    switch (number.noGenCode)
                    {
                        case "L":
                            noconfigCondi = noconfigCondi + " AND " + myTable + ".LocId ='" + sqlValue(myRow["LocId"].ToString()) + "'";
                            break;
                        case "S":
                            noconfigCondi = noconfigCondi + " AND " + myTable + ".SecId ='" + sqlValue(myRow["SecId"].ToString()) + "'";
                            break;
                        case "LS":
                            noconfigCondi = noconfigCondi + " AND " + myTable + ".LocId ='" + sqlValue(myRow["LocId"].ToString()) + "'";
                            noconfigCondi = noconfigCondi + " AND " + myTable + ".SecId ='" + sqlValue(myRow["SecId"].ToString()) + "'";
                            break;
                    }
                }
                if (number.chkDupli == 1)
                {
                    DateTime fDate, tDate;
                    string fDt, tDt, cb_dt, cl_dt, bsDt;
                    switch (number.prdTypeId)
                    {
                        // #NR applies no date window, so the number is checked against every live
                        // row that matches the series filters.
                        case "#NR":
                            strMastID = getMastID(myTable, noFieldName,
                                myRow[noFieldName].ToString(), noconfigCondi, tran, dataBase);
                            break;
                        case "#NY":
                            // The window runs from the date Utility.getClYrStartDt gives for the
                            // row date up to, but not including, one year later.
                            fDate = Utility.getClYrStartDt(DateTime.Parse(
                                myRow[dtFieldName].ToString()));
                            tDate = fDate.AddYears(1);
                            fDt = Utility.CleanDate(fDate.ToString());
                            tDt = Utility.CleanDate(tDate.ToString());
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + fDt + "'";
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + "< '" + tDt + "'";
                            strMastID = getMastID(myTable, noFieldName,
                                myRow[noFieldName].ToString(), noconfigCondi, tran, dataBase);
                            break;
                        case "#ND":
                            // Checks only rows dated exactly the row's date, after both dates are
                            // formatted by Utility.CleanDate.
                            bsDt = Utility.CleanDate(myRow[dtFieldName].ToString());
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + "='" + bsDt + "'";
                            strMastID = getMastID(myTable, noFieldName,
                                myRow[noFieldName].ToString(), noconfigCondi, tran, dataBase);
                            break;
                        case "#NF":
                            // For the current location, the year bounds come from the values
                            // passed in; for any other location they come from LocDB. Both ends of
                            // the range are inclusive here, unlike the other windows.
                            if (myRow["LocId"].ToString().Equals(strlocInfoLocID))
                            {
                                cb_dt = Utility.CleanDate(strlocInfoyearStartDt);
                                cl_dt = Utility.CleanDate(strlocInfoyearEndDt);
                            }
                            else
                            {
                                LocDB locDB = new LocDB();
                                cb_dt = Utility.CleanDate(locDB.getYearStartDate(myRow["LocId"].ToString()));
                                cl_dt = Utility.CleanDate(locDB.getYearEndDate(myRow["LocId"].ToString()));
                            }
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + cb_dt + "'";
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + "<= '" + cl_dt + "'";
                            strMastID = getMastID(myTable, noFieldName,
                                myRow[noFieldName].ToString(), noconfigCondi, tran, dataBase);
                            break;
                        case "#NT":
                            // The window runs from the month start Utility.getMonthStartDt gives
                            // for the row date up to, but not including, one month later.
                            DateTime monStartDt =
                                    Utility.getMonthStartDt(DateTime.Parse(
                                    myRow[dtFieldName].ToString()));
                            DateTime monEndDt = monStartDt.AddMonths(1);
                            string monStart_S_Dt = Utility.CleanDate(monStartDt.ToString());
                            string monEnd_S_Dt = Utility.CleanDate(monEndDt.ToString());
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + ">= '" + monStart_S_Dt + "'";
                            noconfigCondi = noconfigCondi + " AND " + myTable + "." + dtFieldName + "< '" + monEnd_S_Dt + "'";
                            strMastID = getMastID(myTable, noFieldName,
                                myRow[noFieldName].ToString(), noconfigCondi, tran, dataBase);
                            break;
                    }
                }
                // A match that is the row itself, with the same primary key value, is not treated
                // as a duplicate, so editing a saved row without changing its number passes.
                if (strMastID != null && strMastID != string.Empty)
                {
                    string fieldName = myTable.PrimaryKey[0].ColumnName;
                    if (strMastID != myRow[fieldName].ToString())
                    {
                        retBl = false;
                    }
                }

            }
            return retBl;
        }

        /// <summary>
        /// Returns the primary key of the first live row (R=0) whose number field equals the given
        /// value and that also meets the extra condition. It runs on the caller's transaction, so
        /// rows written earlier in that transaction are seen. It returns an empty string when there
        /// is no match.
        /// </summary>
        private string getMastID(DataTable myTable, string noFieldName,
            string number, string noconfigCondi, IDbTransaction tran,
            DataBase dataBase)
        {
            // Uses only the first primary-key column, so the table must have a primary key
            // defined.
            string fieldName = myTable.PrimaryKey[0].ColumnName;
            string strSql =
                "Select " + myTable + "." + fieldName + " FROM " + myTable + "  " + Settings.dbNoLockString + "  WHERE " + myTable + "." + noFieldName + "='" + sqlValue(number) + "' AND " + myTable + ".R = 0 ";
            if (noconfigCondi != string.Empty && noconfigCondi != null)
            {
                strSql = strSql + " AND " + noconfigCondi;
            }
            object result = dataBase.ExecuteScalar(tran, CommandType.Text, strSql);
            if (result != null)
            {
                return result.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Uses the customer id from Settings.companyInfo.
        /// </summary>
        public string newId(string nomastId,
            string locId, string secId,
            string locpfix, string secpfix)
        {
            return newId(nomastId, locId, secId, locpfix, secpfix, Settings.companyInfo.aiscustomerID);
        }
        /// <summary>
        /// Uses up the next sequence value in a short transaction of its own, committed before the
        /// key is built. The key is customer id, _, Abrv, ^, location prefix, section prefix and
        /// number; for example C1, INV, A, B and 42 give C1_INV^AB42.
        /// </summary>
        public string newId(string nomastId,
           string locId, string secId,
           string locpfix, string secpfix,string strAisCustomerID)
        {
            DataBase dataBase = new DataBase();
            string id = string.Empty;
            Number number;
            using (IDbConnection con = dataBase.GetConnection())
            {
                IDbTransaction tran = con.BeginTransaction();
                number = newNo(nomastId, locId, secId, null, null,
                    string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase);
                tran.Commit();
            }
            id = filllocsecprefix(number.no, locpfix, secpfix);
            id = getIdforCode(id, nomastId);
            id = strAisCustomerID + "_" + id;
            return id;
        }
        /// <summary>
        /// Uses the customer id from Settings.companyInfo.
        /// </summary>
        public string getIdForSubAccount(Number number, string acParentID)
        {
            return getIdForSubAccount(number, acParentID, Settings.companyInfo.aiscustomerID);
        }
        /// <summary>
        /// Joins seven trimmed parts with underscores; for example C1, P9, A, B, X, 7 and S give
        /// C1_P9_A_B_X_7_S. Every string part must be non-null because Trim is called on each one.
        /// </summary>
        public string getIdForSubAccount(Number number, string acParentID,string aisCustomerID)
        {
            string id;
            id = aisCustomerID.Trim() + "_"
                + acParentID.Trim() + "_"
                + number.locPfix.Trim() + "_"
                + number.secPfix.Trim() + "_"
                + number.pPfix.Trim() + "_"
                + number.vcNo.ToString().Trim() + "_"
                + number.sPfix.Trim();
            return id;
        }
        /// <summary>
        /// Uses the customer id from Settings.companyInfo.
        /// </summary>
        public string getIdForParty(Number number)
        {
            return getIdForParty(number, Settings.companyInfo.aiscustomerID);
        }
        /// <summary>
        /// DT numbers use customer_loc_sec_district_taluk_vcno, with no prefix or suffix. Every
        /// other code uses customer_loc_sec_pfix_vcno_sfix.
        /// </summary>
        public string getIdForParty(Number number,string strAisCustomerID)
        {
            string id;
            id = strAisCustomerID.Trim() + "_" + number.locPfix.Trim() + "_" + number.secPfix.Trim();
            string noGenCode = number.noGenCode;
            switch (noGenCode)
            {
                case "DT":
                    id = id + "_" + number.districtCode.Trim() + "_" + number.talukCode.Trim() + "_" + number.vcNo.ToString().Trim();
                    break;
                default:
                    id = id + "_" + number.pPfix.Trim() + "_" + number.vcNo.ToString().Trim() + "_" + number.sPfix.Trim();
                    break;
            }
            return id;
        }
        /// <summary>
        /// Uses the customer id from Settings.companyInfo.
        /// </summary>
        public string getIdForPayOrgMast(Number number)
        {
            return getIdForPayOrgMast(number, Settings.companyInfo.aiscustomerID);
        }
        /// <summary>
        /// Same layout as a non-DT party key: customer_loc_sec_pfix_vcno_sfix.
        /// </summary>
        public string getIdForPayOrgMast(Number number,string strAiscustomerId)
        {
            string id;
            id = strAiscustomerId.Trim() + "_" + number.locPfix.Trim() + "_"
                + number.secPfix.Trim() + "_" + number.pPfix.Trim()
                + "_" + number.vcNo.ToString().Trim() + "_" + number.sPfix.Trim();
            return id;
        }
        /// <summary>
        /// Uses the customer id from Settings.companyInfo.
        /// </summary>
        public string getIdForOrgMast(Number number)
        {
            return getIdForOrgMast(number, Settings.companyInfo.aiscustomerID);
        }
        /// <summary>
        /// Only the customer id is followed by an underscore; the rest is joined with no separator.
        /// For example C1, A, B, P, 7 and S give C1_ABP7S.
        /// </summary>
        public string getIdForOrgMast(Number number,string strAisCustomerID)
        {
            string id;
            id = strAisCustomerID.Trim() + "_" + number.locPfix.Trim() + number.secPfix.Trim() + number.pPfix.Trim() + number.vcNo.ToString().Trim() + number.sPfix.Trim();
            return id;
        }
        /// <summary>
        /// strCondi is added as raw SQL. There is no ORDER BY, so when several mask rows match, the
        /// server decides which one comes back. A missing or NULL result becomes an empty string,
        /// which getNoMaskIdByNoMastID treats as not found.
        /// </summary>
        public string GetNoMaskIDByCondi(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NomastMask.NoMaskId FROM NoMastMask  " + Settings.dbNoLockString + " where NoMastMask.R=0  and " + strCondi;
            object noMaskId;
            using (IDbConnection con = dataBase.GetConnection())
            {
                noMaskId = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (noMaskId != null && noMaskId != DBNull.Value)
            {
                return noMaskId.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the next number after the highest LastNo of the series, padded to nine digits;
        /// for example a maximum of 41 gives 000000042. With no rows it gives 000000001. No row is
        /// written.
        /// </summary>
        public string getLastNoByNoMastID(string strNoMastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT  Max(LastNo) from notran  " + Settings.dbNoLockString + " where NoTran.R=0  and NoMastId ='" + sqlValue(strNoMastID) + "'";
            object lastNo;
            using (IDbConnection con = dataBase.GetConnection())
            {
                lastNo = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (lastNo != null && lastNo != DBNull.Value)
            {
                return (int.Parse(lastNo.ToString()) + 1).ToString().PadLeft(9, '0');
            }
            return "000000001";
        }

        /// <summary>
        /// Lists every live T=0 mask with its id, name and width.
        /// </summary>
        public DataSet getNoMaskList()
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT NoMaskId,Name,NoWidth FROM NOMASK  " + Settings.dbNoLockString + " where R=0  and  T = 0";
            DataSet ds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Same list as getNoMaskList, limited to masks with the given NoGenCode.
        /// </summary>
        public DataSet getNoMaskListByNoGenCode(string strNoGencode)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT NoMaskId,Name,NoWidth FROM NOMASK  " + Settings.dbNoLockString + " where R=0  and  T = 0 and NoGenCode ='" + sqlValue(strNoGencode) + "'";
            DataSet ds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Reads EnablePfix from the newest live NoConfig of the series (ordered by Dt). It is true
        /// only when that value exists and is neither empty nor 0.
        /// </summary>
        public bool isAdditionalSequenceFound(string strNoMastID)
        {
            object objEnablepfix;
            DataBase dataBase = new DataBase();
            string strSql = " SELECT top 1 EnablePfix FROM NoConfig  " + Settings.dbNoLockString + " where R=0  and  T = 0 and NoMastId = '" + sqlValue(strNoMastID) + "' order by Dt desc";
            using (IDbConnection con = dataBase.GetConnection())
            {
                objEnablepfix = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (objEnablepfix != null && objEnablepfix != DBNull.Value && objEnablepfix.ToString() != string.Empty && objEnablepfix.ToString() != "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wraps the core generator with the fixed date 1/1/1900 while still passing AddSq on.
        /// </summary>
        private Number newNo(string nomastID,
            string locId, string secID,
            string districtId, string talukId, string districtCode,
            string talukCode, string locPfix, string secPfix,
            string parentIdPfix, IDbTransaction tran, DataBase dataBase,
            string AddSq)
        {
            DateTime dt = DateTime.Parse("1/1/1900");
            return newNo(nomastID, locId, secID, dt, districtId, talukId,
                districtCode, talukCode, locPfix, secPfix, parentIdPfix, tran, dataBase, AddSq);
        }
        /// <summary>
        /// The single place where the sequence procedure runs: it executes on the caller's
        /// transaction, so the number it takes is committed or rolled back with the caller's work.
        /// Output sizes are 15 for prefix and suffix and 50 for no. The active phid from Settings
        /// is both sent to the procedure and stored on the Number. The location, section, district,
        /// taluk and account-prefix values passed in are copied onto the Number for later
        /// formatting.
        /// </summary>
        private Number newNo(string nomastID, string locID, string secID,
            DateTime dt, string districtId, string talukId, string districtCode,
            string talukCode, string locPfix, string secPfix, string parentIdPfix,
            IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = new Number();
            DbCommand cmd = dataBase.getStoredProcCommand("GetNewNoAddSequence");
            cmd.CommandType = CommandType.StoredProcedure;
            dataBase.addInParameter(cmd, "@NoMastId", DbType.String, nomastID);
            dataBase.addInParameter(cmd, "@date", DbType.DateTime, dt);
            dataBase.addInParameter(cmd, "@NoLocId", DbType.String, locID);
            dataBase.addInParameter(cmd, "@NoSecId", DbType.String, secID);
            dataBase.addInParameter(cmd, "@PhID", DbType.String, Settings.companyInfo.ActivePHID);
            dataBase.addInParameter(cmd, "@ShgDistrictID", DbType.String, districtId);
            dataBase.addInParameter(cmd, "@ShgTalukID", DbType.String, talukId);
            dataBase.addInParameter(cmd, "@AddSq", DbType.String, AddSq);
            dataBase.addOutParameter(cmd, "@mOutSFix", DbType.String, 15);
            dataBase.addOutParameter(cmd, "@mOutPFix", DbType.String, 15);
            dataBase.addOutParameter(cmd, "@mOutVcno", DbType.Int32, 4);
            dataBase.addOutParameter(cmd, "@mOutNo", DbType.String, 50);
            dataBase.addOutParameter(cmd, "@mNoGenCode", DbType.String, 10);
            dataBase.addOutParameter(cmd, "@mSQPosition", DbType.Int32, 4);
            dataBase.addOutParameter(cmd, "@mSQSaparator", DbType.String, 10);
            dataBase.addOutParameter(cmd, "@mEnableAddSq", DbType.Int32, 4);
            dataBase.ExecuteNonQuery(tran, cmd);
            object strsfix = dataBase.getParameterValue(cmd, "@mOutSFix");
            object strpfix = dataBase.getParameterValue(cmd, "@mOutPFix");
            object strvcno = dataBase.getParameterValue(cmd, "@mOutVcno");
            object strno = dataBase.getParameterValue(cmd, "@mOutNo");
            object strnogencode = dataBase.getParameterValue(cmd, "@mNoGenCode");
            object strSqSeparator = dataBase.getParameterValue(cmd, "@mSQSaparator");
            number.phId = Settings.companyInfo.ActivePHID;
            number.sPfix = strsfix.ToString().Trim();
            number.pPfix = strpfix.ToString().Trim();
            // A NULL sequence output is treated as a failed generation and stops before int.Parse.
            // The prefix and suffix outputs above are read with ToString, so a NULL there becomes
            // an empty string.
            if (strvcno == null || strvcno == DBNull.Value)
            {
                throw new Exception("Invalid Number (Number is Empty)");
            }
            number.vcNo = int.Parse(strvcno.ToString().Trim());
            number.no = strno.ToString().Trim();
            number.locPfix = locPfix;
            number.secPfix = secPfix;
            number.districtCode = districtCode;
            number.talukCode = talukCode;
            number.acPfix = parentIdPfix;
            number.noGenCode = strnogencode.ToString();
            number.sqSaparator = strSqSeparator.ToString();
            return number;
        }
        /// <summary>
        /// Same as the public newAcNo, but it also sends AddSq to the procedure.
        /// </summary>
        private Number newAcNo(string nomastId, string acheadId,
          string locId, string secId,
          string locpfix, string secpfix,
          IDbTransaction tran, DataBase dataBase,
          string AddSq)
        {
            AccountDB accountDB = new AccountDB();
            string acPfix = accountDB.getAcPfix(acheadId);
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, acPfix, tran, dataBase, AddSq);
            return setAccountNoAsPerNoMask(number, nomastId);
        }
        /// <summary>
        /// Same as the overload without AddSq, but it sends AddSq to the procedure before
        /// formatting with #NOMASKORGMAST.
        /// </summary>
        public Number newAcNoOrgMast(string nomastId, string locId, string secId,
           string locpfix, string secpfix,
           IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            return setOrgMastNoAsPerNoMask(number);
        }
        /// <summary>
        /// Gives the same result as the private newAcNo with AddSq.
        /// </summary>
        public Number newOtherMasterNo(string nomastId, string acheadId,
            string locId, string secId,
            string locpfix, string secpfix, IDbTransaction tran,
            DataBase dataBase,string AddSq)
        {
            return newAcNo(nomastId, acheadId, locId, secId, locpfix,
                secpfix, tran, dataBase, AddSq);
        }
        /// <summary>
        /// Same as the overload without AddSq; the mask is still chosen from the NoGenCode the
        /// procedure returns.
        /// </summary>
        public Number newPartyNo(string nomastId, string locId, string secId,
            string districtId, string talukId,
            string locpfix, string secpfix,
            string districtCode, string talukCode,
            IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, districtId, talukId,
                districtCode, talukCode, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            return setPartyNoAsPerNoMask(number);
        }
        /// <summary>
        /// Same as the overload without AddSq and still formatted with #NOMASK1.
        /// </summary>
        public Number newPayOrgNo(string nomastId, string locId, string secId,
            string locpfix, string secpfix, IDbTransaction tran,
            DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, null, null,
                string.Empty, string.Empty, locpfix, secpfix, string.Empty, tran, dataBase, AddSq);
            return setAccountNoAsPerNoMask(number);
        }
        /// <summary>
        /// Same as the overload without AddSq: no mask is applied, and location and section
        /// prefixes are added when BrPrefixType is 1.
        /// </summary>
        public Number newRefNo(string nomastId, string locId, string secId, string locpfix, string secpfix, DateTime date, IDbTransaction tran, DataBase dataBase, string AddSq)
        {
            Number number = newNo(nomastId, locId, secId, date, null,
                null, string.Empty, string.Empty, locpfix, secpfix, string.Empty,
                tran, dataBase, AddSq);
            if (getByID(nomastId).Tables[0].Rows[0]["BrPrefixType"].ToString().Trim()
                == "1")
            {
                number.no = filllocsecprefix(number.no, locpfix, secpfix);
            }
            return number;
        }
        /// <summary>
        /// Lists the distinct series used by live allmast rows whose allsuperid equals the given
        /// id.
        /// </summary>
        public DataSet GetNoMastByVcTypeID(string strVcTypeID)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT distinct allmast.nomastid,nomast.name from allmast  Inner join nomast on allmast.nomastid = nomast.nomastid  where  allmast.r =0 and allmast.t = 0 and  allsuperid ='" + sqlValue(strVcTypeID) + "'";
            DataSet nomastds;
            using (IDbConnection con = dataBase.GetConnection())
            {
                nomastds = dataBase.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return nomastds;
        }
        /// <summary>
        /// Returns Abrv of the series without a removed-row filter, or an empty string when none is
        /// found.
        /// </summary>
        public string getNoPfixByID(string strNoMastID)
        {
            DataBase dataBase = new DataBase();
            object abrv;
            string strSql = " SELECT abrv from Nomast  where  Nomastid ='" + sqlValue(strNoMastID) + "'";
            using (IDbConnection con = dataBase.GetConnection())
            {
                abrv = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (abrv != null && abrv != DBNull.Value)
            {
                return abrv.ToString();

            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the number column of a transaction row. With NoEntryType 0, a new bill number is
        /// generated only when Vcno is present and 0, and the row's own Pfix is sent as AddSq. The
        /// generated no, prefix, sequence and suffix are then written back. Any other entry type
        /// joins the row's trimmed Pfix, Vcno and Sfix with no separator; for example INV, 42 and A
        /// give INV42A.
        /// </summary>
        public void createNewTransactionNumber(DataRow sourceMastRow,
            string numFieldName, string dtFieldName, IDbTransaction tran,
            DataBase database)
        {
            LocDB objLocDB = new LocDB();
            // Both prefixes are looked up for every row, even when the manual branch below does
            // not use them.
            string loc_pfix = objLocDB.getBrPfix(sourceMastRow["LOCID"].ToString());
            string sec_pfix = objLocDB.getBrPfix(sourceMastRow["SECID"].ToString());
            if (sourceMastRow["NoEntryType"].ToString() == "0")
            {
                // A row whose Vcno is NULL or already non-zero keeps its number, so calling this
                // again on a numbered row changes nothing.
                if (!sourceMastRow.IsNull("Vcno") && (int.Parse(sourceMastRow["Vcno"].ToString()) == 0))
                {
                    AllmastDB objAllmastDB = new AllmastDB();
                    string nomastId = sourceMastRow["NoMastId"].ToString();
                    string locId = sourceMastRow["LocId"].ToString();
                    string secId = sourceMastRow["SecId"].ToString();
                    string pfix = sourceMastRow["pfix"].ToString();
                    DateTime date = DateTime.Parse(sourceMastRow[dtFieldName].ToString());
                    NomastDB objNomastdb = new NomastDB();
                    Number number = objNomastdb.newBillNo(nomastId, locId, secId, loc_pfix, sec_pfix, date, tran, database,pfix);
                    sourceMastRow[numFieldName] = number.no;
                    sourceMastRow["Pfix"] = number.pPfix;
                    sourceMastRow["Vcno"] = number.vcNo;
                    sourceMastRow["Sfix"] = number.sPfix;
                }
            }
            else
            {
                sourceMastRow[numFieldName] = sourceMastRow["Pfix"].ToString().Trim() +
                   sourceMastRow["Vcno"].ToString().Trim() + sourceMastRow["Sfix"].ToString().Trim();
            }
        }

        /// <summary>
        /// Always generates a new bill number for the given series, whatever the row's entry type,
        /// and writes no into numFieldName. It uses the newBillNo overload that applies no mask.
        /// </summary>
        public void createNewTransactionAutoNumberOnly(DataRow sourceMastRow,string strNomastID,
            string numFieldName, string dtFieldName, IDbTransaction tran,
            DataBase database)
        {
            LocDB objLocDB = new LocDB();
            string locId = sourceMastRow["LOCID"].ToString();
            string secId = sourceMastRow["SECID"].ToString();
            string loc_pfix = objLocDB.getBrPfix(locId);
            string sec_pfix = objLocDB.getBrPfix(secId);
            DateTime date = DateTime.Parse(sourceMastRow[dtFieldName].ToString());
            NomastDB objNomastdb = new NomastDB();
            Number number = objNomastdb.newBillNo(strNomastID, locId, secId, loc_pfix, sec_pfix, date, tran, database);            
            sourceMastRow[numFieldName] = number.no;
            // Only the presence of the Vcno column is checked; Pfix and Sfix are assumed to exist
            // alongside it.
            if (sourceMastRow.Table.Columns.Contains("Vcno") == true)
            {
                sourceMastRow["Vcno"] = number.vcNo;
                sourceMastRow["Pfix"] = number.pPfix;
                sourceMastRow["Sfix"] = number.sPfix;
            }
        }

        /// <summary>
        /// Sets Account, AccountK and Pzero on an AcMast row and returns the Number used. Rows in
        /// auto mode (entry type 0 and not from center) get a generated number only when Vcno is 0,
        /// and otherwise return null. Every other row is formatted from its own Pfix, Vcno and Sfix
        /// through newAcNoByManual.
        /// </summary>
        public Number createNewAccountNumber(DataRow acMastRow,
            IDbTransaction tran, DataBase database)
        {
            LocDB objLocDB = new LocDB();
            string loc_pfix = string.Empty;
            string sec_pfix = objLocDB.getBrPfix(acMastRow["SECID"].ToString());
            string nomastId = acMastRow["NomastId"].ToString();
            string acParentId = acMastRow["AcParentId"].ToString();
            string pfix = acMastRow["Pfix"].ToString();
            int noEntryType = int.Parse(acMastRow["NoEntryType"].ToString());
            int isfromcenter = acMastRow.IsNull("IsfromCenter") ? 0 : int.Parse(acMastRow["IsfromCenter"].ToString());
            Number number = null;
            if (noEntryType == 0 && isfromcenter == 0)
            {
                if (!acMastRow.IsNull("Vcno") && (int.Parse(acMastRow["Vcno"].ToString()) == 0))
                {
                    loc_pfix = objLocDB.getBrPfix(acMastRow["LOCID"].ToString());
                    // The row's Pfix is passed as AddSq, and the generated prefix, sequence and
                    // suffix replace the row's values.
                    number = newAcNo(nomastId,
                            acParentId, acMastRow["LOCID"].ToString(),
                            acMastRow["SECID"].ToString(), loc_pfix, sec_pfix,
                            tran, database, pfix);
                    acMastRow["pfix"] = number.pPfix;
                    acMastRow["vcno"] = number.vcNo;
                    acMastRow["sfix"] = number.sPfix;
                    acMastRow["Pzero"] = number.pZero;
                    acMastRow["Account"] = number.no;
                    acMastRow["AccountK"] = number.shortAc;
                }
            }
            else
            {
                // Rows from the center take their location prefix from NOLOCID instead of LOCID.
                if (isfromcenter == 1)
                {
                    loc_pfix = objLocDB.getBrPfix(acMastRow["NOLOCID"].ToString());
                }
                else
                {
                    loc_pfix = objLocDB.getBrPfix(acMastRow["LOCID"].ToString());
                }
                string strpfix = acMastRow["Pfix"] == DBNull.Value ? string.Empty : acMastRow["Pfix"].ToString();
                // A NULL Vcno is formatted as 0 here. validateDuplicateAccountNumber rejects a 0
                // Vcno later.
                int strvcno = acMastRow["Vcno"] == DBNull.Value ? 0 : int.Parse(acMastRow["Vcno"].ToString());
                string strsfix = acMastRow["Sfix"] == DBNull.Value ? string.Empty : acMastRow["Sfix"].ToString();
                number = newAcNoByManual(nomastId,
                    acParentId, loc_pfix, sec_pfix,
                    strpfix.Trim(), strvcno,
                    strsfix.Trim());
                acMastRow["Pzero"] = number.pZero;
                acMastRow["Account"] = number.no;
                acMastRow["AccountK"] = number.shortAc;
            }
            return number;
        }

        /// <summary>
        /// The same flow as createNewAccountNumber for any table, writing the number into
        /// numFieldName. It differs in three ways: IsfromCenter is optional, the parent id comes
        /// from a named column (empty when no name is given), and a NULL manual Vcno becomes 1.
        /// Auto mode uses newAcNo without AddSq, and only auto mode writes pfix, vcno and sfix
        /// back.
        /// </summary>
        public Number createNewCommonAccountNumber(DataRow sourceMastRow,
            IDbTransaction tran, DataBase database, string numFieldName, string parentIdFieldName)
        {
            LocDB objLocDB = new LocDB();
            string locId = sourceMastRow["LOCID"].ToString();
            string secId = sourceMastRow["SECID"].ToString();
            string loc_pfix = string.Empty;
            string sec_pfix = objLocDB.getBrPfix(sourceMastRow["SECID"].ToString());
            string nomastId = sourceMastRow["NomastId"].ToString();
            string acParentId = parentIdFieldName == null || parentIdFieldName == string.Empty ? string.Empty : sourceMastRow[parentIdFieldName].ToString();
            int noEntryType = int.Parse(sourceMastRow["NoEntryType"].ToString());
            int isfromcenter = 0;
            if (sourceMastRow.Table.Columns.Contains("IsfromCenter") == true)
            {
                isfromcenter = sourceMastRow.IsNull("IsfromCenter") ? 0 : int.Parse(sourceMastRow["IsfromCenter"].ToString());
            }
            Number number = null;
            if (noEntryType == 0 && isfromcenter == 0)
            {
                if (!sourceMastRow.IsNull("Vcno") && (int.Parse(sourceMastRow["Vcno"].ToString()) == 0))
                {
                    loc_pfix = objLocDB.getBrPfix(sourceMastRow["LOCID"].ToString());
                    number = newAcNo(nomastId,
                            acParentId, locId,
                            secId, loc_pfix, sec_pfix,
                            tran, database);
                    sourceMastRow["pfix"] = number.pPfix;
                    sourceMastRow["Pzero"] = number.pZero;
                    sourceMastRow["vcno"] = number.vcNo;
                    sourceMastRow["sfix"] = number.sPfix;
                    sourceMastRow[numFieldName] = number.no;
                }

            }
            else
            {
                if (isfromcenter == 1)
                {
                    loc_pfix = objLocDB.getBrPfix(sourceMastRow["NOLOCID"].ToString());
                }
                else
                {
                    loc_pfix = objLocDB.getBrPfix(sourceMastRow["LOCID"].ToString());
                }
                string strpfix = sourceMastRow["Pfix"] == DBNull.Value ? string.Empty : sourceMastRow["Pfix"].ToString();
                int strvcno = sourceMastRow["Vcno"] == DBNull.Value ? 1 : int.Parse(sourceMastRow["Vcno"].ToString());
                string strsfix = sourceMastRow["Sfix"] == DBNull.Value ? string.Empty : sourceMastRow["Sfix"].ToString();
                number = newAcNoByManual(nomastId,
                    acParentId, loc_pfix, sec_pfix,
                    strpfix, strvcno,
                    strsfix);
                sourceMastRow["Pzero"] = number.pZero;
                sourceMastRow[numFieldName] = number.no;


            }
            return number;
        }

        /// <summary>
        /// Returns false when the account number is already used under the same parent by another
        /// row: any match fails when adding, and a match with a different AcmastId fails when
        /// editing. It also returns false when VcNo is NULL or 0. An empty Account skips both
        /// checks and returns true.
        /// </summary>
        public bool validateDuplicateAccountNumber(DataRow acMastRow,
            EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool retBl = true;
            if (acMastRow["Account"].ToString() != string.Empty)
            {
                string acMastId =
                    getAcmastIDByAccountNumber(acMastRow["AcParentId"].ToString(),
                    Utility.CleanString(acMastRow["Account"].ToString()), tran, dataBase);
                if (acMastId != null && acMastId != string.Empty)
                {
                    if (entry == EntryEnum.Add)
                    {
                        retBl = false;
                    }
                    else if (acMastId != acMastRow["AcmastId"].ToString())
                    {
                        retBl = false;
                    }
                }
                if (acMastRow["VcNo"] == DBNull.Value || int.Parse(acMastRow["VcNo"].ToString()) == 0)
                {
                    retBl = false;
                }
            }
            return retBl;
        }

        /// <summary>
        /// accountNo is added to the SQL as it is given; the only caller cleans it with
        /// Utility.CleanString first. The query runs on the caller's transaction and returns null
        /// when nothing matches.
        /// </summary>
        private string getAcmastIDByAccountNumber(string acParentId,
            string accountNo, IDbTransaction tran,
            DataBase dataBase)
        {
            string strSql = "SELECT Acmast.AcMastId from AcMast " + Settings.dbNoLockString + " where AcMast.AcparentId ='" + sqlValue(acParentId) + "' AND  AcMast.Account ='" + accountNo + "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSql);
        }

        /// <summary>
        /// Returns the id of the newest NoConfig for the series (ordered by dt), with no
        /// removed-row filter, or null when there is none.
        /// </summary>
        public string getLatestConfigMastIdByNomastid(string strNoMastID)
        {
            DataBase dataBase = new DataBase();
            string strLatestNoMastConfig;
            string strSql = "select top 1  noconfigid from noconfig " + Settings.dbNoLockString + " where nomastid = '" + sqlValue(strNoMastID) + "' order by dt desc ";
            using (IDbConnection con = dataBase.GetConnection())
            {
                strLatestNoMastConfig = (string)dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            return strLatestNoMastConfig;
        }
        /// <summary>
        /// Returns the lastno of the NoTran row for the config as text, or 0 when it is missing,
        /// NULL or empty.
        /// </summary>
        public string getLatestNobyNoConfigID(string strNoConfigID)
        {
            DataBase dataBase = new DataBase();
            object strLatestNoofMastConfig;
            string strSql = "SELECT lastno from notran  " + Settings.dbNoLockString + " where   noconfigid = '" + sqlValue(strNoConfigID) + "'";
            using (IDbConnection con = dataBase.GetConnection())
            {
                strLatestNoofMastConfig = dataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (strLatestNoofMastConfig != null && strLatestNoofMastConfig != DBNull.Value && strLatestNoofMastConfig.ToString() != string.Empty)
            {
                return strLatestNoofMastConfig.ToString();
            }
            return "0";
        }
        /// <summary>
        /// Returns NoMastType of the series, or an empty string when it is missing, NULL or empty.
        /// </summary>
        private string getnomasttypeByNoMastID(string strNoMAstID)
        {
            DataBase database = new DataBase();
            object nomastType;

            string strSql = "SELECT nomasttype from Nomast  " + Settings.dbNoLockString + " where   nomastid = '" + sqlValue(strNoMAstID) + "'";
            using (IDbConnection con = database.GetConnection())
            {
                nomastType = database.ExecuteScalar(con, CommandType.Text, strSql);
            }
            if (nomastType != null && nomastType != DBNull.Value && nomastType.ToString() != string.Empty)
            {
                return nomastType.ToString();
            }
            return "";
        }
    }
}
