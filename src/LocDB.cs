/*
 * Reads and writes location and section records kept in the LocSec table and its related tables.
 * Each public method opens its own connection from a new DataBase instance and returns a DataSet,
 * a string or an int flag. Most queries are built by string concatenation: caller values go
 * through sqlText so they can sit inside single-quoted literals, Settings.dbNoLockString follows
 * most table names, and list queries mostly keep only rows with R = 0 and T = 0. post is the only
 * writer. It saves the locSec record, its log row, head-office copies and a matching FinPeriod row
 * within one transaction. Several lookups depend on shared Settings state: the current location,
 * the user's home location and the language.
 */
using System;
using System.Data;
using Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.OracleClient;

namespace DataAccess {

	/// <summary>
	/// Holds no fields, so an instance carries nothing between calls; every method creates its own
	/// DataBase helper and connection.
	/// </summary>
	public class LocDB {

		public LocDB () {
		}

		/// <summary>
		/// Doubles each single quote so the value can be embedded in a single-quoted SQL literal,
		/// e.g. O'Neil becomes O''Neil; null is returned unchanged.
		/// </summary>
		private static string sqlText ( string value ) {
			return value == null ? null : value.Replace ( "'", "''" );
		}

		/// <summary>
		/// Saves the first locSec row of ds in the given entry mode and returns true once the
		/// transaction commits; any exception is rethrown as DALException carrying ds. Only row 0
		/// of locSec is read, so the dataset is expected to hold one record, and ds must also
		/// contain a LogMast table with at least one row.
		/// </summary>
		public bool post ( Common.LocDS ds, Common.EntryEnum entry ) {
			// On Add, a transaction number from TranDB is written into TNo before the row is
			// prepared, so the prepared and saved row carries it.
			if ( entry == EntryEnum.Add ) {
				replanceTranNo ( ds );
			}
			DataSet dataForHoDS = new DataSet ();
			DataBase dBase = new DataBase ();
			// The date columns below are read after this preparation, from the same first locSec
			// row.
			dBase.prepareDsForUpdation ( ds, "locSec", entry );
			DataRow drow = ds.Tables[ "locSec" ].Rows[ 0 ];
			// The cleaned date strings are used both inside SQL text and in DateTime.Parse below,
			// so they must be parseable under the current culture.
			string stdate = Utility.CleanDate ( drow[ "yearStartDt" ].ToString () );
			string enddate = Utility.CleanDate ( drow[ "YearEndDt" ].ToString () );
			string strEDt = Utility.CleanDateTime ( drow[ "EDt" ].ToString () );
			// Looks for an existing FinPeriod with exactly these start and end dates among rows
			// with R = 0 and T = 0.
			string strFinCheck = "SELECT FinPeriodId FROM FinPeriod WHERE     (R = 0) AND (T = 0) AND YearStartDt ='" + stdate + "' AND YearEndDt ='" + enddate + "'";
			// The period id is "#F" plus the last two digits of each year: start 2023-04-01 and
			// end 2024-03-31 give "#F2324".
			string strFin = "#F";
			DateTime st = DateTime.Parse ( stdate );
			string s = st.Year.ToString ();
			int sLen = s.Length;
			DateTime end = DateTime.Parse ( enddate );
			string e = end.Year.ToString ();
			int eLen = e.Length;
			strFin += s.Substring ( sLen - 2, 2 );
			strFin += e.Substring ( eLen - 2, 2 );
			// The current location id from Settings is written to both LocId and phid; this insert
			// runs only when the check query finds no period.
			string strFinSql = "INSERT INTO FinPeriod (FinPeriodId,YearStartDt,YearEndDt,LocId,EDt,phid) VALUES ('" + strFin + "','" + stdate + "','" + enddate + "','" + Common.Settings.locationInfo.locationID + "','" + strEDt + "','" + Common.Settings.locationInfo.locationID + "')";

			DataSet dsTemp;
			IDbTransaction tran = null;
			try {
				// The using block disposes the connection when control leaves it, whether by the
				// return after Commit or by an exception.
				using (IDbConnection connection = dBase.GetConnection ()) {
					// Every write below takes this transaction, so the record, its log, the
					// head-office copies and the FinPeriod row are committed together by the
					// single Commit.
					tran = connection.BeginTransaction ( IsolationLevel.ReadCommitted );
					dBase.TrackUpdate ( ds, entry, tran, "locSec", "locSecId" );
					// Copies locSecId into the log description after TrackUpdate and before the
					// record is saved, so the log row holds the id as it stands at that point.
					ds.Tables[ "LogMast" ].Rows[ 0 ][ "LogDesc" ] = ds.Tables[ "locSec" ].Rows[ 0 ][ "locSecId" ];
					dBase.UpdateDataset ( ds, entry, tran, "locSec", "locSecId" );
					dBase.UpdateDataForHO ( ds, entry, tran, "locSec", "locSecId" );
					// The check runs on the same transaction, so it reads through the connection
					// that is doing this save.
					dsTemp = dBase.ExecuteDataset ( tran, CommandType.Text, strFinCheck );
					// The FinPeriod insert happens only when the check returned no rows; an
					// existing period with the same dates is left as it is.
					if ( dsTemp.Tables[ 0 ].Rows.Count == 0 || dsTemp.Tables[ 0 ] == null ) {
						dBase.ExecuteNonQuery ( tran, CommandType.Text, strFinSql );
					}
					// Fills a FinPeriod table in the separate dataForHoDS for this EDt, which is
					// then passed on as an Add for the head office.
					fillDSForHO ( dataForHoDS, "FinPeriod", strEDt, tran );
					dBase.UpdateDataForHO ( dataForHoDS, EntryEnum.Add, tran, "FinPeriod", "FinPeriodId" );
					// Commit is the last step; returning true means every write above went
					// through.
					tran.Commit ();
					return true;
				}

			}
			catch ( Exception x ) {
				// The original exception is kept as the inner exception, and its message gets the
				// suffix [Update failure].
				throw new DALException ( x.Message + " [Update failure] ", x, ds );
			}
		}
        /// <summary>
        /// Delegates to VPN_HelperDB with the caller's transaction, so the fill runs inside the
        /// same transaction as post.
        /// </summary>
        private void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            VPN_HelperDB VPNHelpDB = new VPN_HelperDB();
            VPNHelpDB.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
        }
		/// <summary>
		/// Overwrites TNo on the first locSec row only; post calls it for Add entries.
		/// </summary>
		private void replanceTranNo ( Common.LocDS ds ) {
			string strTranNo = TranDB.getTranNo ();
			ds.Tables[ "locSec" ].Rows[ 0 ][ "TNo" ] = strTranNo;
		}

		/// <summary>
		/// Fills ds with the record whose locSecID matches, through the DataBase helper, and closes
		/// the connection afterwards.
		/// </summary>
		public void fillByID ( LocDS ds, string locSecID ) {
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				db.FillDatasetByID ( ds, connection, "locSecID", locSecID );
			}
		}

		/// <summary>
		/// Loads one LocSec row with its LocSecK columns into FillableDS under table name tblName.
		/// The left join keeps the LocSec row even without a LocSecK match, leaving those columns
		/// null. If LocSecK has several rows for the id, the location appears once for each of
		/// them.
		/// </summary>
		public void fillDSByID ( string strLSID, DataSet FillableDS, string tblName ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK,locsecK.RptFoot1K, " +
			"locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K " +
			"FROM LocSec " + Settings.dbNoLockString + " left join locsecK " + Settings.dbNoLockString + " on " +
			" locsec.locsecId = locsecK.locsecid " +
			"WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + sqlText ( strLSID ) + "'";

			using (IDbConnection connection = db.GetConnection ()) {
				db.FillDataset ( connection, CommandType.Text, strSql, FillableDS, new string[] { tblName } );
			}
		}

		/// <summary>
		/// Returns every locSec row with T = 0 and R = 0 when locSecID is null, otherwise only that
		/// record.
		/// </summary>
		public DataSet getentityproperty ( string locSecID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT locSec.* FROM locSec "+ Common.Settings.dbNoLockString + "  ";
			strSql += "WHERE (locSec.T = 0) AND (locSec.R = 0) ";
			if ( locSecID != null ) {
				strSql += " AND locSec.locSecId='" + sqlText ( locSecID ) + "'";
			}
			DataSet ds;
			using (IDbConnection connetion = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connetion, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns BrPfix of a record with R = 0 and T = 0, or an empty string when the scalar call
		/// yields null; a DBNull value also turns into an empty string through ToString.
		/// </summary>
		public string getBrPfix ( string locSecID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT BrPfix FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE (T = 0) AND (R = 0) " +
				" AND LocSecId = '" + sqlText ( locSecID ) + "'";
			object objLocCode;
			using (IDbConnection connection = db.GetConnection ()) {
				objLocCode = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objLocCode != null ) {
				return objLocCode.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Same pattern as getBrPfix, reading PipeProductID.
		/// </summary>
		public string getItemProductRef ( string locSecID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT PipeProductID FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE (T = 0) AND (R = 0) " +
				" AND LocSecId = '" + sqlText ( locSecID ) + "'";
			object objProdId;
			using (IDbConnection connection = db.GetConnection ()) {
				objProdId = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objProdId != null ) {
				return objProdId.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Same pattern as getBrPfix, reading ChkSumID.
		/// </summary>
		public string getChkSumID ( string locSecID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT ChkSumID FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE (T = 0) AND (R = 0) " +
				" AND LocSecId = '" + sqlText ( locSecID ) + "'";
			object objChkSumID;
			using (IDbConnection connection = db.GetConnection ()) {
				objChkSumID = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objChkSumID != null ) {
				return objChkSumID.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Lists the distinct areas of the sections linked to the given location in LocView. Its
		/// SecId values are joined to LocSec, rows whose AreaId is null are dropped, and the result
		/// is sorted by area name.
		/// </summary>
		public DataSet getArea ( string locSecId ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT distinct AreaId,AreaName AS Name from LOCSEC " + Settings.dbNoLockString + " INNER JOIN LocView " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocView.SecId " +
			"WHERE LocView.LocSecId = '" + sqlText ( locSecId ) + "' and areaid is not null order by AreaName";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Same join as getArea, returning distinct non-null states sorted by state name.
		/// </summary>
		public DataSet getState ( string locSecId ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT distinct StateId ,StateName AS Name from LOCSEC " + Settings.dbNoLockString + " INNER JOIN LocView " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocView.SecId " +
			"WHERE LocView.LocSecId = '" + sqlText ( locSecId ) + "' and StateId is not null order by stateName";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Builds the full detail record: LocSec plus LocSecK columns and village names. Both joins
		/// are left outer joins, so a missing partner row gives null columns rather than dropping
		/// the location.
		/// </summary>
		public DataSet getByID ( string strLSID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK," +
			"locsecK.RptFoot1K, locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K,locsecK.RptFoot6K, locsecK.RptFinFoot1K," +
			"locsecK.RptFinFoot2K, locsecK.RptFinFoot3K,locsecK.RptFinFoot4K, locsecK.RptFinFoot5K, Village.PlaceName, " +
			"Village.Talukname, Village.DistrictName, " +
			"Village.PlaceNameK,Village.TaluknameK, Village.DistrictNameK,Village.Code as statecode " +
			"FROM LocSec "+ Common.Settings.dbNoLockString + " left outer join locsecK "+ Common.Settings.dbNoLockString + " on " +
			" locsec.locsecId = locsecK.locsecid " +
			"LEFT OUTER JOIN " +
			" Village ON LocSec.VillageId = Village.villageId " +
			"WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + sqlText ( strLSID ) + "'";

			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );


		}

		/// <summary>
		/// Unlike getByID, applies no R or T filter, so it returns the row whatever those flags
		/// hold.
		/// </summary>
		public DataSet getLocSecByLocSecID ( string strLSID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSec.* FROM LocSec "+Common.Settings.dbNoLockString+" WHERE locsec.LocSecId = '" + sqlText ( strLSID ) + "'";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// condiString is appended verbatim after AND and not passed through sqlText, so the caller
		/// must supply a complete, non-empty predicate with its own quoting. Results are sorted by
		/// name.
		/// </summary>
		public DataSet getLocSecListByCondi ( string condiString ) {
			DataBase db = new DataBase ();
			DataSet ds;
			string strSql = "SELECT LocSecID ,Name,IsLoc,IsSec,Brpfix,T,DayEndDt FROM locsec "+ Common.Settings.dbNoLockString + "  " +
			"where locSec.R=0 and locSec.T=0 AND " + condiString + " ORDER BY name";
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns zonal rows with type 2 that have R = 0 and T = 0; getRegion and getKind apply
		/// the same filter to their own tables.
		/// </summary>
		public DataSet getZone () {
			DataBase db = new DataBase ();
			string strSql = "select zonal.zonalId,zonal.name from zonal "+Settings.dbNoLockString +" where t = 0 and r=0 and type = 2 ";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Region counterpart of getZone.
		/// </summary>
		public DataSet getRegion () {
			DataBase db = new DataBase ();
            string strSql = "select region.regionId,region.name from region "+Settings.dbNoLockString +" where t = 0 and r=0 and type = 2";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Kind counterpart of getZone; its ids are what getSecListbyKindId takes.
		/// </summary>
		public DataSet getKind () {
			DataBase db = new DataBase ();
            string strSql = "select lockind.lockindId,lockind.name from lockind " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2 ";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Lists sections (isSec = 1) of the given kind; LocSecID is returned twice, under its own
		/// name and as ID, along with renamed flag columns.
		/// </summary>
		public DataSet getSecListbyKindId ( string strkindId ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT locSecID,LOCSecID AS ID ,Name,isLoc as IsLocation, isHo as IsHO,isCorpOff as IsCorpOffice " +
			" FROM locSec " + Settings.dbNoLockString + " where locSec.isSec =1 and locSEc.R=0 and locSec.T=0 and LocKindid ='" + sqlText ( strkindId ) + "'";
			using (IDbConnection connection = db.GetConnection ())
				return db.ExecuteDataset ( connection, CommandType.Text, strSql );
		}

		/// <summary>
		/// Name is the left-trimmed prefix, a hyphen and the name, e.g. prefix "  01" and name Main
		/// give "01-Main". Rows are picked by AcActId '#HOAC'.
		/// </summary>
		public DataSet getHoLocations () {
			string strSql = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name As Name " +
			" FROM LocSec "+Common.Settings.dbNoLockString+" WHERE IsLoc = 1 AND AcActId ='#HOAC' AND R = 0 AND T = 0";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns only the first column of the first matching row, so if several records qualify
		/// just one id comes back. No ORDER BY fixes which one.
		/// </summary>
		public string getHoLocID () {
			string strSql = "SELECT LocSecId FROM LocSec " + Common.Settings.dbNoLockString + " WHERE IsLoc = 1 AND AcActId ='#HOAC' AND R = 0 AND T = 0";
			object locId;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				locId = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return locId.ToString ();
		}

		/// <summary>
		/// Same shape as getHoLocations, selecting AcActId '#BRDIV'.
		/// </summary>
		public DataSet getBranchLocations () {
			string strSql = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name " +
			" FROM LocSec " + Settings.dbNoLockString + " WHERE AcActId ='#BRDIV' AND R = 0 AND T = 0 AND IsLoc = 1";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// True only when a record with R = 0 and T = 0 exists and its AcActId is exactly '#HOAC';
		/// a missing row or a null column gives false.
		/// </summary>
		public bool isHeadOffice ( string locSecId ) {
			string strSql = "SELECT AcActId FROM LocSec " + Settings.dbNoLockString + " WHERE LocSecId ='" + sqlText ( locSecId ) + "' AND R = 0 AND T = 0";
			object lid;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				lid = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( lid != null && lid != DBNull.Value && lid.ToString () == "#HOAC" )
				return true;
			return false;
		}

		/// <summary>
		/// The inner join keeps only locations with a LocSecK row in the language from
		/// Settings.generalSetting.lang and LocSecK.R = 0. Extension counters (IsExtention = 1) are
		/// left out.
		/// </summary>
		public DataSet getLocationsList () {
			string strSql = "SELECT LocSec.LocSecId,LTRIM(LocSec.BrPfix) + '-' + LocSec.name AS Name, " +
								" LocSecK.NameK FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK "+Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID AND LocSecK.Lang ='" + Settings.generalSetting.lang + "'"+
								" WHERE LocSec.IsLoc = 1 and IsExtention = 0 "+
								" AND LocSec.R = 0 AND LocSec.T = 0 AND LocSecK.R = 0";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// A null filterString adds nothing. Any other value is appended verbatim after AND, so it
		/// must be a complete predicate.
		/// </summary>
		public DataSet getLocations ( string filterString ) {
			string strSql = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name " +
			" FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 and  IsExtention  = 0 AND R = 0 AND T = 0";
			if ( filterString != null ) {
				strSql += " AND " + filterString;
			}
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Core, non-extension locations only, sorted by prefix.
		/// </summary>
		public DataSet getCoreLocationsPfix () {
			string strSql = "SELECT LocSecId,BrPfix,name " +
			" FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 AND IsCore = 1 and  IsExtention  = 0 AND R = 0 AND T = 0 ORDER BY BrPfix";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns 0 when the scalar call yields null and otherwise parses the returned text as an
		/// int; no R or T filter is applied.
		/// </summary>
		public int getIsCore ( string locID ) {
			string strSql = "SELECT IsCore FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( locID ) + "'";
			object iscore;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				iscore = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return iscore == null ? 0 : int.Parse ( iscore.ToString () );
		}

		/// <summary>
		/// Returns every record with R = 0 and T = 0, locations and sections alike, named
		/// prefix-name.
		/// </summary>
		public DataSet getLocationAndSections () {
			string strSql = "SELECT LocSecId, LTRIM(BrPfix) + '-' + name As Name " +
			" FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Sections only (IsSec = 1), with the same prefix-name display column as the location
		/// lists.
		/// </summary>
		public DataSet getSections () {
			string strSql = "SELECT LocSecId,LTRIM(BRPFIX) + '-' + name AS Name " +
			" FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE IsSec = 1 AND R = 0 AND T = 0";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns SecId values from LocRight; the caller's predicate is appended verbatim after
		/// the R and T conditions.
		/// </summary>
		public DataSet getLocSecRight ( string filterCondiString ) {
			string strSql = "SELECT SecId FROM LocRight "+ Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + filterCondiString;
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}
		/// <summary>
		/// Same as getLocSecRight, reading LocView.
		/// </summary>
		public DataSet getLocSecView ( string filterCondiString ) {
			string strSql = "SELECT SecId FROM LocView "+ Common.Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND " + filterCondiString;
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Filters on R = 0 only, so a record whose T is set is still found.
		/// </summary>
		public string getNameByID ( string strLSID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSec.Name From LocSec "+ Common.Settings.dbNoLockString + " WHERE R = 0 AND locSecId ='" + sqlText ( strLSID ) + "'";
			object objName;
			using (IDbConnection connection = db.GetConnection ()) {
				objName = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objName != null ) {
				return objName.ToString ();
			}
			return string.Empty;
		}

		public DataSet getLocSecByID ( string locSecID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSecId, LTRIM(BrPfix) + '-' + Name AS Name " +
			" FROM LocSec " + Common.Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND LocSecId ='" + sqlText ( locSecID ) + "'";
			DataSet ds;
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns the prefix itself when a live record uses it, which lets a caller test whether a
		/// prefix is taken. The cast to string requires the scalar to be a string or null.
		/// </summary>
		public string getByPfix ( string Brpfix ) {
			DataBase db = new DataBase ();

			string strSql = "SELECT locSec.Brpfix from locsec " + Common.Settings.dbNoLockString + " where locsec.R=0 and locsec.T=0 " +
				" and locsec.Brpfix='" + sqlText ( Brpfix ) + "'";

			string strDocNo;
			using (IDbConnection connection = db.GetConnection ()) {
				strDocNo = (string)db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return strDocNo;
		}

		/// <summary>
		/// Uses the home location of the signed-in user from Settings as the default.
		/// </summary>
		public DataSet getEntryLocationsByUserID ( string userID ) {
			return getEntryLocationsByUserID ( userID, Settings.userInfo.homeLocId );
		}

		/// <summary>
		/// When the user's selected-entry setting is 1, the list comes from that user's own UserLS
		/// rows. Otherwise it comes from the rights granted to homeLocId in LocRight, which is the
		/// same for every user of that location. Both branches keep only locations that are not
		/// extension counters.
		/// </summary>
		public DataSet getEntryLocationsByUserID ( string userID, string homeLocId ) {
			string strSql = "SELECT ";
			UserDB uTempDb = new UserDB ();
			if ( uTempDb.getIsSelectedEntry ( userID ) == 1 ) {
				strSql += "UserLS.LocSecID AS EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name " +
					" FROM LocSec " + Settings.dbNoLockString + " INNER JOIN UserLS " + Settings.dbNoLockString + " ON LocSec.LocSecID = UserLS.LocSecId " +
					"WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLS.R = 0 AND UserLS.T = 0 " +
					"AND UserLS.AppUserID ='" + sqlText ( userID ) + "' AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0";

			}
			else {
				strSql += "LocRight.SecId As EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name " +
					"FROM LocSec " + Common.Settings.dbNoLockString + " INNER JOIN LocRight " + Common.Settings.dbNoLockString + " ON LocSec.LocSecId = LocRight.SecId " +
					"WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0  AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0 " +
					"AND LocRight.LocSecID ='" + sqlText ( homeLocId ) + "'";

			}

			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		public DataSet getEntrySectionsByUserID ( string userID ) {
			return getEntrySectionsByUserID ( userID, Settings.userInfo.homeLocId );
		}

		/// <summary>
		/// Section counterpart of getEntryLocationsByUserID, filtering on IsSec = 1 instead of
		/// IsLoc and IsExtention.
		/// </summary>
		public DataSet getEntrySectionsByUserID ( string userID, string homeLocid ) {
			string strSql = "SELECT ";
			UserDB uTempDb = new UserDB ();
			if ( uTempDb.getIsSelectedEntry ( userID ) == 1 ) {
				strSql += "UserLS.LocSecID As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name " +
				"FROM LocSec " + Settings.dbNoLockString + " INNER JOIN UserLS " + Settings.dbNoLockString + " ON LocSec.LocSecID = UserLS.LocSecId " +
				"WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLS.R = 0 AND UserLS.T = 0 " +
				"AND UserLS.AppUserID ='" + sqlText ( userID ) + "' AND LocSec.IsSec = 1";

			}
			else {
				strSql += "LocRight.SecId As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name " +
					"FROM LocSec " + Settings.dbNoLockString + "  INNER JOIN LocRight " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocRight.SecId " +
					"WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0  AND LocSec.IsSec = 1 " +
					"AND LocRight.LocSecID ='" + sqlText ( homeLocid ) + "'";

			}

			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// View counterpart, driven by getIsSelectedView and UserLSView. The fallback branch reads
		/// LocView for the home location in Settings, not for a parameter.
		/// </summary>
		public DataSet getViewLocationsByUserID ( string userID ) {
			string strSql = "SELECT ";
			UserDB uTempDb = new UserDB ();
			if ( uTempDb.getIsSelectedView ( userID ) == 1 ) {
				strSql += "UserLSView.LocSecID AS ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
				" FROM LocSec " + Settings.dbNoLockString + "  INNER JOIN UserLSView " + Settings.dbNoLockString + " ON LocSec.LocSecID = UserLSView.LocSecId " +
				"WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLSView.R = 0 AND UserLSView.T = 0 " +
				"AND UserLSView.AppUserID ='" + sqlText ( userID ) + "' AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0";

			}
			else {
				strSql += "LocView.SecId As ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
					" FROM LocSec " + Settings.dbNoLockString + "  INNER JOIN LocView " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocView.SecId " +
					"WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0  AND LocSec.IsLoc = 1 and LocSec.IsExtention = 0 " +
					"AND LocView.LocSecID ='" + Common.Settings.userInfo.homeLocId + "'";

			}

			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Section version of getViewLocationsByUserID; both branches sort by prefix.
		/// </summary>
		public DataSet getViewSectionsByUserID ( string userID ) {
			string strSql = "SELECT ";
			UserDB uTempDb = new UserDB ();
			if ( uTempDb.getIsSelectedView ( userID ) == 1 ) {
				strSql += "UserLSView.LocSecID AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
				" FROM LocSec " + Settings.dbNoLockString + "  INNER JOIN UserLSView " + Settings.dbNoLockString + " ON LocSec.LocSecID = UserLSView.LocSecId " +
				"WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLSView.R = 0 AND UserLSView.T = 0 " +
				"AND UserLSView.AppUserID ='" + sqlText ( userID ) + "' AND LocSec.IsSec = 1 order by LocSec.BrPfix ";

			}
			else {
				strSql += "LocView.SecId AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name" +
					" FROM LocSec " + Settings.dbNoLockString + "  INNER JOIN LocView " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocView.SecId " +
					"WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0  AND LocSec.IsSec = 1 " +
					"AND LocView.LocSecID ='" + Common.Settings.userInfo.homeLocId + "'  order by LocSec.BrPfix ";

			}

			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Returns the column's text through ToString with no R or T filter, so the date format
		/// follows the returned value's default conversion.
		/// </summary>
		public string getBookBeginingDateByLocID ( string locID ) {
			string strSql = "SELECT  BookBeginDT FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='"+sqlText ( locID )+"'";
			object objBookdt;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objBookdt = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return objBookdt.ToString ();
		}

		/// <summary>
		/// Same lookup as getBookBeginingDateByLocID, reading YearStartDt; getYearEndDate reads
		/// YearEndDt.
		/// </summary>
		public string getYearStartDate ( string locID ) {
			string strSql = "SELECT  YearStartDt FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( locID ) + "'";
			object objBookdt;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objBookdt = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return objBookdt.ToString ();
		}

		public string getYearEndDate ( string locID ) {
			string strSql = "SELECT  YearEndDt FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( locID ) + "'";
			object objdate;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objdate = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return objdate.ToString ();
		}

		public string getDayBeginDate ( string locID ) {
			string strSql = "SELECT DayBeginDt FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( locID ) + "'";
			object objdate;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objdate = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			// Unlike the year dates, a null or DBNull result becomes an empty string here.
			if ( objdate != null && objdate != DBNull.Value ) {
				return objdate.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Same handling as getDayBeginDate for DayEndDt.
		/// </summary>
		public string getDayEndDt ( string locID ) {
			string strSql = "SELECT DayEndDt FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( locID ) + "'";
			object objdate;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objdate = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objdate != null && objdate != DBNull.Value ) {
				return objdate.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns 1 when a matching right exists and 0 otherwise. With a selected-entry setting of
		/// 1 it checks the user's own UserLS rows. Otherwise it checks LocRight for the current
		/// location in Settings.locationInfo, not the user's home location.
		/// </summary>
		public int isEntryLocSecRight ( string strUserID, string strLocSecID ) {
			string strSql = "SELECT ";

			UserDB uTempDb = new UserDB ();
			if ( uTempDb.getIsSelectedEntry ( strUserID ) == 1 ) {
				strSql += " UserLS.LocSecID FROM UserLS "+ Common.Settings.dbNoLockString + " WHERE UserLS.R = 0 AND UserLS.T = 0 AND " +
					" UserLS.AppUserID ='" + sqlText ( strUserID ) + "' AND UserLS.LocSecID ='" + sqlText ( strLocSecID ) + "'";

			}
			else {
				strSql += " LocSecId FROM LocRight "+ Common.Settings.dbNoLockString + " WHERE  (R = 0) AND (T = 0) AND " +
					" LocRight.SecId ='" + sqlText ( strLocSecID ) + "' AND LocRight.LocSecId ='" + Common.Settings.locationInfo.locationID + "'"; ;
			}
			DataBase db = new DataBase ();
			object mID;
			using (IDbConnection connection = db.GetConnection ()) {
				mID = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( mID != null && mID != DBNull.Value ) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Location prefixes for pick lists, excluding extension counters, sorted by prefix;
		/// getSecPfixList is the section version.
		/// </summary>
		public DataSet getLocPfixList () {
			string strSql = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name " +
			" FROM LocSec " + Common.Settings.dbNoLockString + " WHERE  R= 0 AND T = 0 AND IsLoc = 1 and LocSec.IsExtention = 0 " +
			" ORDER BY BrPfix";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		public DataSet getSecPfixList () {
			string strSql = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name " +
			" FROM LocSec " + Settings.dbNoLockString + " WHERE  R= 0 AND T = 0 AND IsSec = 1 " +
			" ORDER BY BrPfix";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Looks up the begin date of an account at a location among rows with R = 0; returns an
		/// empty string when no row exists or the value is null.
		/// </summary>
		public string getLocAcBeginDtByAcMastIdandLocId ( string strAcMastId, string strLocID ) {
			string strSql = "SELECT Dt FROM LocAcBegin "+ Common.Settings.dbNoLockString + " WHERE LocSecID ='" + sqlText ( strLocID ) + "' and AcMastID = '" + sqlText ( strAcMastId ) + "' and R=0";
			object objDt;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				objDt = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objDt != null && objDt != DBNull.Value ) {
				return objDt.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Same pattern as getNameByID, reading MailName.
		/// </summary>
		public string getMailNameByID ( string strLSID ) {
			DataBase db = new DataBase ();
			string strSql = "SELECT LocSec.MailName From LocSec "+ Common.Settings.dbNoLockString + " WHERE R = 0 AND locSecId ='" + sqlText ( strLSID ) + "'";
			object objMailName;
			using (IDbConnection connection = db.GetConnection ()) {
				objMailName = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			if ( objMailName != null ) {
				return objMailName.ToString ();
			}
			return string.Empty;
		}

		/// <summary>
		/// Unlike getLocations, returns extension counters as well as ordinary locations.
		/// </summary>
		public DataSet getLocationsIncludeExtentionCounter () {
			string strSql = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name " +
							" FROM LocSec " + Common.Settings.dbNoLockString + " WHERE ( IsLoc = 1 OR "+
							" IsExtention = 1 )AND R = 0 AND T = 0";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Parses the IsOnline value as an int, with no R or T filter.
		/// </summary>
		public int getIsOnline ( string locID ) {
			string strSql = "SELECT IsOnline FROM LocSec "+ Common.Settings.dbNoLockString + " WHERE LocSecId ='" + sqlText ( locID ) + "'";
			object csonline;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				csonline = db.ExecuteScalar ( connection, CommandType.Text, strSql );
			}
			return int.Parse ( csonline.ToString () );

		}

		/// <summary>
		/// The filter is appended only when it is neither null nor empty; returns the id and book
		/// begin date of each location.
		/// </summary>
		public DataSet getAllLocations ( string filterString ) {
			string strSql = "select LocSecId, BookBeginDT from LocSec " + Common.Settings.dbNoLockString + " where LocSec.IsLoc = 1 and IsExtention = 0 AND LocSec.R = 0 AND LocSec.T = 0";
			if ( filterString != null && filterString != string.Empty ) {
				strSql += " AND " + filterString;
			}
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

		/// <summary>
		/// Detail of one record with village names; isnull turns a missing village name into an
		/// empty string. No R or T filter and no dbNoLockString are applied here.
		/// </summary>
		public DataSet getLocationDetail( string strLocSecID)
		{
			string strSql = "Select  Name, MailName,BrPfix,MobileNo,Email,IsHO,MobileNo,PhoneCode,PhoneNo,DoorNo,Add1, Add2,Add3,Post,Pincode,BookBeginDt,ShortName, isnull(DistrictName,'') as DistrictName,isnull(StateName,'') as StateName,isnull(TalukName,'') as TalukName  "+
                            "from locsec  left join village on locsec.villageid =  village.villageid " +
							"where locsecid = '"+sqlText ( strLocSecID )+"'";
			DataSet ds;
			DataBase db = new DataBase ();
			using (IDbConnection connection = db.GetConnection ()) {
				ds = db.ExecuteDataset ( connection, CommandType.Text, strSql );
			}
			return ds;
		}

        /// <summary>
        /// Returns the GST number, or an empty string when the row is missing or the column is
        /// null.
        /// </summary>
        public string getGSTNo(string locID)
        {
            string strSql = "SELECT GSTNo FROM LocSec " + Common.Settings.dbNoLockString + " WHERE LocSecId ='" + sqlText(locID) + "'";
            object objGSTNo;
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                objGSTNo = db.ExecuteScalar(connection, CommandType.Text, strSql);
            }
            if (objGSTNo != null && objGSTNo != DBNull.Value)
            {
                return objGSTNo.ToString();
            }
            return string.Empty;
        }
    }
}
