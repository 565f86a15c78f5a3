/*
 * Reads and writes rows of the Allmast table and its companion AllList table through the DataBase
 * helper. Writes go through post. On an add, post stamps a new TNo. It then checks that the name
 * is unique within its EntityID inside a ReadCommitted transaction, and rebuilds the AllList rows
 * that link the record to each ancestor in its AllParentId chain. Last, it saves both datasets on
 * that transaction and commits. Most other public methods build one SELECT string, run it on a
 * connection held in a using block, and return either a DataSet or a single value as a string,
 * with string.Empty when no row comes back. ID arguments are quote-doubled by escapeSql, while
 * condition, filter and list arguments are appended to the SQL as given, so callers must pass
 * those as finished SQL fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Common;
namespace DataAccess
{
    #region AllmastDB Class
	/// <summary>
	/// Holds no instance fields, so one instance can be shared by any number of callers. Methods
	/// that take no DataBase or transaction argument make their own DataBase for each call.
	/// </summary>
	public class AllmastDB
	{
		public AllmastDB()
		{}  
		#region Function To Modify  
		/// <summary>
		/// Passes string.Empty as the connection string, so the parameterless DataBase is used. Any
		/// exception is rethrown as a DALException whose message has " [Updatefailure]" appended,
		/// with the original exception and the dataset attached.
		/// </summary>
		public bool post(AllmastDS ds,Common.EntryEnum entry)
		{
            try
            {
                return post(ds, entry, string.Empty);
            }
            catch (System.Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]",ex,ds);
            }
            	
		
		}
        /// <summary>
        /// Saves one AllMast record together with its AllList ancestor rows, all on one
        /// transaction. The AllMast and LogMast tables of ds must each hold a row 0, because row 0
        /// is the only one read for the name check, the AllList rebuild and the log text. Returns
        /// true once the commit succeeds. Every failure is thrown, never returned as false.
        /// </summary>
        public bool post(AllmastDS ds, Common.EntryEnum entry,string strConn)
        {
            // A null or empty strConn picks the parameterless DataBase. Any other value is used
            // with the default provider name.
            DataBase db = string.IsNullOrEmpty(strConn) ? new DataBase() : new DataBase(DataBase.getDefaultProviderName(), strConn);
            // Declared outside the try block so that finally can dispose it. It stays null when a
            // failure happens before BeginTransaction.
            IDbTransaction transaction=null;
            using (IDbConnection con = db.GetConnection())
            {
                try
                {
                    // Collects the AllList rows to delete and to insert, so that a single
                    // UpdateDataset call later writes all of them.
                    AllListDS allListDS = new AllListDS();
                    // Runs before the AllList rows are built, so the new TNo is the value that
                    // prepareAllList copies into every AllList row.
                    if (entry == EntryEnum.Add)
                        replanceTranNo(ds);
                    // Runs before the transaction is opened, so this step is not part of it.
                    db.prepareDsForUpdation(ds, ds.AllMast.TableName, entry);
                    transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Runs inside the transaction, so the lookup sees the transaction's own view.
                    // Throwing here skips every write, and the transaction is only disposed, never
                    // committed.
                    if (validateDuplicateName(ds.AllMast.Rows[0], entry, transaction, db) == false)
                        throw new Exception("DUPLICATE NAME");
                    db.TrackUpdate(ds, entry, transaction, ds.AllMast.TableName, "AllMastId");
                    // Add builds fresh ancestor rows. Edit loads the stored rows for deletion and
                    // then appends the new chain. Delete only removes rows. Any other entry value
                    // leaves allListDS empty.
                    switch (entry)
                    {                
                        case EntryEnum.Add:
                            prepareAllList(ds.AllMast, allListDS);
                            break;
                        case EntryEnum.Edit:
                            // Both calls fill the same AllList table, so the deleted old rows and
                            // the newly added chain rows go out together in the one UpdateDataset
                            // call below. The stored rows are read on a separate connection, not
                            // on the transaction.
                            deleteAllList(ds.AllMast.Rows[0]["AllmastId"].ToString(), allListDS);
                            prepareAllList(ds.AllMast, allListDS);
                            break;
                        case EntryEnum.Delete:
                            deleteAllList(ds.AllMast.Rows[0]["AllmastId"].ToString(), allListDS);
                            break;
                    }
                    // Copies the record's Name into LogDesc of LogMast row 0. A LogMast table with
                    // no rows makes this throw, before anything has been written.
                    ds.LogMast.Rows[0]["LogDesc"] = ds.AllMast.Rows[0]["Name"];
                    // post never calls prepareDsForUpdation on allListDS itself. It only sets this
                    // named entry in the dataset's ExtendedProperties before handing it to
                    // UpdateDataset.
                    allListDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                    // AllList is written before AllMast, keyed on the AllListId column, and both
                    // writes use the same transaction.
                    db.UpdateDataset(allListDS, entry, transaction, allListDS.AllList.TableName, allListDS.AllList.AllListIdColumn.ColumnName);
                    db.UpdateDataset(ds, entry, transaction, ds.AllMast.TableName, ds.AllMast.AllMastIdColumn.ColumnName);
                    db.UpdateDataForHO(ds, entry, transaction, ds.AllMast.TableName, ds.AllMast.AllMastIdColumn.ColumnName);
                    // Reached only after all three updates return without throwing, so a failure
                    // in any of them leaves the transaction uncommitted.
                    transaction.Commit();                   
                    return true;                   
                }
                catch (Exception ex)
                {
                    // Sends the failure to the caller unchanged. Only the two-argument overload
                    // wraps it in a DALException.
                    throw ex;
                }
                finally
                {
                    // Runs whether or not Commit was reached. The null check covers failures that
                    // occur before BeginTransaction.
                    if (transaction != null)
                        transaction.Dispose();
                }
            }
        }
		#endregion
		#region Function To Fill Dataset
		/// <summary>
		/// Uses the default DataBase because the connection string is empty.
		/// </summary>
		public void fillByID(AllmastDS ds,string allMastId)
		{   
          fillByID(ds, allMastId, string.Empty);
		}
        /// <summary>
        /// Same connection-string rule as post: null or empty selects the parameterless DataBase.
        /// </summary>
        public void fillByID(AllmastDS ds, string allMastId, string strConn)
        {
            DataBase db = null;
            if ((strConn != null) && (strConn != string.Empty))
            {
                db = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                db = new DataBase();
            }

            using (IDbConnection con = db.GetConnection())
            {
                // Loads into ds the rows whose Allmastid column matches allMastId, using the
                // connection opened just above.
                db.FillDatasetByID(ds, con, "Allmastid", allMastId);
            }
        }
		#endregion
		#region Function To Fill Datatable
        /// <summary>
        /// Adds one AllList row per ancestor of the record in row 0 of allmastTbl. Rows are
        /// numbered by SlNo, starting at 1 for the direct parent. Example: record A has AllParentId
        /// P1, P1 has parent P2, and P2 has an empty parent. That gives row (P1, SlNo 1), then
        /// getParentById(P1) gives P2 and row (P2, SlNo 2), then getParentById(P2) gives "" and the
        /// loop stops. Every row copies AllMastId, TNO, LocId and Edt from the record.
        /// </summary>
        public void prepareAllList(DataTable allmastTbl, AllListDS allListDS)
        {
           DataRow alllistTblRow= null;
           DataRow alllistTblRow1 = null;
           string tmpAllMastId;
           string tmpAllParentId;
           // SlNo counter, which grows by one for each level further up the parent chain.
           int i = 1;
           DateTime dTmpEdt;

           AllListDS.AllListDataTable tmpAllListTbl = allListDS.AllList;

           alllistTblRow = tmpAllListTbl.NewRow();
           // Parsed from the string form of edt. An empty or null edt turns into "", which
           // DateTime.Parse rejects with a FormatException.
           dTmpEdt =DateTime.Parse(allmastTbl.Rows[0]["edt"].ToString());
           // Supplies a new AllListId for each row through NewPrimaryId("AllList").
           ControlDB  ctlDb = new ControlDB();
            alllistTblRow["AllListId"] = ctlDb.NewPrimaryId("AllList");
            // The first row takes the direct parent straight from the record in the dataset,
            // without a database lookup.
            alllistTblRow["AllparentId"] = allmastTbl.Rows[0]["AllParentId"];
            alllistTblRow["AllMastId"] = allmastTbl.Rows[0]["AllmastId"];
            alllistTblRow["SlNo"] = i;
            alllistTblRow["T"] = 0;
            alllistTblRow["R"] = 0;
            alllistTblRow["Edt"] = dTmpEdt;
            alllistTblRow["TNO"] = allmastTbl.Rows[0]["TNO"];
            alllistTblRow["LocId"] = allmastTbl.Rows[0]["LocId"];
            tmpAllListTbl.Rows.Add(alllistTblRow);

            // Ancestors above the direct parent are read from stored Allmast rows, not from the
            // dataset. Each lookup opens its own connection and does not use post's transaction.
            tmpAllParentId = getParentById(allmastTbl.Rows[0]["AllParentId"].ToString());
            tmpAllMastId = allmastTbl.Rows[0]["AllmastId"].ToString();

            // Stops when a lookup returns an empty string: no matching row with R = 0, or an empty
            // or null AllParentId. The parent links must end somewhere, or this loop never sees an
            // empty string.
            while (tmpAllParentId!= string.Empty)
            {
                ++i;
                alllistTblRow1 = tmpAllListTbl.NewRow();
                alllistTblRow1["AllListId"] = ctlDb.NewPrimaryId("AllList");
                alllistTblRow1["AllparentId"] = tmpAllParentId;
                alllistTblRow1["AllMastId"] = tmpAllMastId;
                alllistTblRow1["SlNo"] = i;
                alllistTblRow1["R"] = 0;
                alllistTblRow1["T"] = 0;
                alllistTblRow1["Edt"] = dTmpEdt;
                alllistTblRow1["LocId"] = allmastTbl.Rows[0]["LocId"];
                alllistTblRow1["TNO"] = allmastTbl.Rows[0]["TNO"];
                tmpAllListTbl.Rows.Add(alllistTblRow1);
                // Moves one level up the chain, ready for the next pass of the loop.
                tmpAllParentId = getParentById(tmpAllParentId);  
            }
        }
		#endregion
		#region Function To Delete D
		/// <summary>
		/// Uses the default DataBase because the connection string is empty.
		/// </summary>
		private void deleteAllList(string allmastId, AllListDS allListDS)
		{
            deleteAllList(allmastId, allListDS, string.Empty);
		}
        /// <summary>
        /// Loads the stored AllList rows for allmastId into allListDS, then hands that table to
        /// TableHelper.deleteRows. This puts them in the same table that post later sends to
        /// UpdateDataset.
        /// </summary>
        private void deleteAllList(string allmastId, AllListDS allListDS,string strConn)
        {
            DataBase db = null;
            if ((strConn != null) && (strConn != string.Empty))
            {
                db = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                db = new DataBase();
            }
            using (IDbConnection con = db.GetConnection())
            {
                db.FillDatasetByID(allListDS, con, "AllMastId", allmastId);
                SmUtils.TableHelper.deleteRows(allListDS.AllList);
            }
        }
        /// <summary>
        /// Overwrites TNo on AllMast row 0 with the value from TranDB.getTranNo. Only post's Add
        /// path calls it.
        /// </summary>
        private void replanceTranNo(AllmastDS ds)
        {
            string tranno = TranDB.getTranNo();            
            ds.AllMast.Rows[0]["TNo"] = tranno;
          
        }
        /// <summary>
        /// Returns false when another stored record already has the same Name under the same
        /// EntityID. An empty Name always passes. On Add, any match fails. On Edit or Delete, a
        /// match fails only when it belongs to a different AllMastId. Example: editing X1 named
        /// "Cash" passes when the lookup returns X1 and fails when it returns X2. The lookup does
        /// not filter on R, so every stored row counts.
        /// </summary>
        public bool validateDuplicateName(DataRow myAllMastRow, Common.EntryEnum entry,IDbTransaction tran, DataBase dataBase)
		{
			bool isValid = true;
            if (myAllMastRow["Name"].ToString()!= string.Empty )
            {
                // Runs on the caller's DataBase and transaction rather than opening a new
                // connection.
                string tmpAllmastid = getByName(myAllMastRow["Name"].ToString(), myAllMastRow["EntityID"].ToString(),tran,dataBase);
               // Treats both null (no row found) and an empty string as no match.
               if (tmpAllmastid != null && tmpAllmastid!=string.Empty)
                {
                    if (entry == Common.EntryEnum.Add)
                        isValid = false;   
                    else if (tmpAllmastid != myAllMastRow["AllMastId"].ToString())
                        isValid = false;                   
                }
            }
            return isValid;
		}
		#endregion
		#region Function To Post Dataset
		/// <summary>
		/// Prepares ds with prepareDsForUpdationWithoutEDT and opens a transaction. Only the Edit
		/// entry writes anything. Every other entry value commits an empty transaction and still
		/// returns true. Any exception comes back as a DALException with the message "Updataion
		/// failure" and the dataset attached.
		/// </summary>
		public bool postOrder(DataSet ds, Common.EntryEnum entry)
		{    
				try
				{
					DataBase  db = new DataBase ();
                    db.prepareDsForUpdationWithoutEDT(ds);
                    using (IDbConnection con = db.GetConnection())
                    {
                        IDbTransaction transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                        if (entry == Common.EntryEnum.Edit)
                        {
                            db.UpdateDataset(ds, entry, transaction);
                            db.UpdateDataForHO(ds, entry, transaction, string.Empty, " ");
                        }
                        transaction.Commit();
                    }
					return true;
				}
				catch(Exception ex)
				{
					throw new DALException ("Updataion failure",ex,ds);
				}
		}
		#endregion
		#region Function to get parentId

		
		/// <summary>
		/// Returns the AllParentId of the record whose R is 0, or string.Empty when no such row
		/// exists. A null column value also gives "", because DBNull.ToString returns an empty
		/// string, and this is what ends prepareAllList's loop.
		/// </summary>
		public string getParentById(string allmastID)
		{
			DataBase db = new DataBase();
			string dSQLString = "SELECT Allmast.AllParentId FROM Allmast " + Common.Settings.dbNoLockString +  " where Allmast.R=0 AND Allmast.AllMastId='" + escapeSql(allmastID) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                object tmpObject = db.ExecuteScalar(con, CommandType.Text, dSQLString);
                if (tmpObject != null)
                    return tmpObject.ToString();
            }
			return string.Empty;		
		}
		#endregion
		#region Function to get AllmastDataset
		/// <summary>
		/// Returns every column. Unlike most lookups here, it has no R filter, so the row is
		/// returned whatever its R value.
		/// </summary>
		public DataSet getByID(string allMastID)
		{
			DataBase db = new DataBase();
			string dSQLString= "SELECT Allmast.* from Allmast " + Common.Settings.dbNoLockString + " where Allmast.AllMastId ='" + escapeSql(allMastID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
			return tmpDataSet; 
		}
		#endregion
		#region Function to get ActId
		/// <summary>
		/// Returns AllActId for a record with R = 0, or string.Empty when none matches.
		/// </summary>
		public string getActIdByID(string allmastID)
		{
			DataBase db = new DataBase();
			string dSQLString = "SELECT Allmast.AllActId FROM Allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.AllMastId ='" + escapeSql(allmastID) +"'";
            using (IDbConnection con = db.GetConnection())
            {
                object tmpObject = db.ExecuteScalar(con, CommandType.Text, dSQLString);
                if (tmpObject != null)
                    return tmpObject.ToString();
            }
			return string.Empty;

		}
		#endregion
		#region Function to get AllmastID
        /// <summary>
        /// Returns the AllMastId of a row with this Name and EntityID, or null when none matches.
        /// It uses the caller's transaction, so rows written earlier in the same transaction are
        /// visible to it.
        /// </summary>
        private string getByName(string name,string entityID,IDbTransaction tran,DataBase dataBase)
		{
			string dSQLString = "SELECT Allmast.AllMastId from Allmast " + Common.Settings.dbNoLockString + " where Allmast.Name='" + escapeSql(name) + "' AND Allmast.EntityID ='" +  escapeSql(entityID)+ "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, dSQLString);
		}
        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted SQL literal. Example:
        /// O'Neil becomes O''Neil. A null value stays null and concatenates as an empty string, so
        /// the query then compares against ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }
		#endregion        
		#region Function to get datatable
		/// <summary>
		/// Returns AllMastId and Name of the direct children of parentId that have T and R both 0,
		/// ordered by name.
		/// </summary>
		public DataSet getByParentID(string parentId)
		{
			DataBase db = new DataBase();
			string dSQLString = "SELECT AllMast.AllMastId,AllMast.Name   FROM AllMast " + Common.Settings.dbNoLockString + "  WHERE Allmast.T=0 and Allmast.R=0 and  Allmast.AllParentId = '" + escapeSql(parentId) + "' order by name";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
 		}
		#endregion
		#region Function to get datatable
		/// <summary>
		/// Reads AllList, not Allmast.AllParentId. Because prepareAllList writes one row per
		/// ancestor, this returns every record below parentId at any depth. Example: for A→P1→P2,
		/// asking for P2 returns both P1 and A. Only AllList rows with R and T both 0 are used.
		/// </summary>
		public DataSet getAllListByParentID(string parentId)
		{
			DataBase db = new DataBase();
			string dSQLString = "SELECT AllList.AllMastId,AllMast.Name FROM AllList " + Common.Settings.dbNoLockString + " INNER JOIN AllMast " + Common.Settings.dbNoLockString + "  ON AllList.AllMastId = AllMast.AllMastId WHERE AllList.R=0 and AllList.T=0 and dbo.AllList.AllParentId = '" + escapeSql(parentId) + "' ";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }
		#endregion 
		#region Function to get NoMASTId
		/// <summary>
		/// Returns NoMastId for a record with R = 0, or string.Empty when none matches.
		/// </summary>
		public string getNoID(string allMastID)
		{
			DataBase db = new DataBase();
			string dSQLString =" SELECT Allmast.NoMastId FROM allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.AllmastId='" + escapeSql(allMastID) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                object tmpObject = db.ExecuteScalar(con, CommandType.Text, dSQLString);
                if (tmpObject != null)
                    return tmpObject.ToString();
            }
			return string.Empty;
			
		}
		#endregion 
		#region Function to get NomastId AND SecId
		/// <summary>
		/// Returns a DataSet because two columns are read from the matching row.
		/// </summary>
		public DataSet getNoIDSecID(string allMastID)
		{
			DataBase db = new DataBase();
			string dSQLString =" SELECT Allmast.NoMastId,Allmast.SecId FROM allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.AllmastId='" + escapeSql(allMastID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
		}
        
		#endregion
		#region Function to get Entity Property
		/// <summary>
		/// Returns the parent, AllActId, AllSuperId, EntityId and NoMastId columns of one record
		/// with R = 0.
		/// </summary>
		public DataSet getentityproperty(string allmastID)
		{
			DataBase db = new DataBase();
			string dSQLString ="SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId,AllMast.EntityId, AllMast.NoMastId FROM AllMast " + Common.Settings.dbNoLockString + "  WHERE (R = 0) AND AllMast.AllMastId='" + escapeSql(allmastID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);

            }
            return tmpDataSet; 
		}
		#endregion
		#region Function to get GodCategory
		/// <summary>
		/// Returns the Type 2 children, with T and R both 0, of the given parent ID.
		/// </summary>
		public DataSet getGodCategory(string allMastID)
		{
			DataBase db = new DataBase();

 			string dSQLString =" SELECT Allmast.Allmastid,Allmast.name FROM allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T=0 and type=2 and Allmast.AllparentId='" + escapeSql(allMastID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet; 
		}
		#endregion
        #region Function to get Name
        /// <summary>
        /// Returns Name for a record with R = 0, or string.Empty when none matches.
        /// </summary>
        public string getNameByID(string allMastID)
        {
            DataBase db = new DataBase();
            string dSQLString = "SELECT Allmast.Name from Allmast " + Common.Settings.dbNoLockString + " where Allmast.R=0 and Allmast.AllMastId='" + escapeSql(allMastID) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                object tmpObject = db.ExecuteScalar(con, CommandType.Text, dSQLString);
                if (tmpObject != null)
                    return tmpObject.ToString();
            }
            return string.Empty;
        }
        #endregion
		#region Function to get NameID Pair
		/// <summary>
		/// The overloads chain to the three-argument form, defaulting T to 0 and the connection
		/// string to string.Empty.
		/// </summary>
		public DataSet getByEntityID(string entityID)
		{
           return getByEntityID(entityID, string.Empty);
		}
        public DataSet getByEntityID(string entityID,string strConn)
        {
            return getByEntityID(entityID, 0, strConn);
        }
		/// <summary>
		/// T is an int concatenated straight into the SQL. Null or empty strConn selects the
		/// parameterless DataBase.
		/// </summary>
		public DataSet getByEntityID(string entityID,int T,string strConn)
		{
            DataBase db = null;
            string dSQLString= " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T=" + T +" AND Allmast.Type = 2 AND Allmast.EntityId ='" +  escapeSql(entityID) +  "' Order By allmast.Name";
            if ((strConn != null) && (strConn != string.Empty))
            {
                db = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                db = new DataBase();
            }
            
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
 
         }
        /// <summary>
        /// The LEFT OUTER JOIN keeps records that have no matching Locsec row. For those records,
        /// brname comes back as null.
        /// </summary>
        public DataSet getByEntityIDWithLoc(string entityID)
        {
            string dSQLString =" SELECT Allmast.AllMastId,Allmast.Name,locsec.name as brname from Allmast " 
				                    + Common.Settings.dbNoLockString +" LEFT OUTER JOIN Locsec ON Allmast.phid = Locsec.locsecid "
                                    + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND Allmast.EntityId ='" 
								    +  escapeSql(entityID) +  "' Order By allmast.Name";
			DataBase db = new DataBase();
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }
		#endregion
		#region Function to get VcType
		/// <summary>
		/// strCondi is appended after AND exactly as given. It must be a complete SQL boolean
		/// expression over Allmast, such as Allmast.EntityId='E1'. An empty strCondi leaves a
		/// dangling AND, and the statement fails.
		/// </summary>
		public DataSet getVcTypeByCondi(string strCondi)
		{
			DataBase db = new DataBase();
            string strSQL =" SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId from Allmast " 
                                + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND " 
								+ strCondi + " Order By allmast.Name ";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
 		}
		/// <summary>
		/// The inner join keeps only records that have a billtypeset row. A record then passes if
		/// IsSelectedRight is 0, or if a BillRight row with R = 0 matches both the location (or the
		/// literal '#ALL') and the section (or '#ALL'). strCondi is appended unescaped after that,
		/// so it must be a finished SQL expression.
		/// </summary>
		public DataSet getRightVcTypeListByCondi(string strCondi,string strLocID, string strSecID)
		{
			DataBase db = new DataBase();
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId"
                                +	" from Allmast " +  Common.Settings.dbNoLockString 
                                +	" inner join billtypeset on allmast.allmastid = billtypeset.AllmastID "
                                +   " where  (billtypeset.IsSelectedRight=0 or allmast.AllMastId in ( Select AllmastId from BillRight where ("
                                +   "  BillRight.BillLocId = '#ALL' or Billright.BillLocId = '" + escapeSql(strLocID) + "')  and ("
                                +   "  BillRight.BillSecId = '#ALL' or Billright.BillSecId = '" + escapeSql(strSecID) + "') and BillRight .r =0"
                                +   ")) "
                                +	" and Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2"
                                +   "AND " + strCondi + " Order By allmast.Name ";

            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
 		}
		#endregion
		#region Function to get LedgerPage and StockValueMethod
		/// <summary>
		/// Same filter shape as getVcTypeByCondi, but returns only AllMastId and Name. strCondi
		/// must be a finished SQL expression.
		/// </summary>
		public DataSet getPriceListAndStockValueMethod(string strCondi)
		{
			DataBase db = new DataBase();
            string  strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString 
                                + " WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND " 
								+ strCondi + " Order By allmast.Name";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);

            }
            return tmpDataSet;

		}
		#endregion
		#region getListByCondi
		/// <summary>
		/// Applies no T filter and returns the T column instead, so callers get rows with any T
		/// value. condition is appended as given.
		/// </summary>
		public DataSet getListByCondi(string condition)
		{
			DataBase db = new DataBase();
			string strSQL= " SELECT Allmast.AllMastId,Allmast.Name ,Allmast.T from Allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.Type = 2 AND " + condition + " ORDER BY Allmast.Name";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
			
		}
		#endregion
		#region Function to get ditaset by AllGrpCode
		/// <summary>
		/// intType is concatenated as a number. AllGrpCode is escaped and compared as a literal.
		/// </summary>
		public DataSet getByAllGrpCode(string strAllGrpCode,int intType)
		{
			DataBase db = new DataBase();
			string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString + " WHERE Allmast.R=0 AND Allmast.Type = " + intType + " AND AllGrpCode ='" + escapeSql(strAllGrpCode) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
		}
		#endregion
		#region Function to get Dataset
		/// <summary>
		/// Like getVcTypeByCondi but with no T filter, returning the T column. dCondi is appended
		/// as given.
		/// </summary>
		public DataSet getByCondi(string dCondi)
		{
			DataBase db = new DataBase();
			string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.Pfix,Allmast.AllparentId, allmast.NomastId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId,Allmast.T FROM  AllMast "
                                + Common.Settings.dbNoLockString 
								+" WHERE  Allmast.R=0 and Allmast.type = 2  AND " 
								+ dCondi + " Order By allmast.Name";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

		}
        #endregion
        #region Function to get Dataset By EntityID
        /// <summary>
        /// Returns the Type 2 records with T and R both 0 for one EntityId, ordered by name.
        /// </summary>
        public DataSet getListByEntityID(string entityID)
        {
            DataBase db = new DataBase();
            string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.AllparentId,Allmast.AllActId, Allmast.AllSuperId,Allmast.EntityId FROM  AllMast " 
                                + Common.Settings.dbNoLockString 
								+ " WHERE  Allmast.R=0 and Allmast.T=0 and Allmast.type = 2 AND Allmast.EntityId ='"
								+ escapeSql(entityID) + "'  ORDER BY ALLMAST.NAME";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;


        }
        #endregion
		#region Function to get Group
		/// <summary>
		/// Returns the Type 1 records, with T and R both 0, for one EntityId. The result is
		/// unordered.
		/// </summary>
		public DataSet getGrpListByEntityID(string entityID)
		{
			DataBase db = new DataBase();
			string strSQL = "SELECT Allmast.AllMastId, Allmast.Name FROM  AllMast " + Common.Settings.dbNoLockString +
								"WHERE  Allmast.R=0 and Allmast.T=0 and Allmast.type = 1 AND Allmast.EntityId ='" + escapeSql(entityID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;


		}
		#endregion
		#region Function to get EntityList
		/// <summary>
		/// Returns Entity rows of the given EntityType whose SoftwareIdList contains the current
		/// softwareId followed by a comma, or is null or empty. Example: a list of S1,S2, matches
		/// '%S1,%'.
		/// </summary>
		public DataSet getEntityList(int genForm)
		{
			DataBase db = new DataBase();
            string strSQL = "SELECT Entity.* FROM Entity " + Common.Settings.dbNoLockString + " Where Entity.EntityType ="
                                                + genForm;
                strSQL = strSQL + " AND (SoftwareIdList LIKE '%"+ Common.Settings.softwareInfo.softwareId +",%' OR SoftwareIdList IS NULL OR SoftwareIdList = '') Order By Name ";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

 		}
        /// <summary>
        /// Same SoftwareIdList rule as getEntityList, but the caller's filterString stands in for
        /// the EntityType test and is appended as given.
        /// </summary>
        public DataSet getEntityListByCondi(string filterString)
        {
            DataBase db = new DataBase();
            string strSQL = "SELECT Entity.* FROM Entity " + Common.Settings.dbNoLockString + " Where " + filterString ;
            strSQL = strSQL + " AND (SoftwareIdList LIKE '%" + Common.Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL OR SoftwareIdList = '') Order By Name ";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

        }
		#endregion
		#region Function to get DataSet
		/// <summary>
		/// Returns every AllAct row with R and T both 0.
		/// </summary>
		public DataSet getActList()
		{
			DataBase db = new DataBase();
			string strSQL = " SELECT AllAct.AllActId, AllAct.Name FROM AllAct " + Common.Settings.dbNoLockString +
				" WHERE AllAct.R=0 and AllAct.T=0 ";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

		}
		/// <summary>
		/// Same as getActList, limited to one EntityId.
		/// </summary>
		public DataSet getActListByEntityId(string EntityId)
		{
			DataBase db = new DataBase();
			string strSQL = " SELECT AllAct.AllActId, AllAct.Name FROM AllAct " + Common.Settings.dbNoLockString +  
				" WHERE AllAct.R=0 and AllAct.T=0 and EntityId = '" + escapeSql(EntityId) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

		}

		/// <summary>
		/// Returns the Allmast records, with T and R both 0, that point to the given AllActId.
		/// </summary>
		public DataSet getByActID(string allActID)
		{
			DataBase db = new DataBase();
			string strSQL = " SELECT AllMast.AllMastId, AllMast.Name FROM AllMast " + Common.Settings.dbNoLockString + " WHERE AllMast.R=0 and AllMast.T=0 and AllMast.AllActId = '" +
						escapeSql(allActID) + "'";

            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
		}
		#endregion
		#region Village Details
		/// <summary>
		/// Returns the place, taluk, district and state names for one village with r and t both 0.
		/// </summary>
		public DataSet getByVillageID(string VillageID)
		{
			DataBase db = new DataBase();
			string strSQL = " select villageid,PlaceName,talukname,districtname,statename from village " + Common.Settings.dbNoLockString + "  where r=0 and t=0 " + 
				" and  villageid= '" + escapeSql(VillageID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
		}
		#endregion
        #region Function to get Dataset
        /// <summary>
        /// allmastId is placed unescaped between the quotes of in('...'). The caller can therefore
        /// pass several IDs as A','B to get in('A','B').
        /// </summary>
        public DataSet getByAllmastID(string allmastId)
        {
            DataBase db = new DataBase();
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " 
                                + Common.Settings.dbNoLockString 
								+ " WHERE Allmast.R=0 and Allmast.T= 0  AND Allmast.Type = 2 AND Allmast.allmastid in('" 
								+ allmastId + "')";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
        }
        #endregion
        /// <summary>
        /// condi is appended inside the ON clause after "and", and "order by" follows it with no
        /// space. condi must therefore be a finished SQL expression.
        /// </summary>
        public DataSet getDistinctNoSeriesBycondi(string condi)
        {
            DataBase db = new DataBase();
            string dSql = "SELECT  distinct allmast.NOMASTID,nomast.name  from nomast "
                                + Common.Settings.dbNoLockString 
                                + "  inner join allmast " 
                                + Common.Settings.dbNoLockString 
                                + " on  nomast.nomastid = allmast.nomastid and  nomast.t=0 and  nomast.r=0 and "
                                + condi + "order by nomast.name";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSql);
            }
            return tmpDataSet;
       }

        #region Function to get by AllMastId and Type
        /// <summary>
        /// Same as the one-argument overload, with Type set by the type argument. allmastId is
        /// inserted into in('...') the same way.
        /// </summary>
        public DataSet getByAllmastID(string allmastId, int type)
        {
            DataBase db = new DataBase();
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString +
			" WHERE Allmast.R=0 and Allmast.T= 0  AND Allmast.Type =" + type + " AND Allmast.allmastid in('" + allmastId + "')";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;
        }
        #endregion		
		#region Function to get DataSet
		/// <summary>
		/// Returns every VoucherBillType row, with no filter and no ordering.
		/// </summary>
		public DataSet getVoucherBillType()
		{
			DataBase db = new DataBase();
			string SQLString ="SELECT VoucherbilltypeId, Name FROM VoucherBillType "+ Common.Settings.dbNoLockString;
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, SQLString);
            }
            return tmpDataSet;
		}
		#endregion
        #region Function to get ditaset
        /// <summary>
        /// Returns the T column and applies no T filter. Null or empty strConn selects the
        /// parameterless DataBase.
        /// </summary>
        public DataSet getByEntityIDWithT(string entityID,string strConn)
        {
            DataBase db = null;
            string dSQLString = " SELECT Allmast.AllMastId,Allmast.Name,Allmast.T from Allmast " + Common.Settings.dbNoLockString +
				" WHERE Allmast.R=0 AND Allmast.Type = 2 AND Allmast.EntityId ='" + escapeSql(entityID) + "' Order By allmast.Name";
            if ((strConn != null) && (strConn != string.Empty))
            {
                db = new DataBase(DataBase.getDefaultProviderName(), strConn);
            }
            else
            {
                db = new DataBase();
            }
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
     
        }
        #endregion	
        #region Function to get dataset by AllSuperID
        /// <summary>
        /// Returns the Type 2 records with R = 0 that have the given AllSuperId. T is not filtered.
        /// </summary>
        public DataSet getByAllSuperID(string paraSuperID)
        {
            string dSQLString = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString +
			" WHERE Allmast.R = 0 AND Allmast.Type = 2 AND Allmast.AllSuperId ='" + escapeSql(paraSuperID) + "' Order By allmast.Name";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }
        /// <summary>
        /// superIDINLIst goes inside IN (...) as given. It must be a comma list of quoted literals,
        /// such as 'S1','S2'. An empty list makes the statement fail.
        /// </summary>
        public DataSet getByAllSuperIDINList(string superIDINLIst)
        {
            string dSQLString = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString +
            " WHERE Allmast.R = 0 AND Allmast.Type = 2 AND Allmast.AllSuperId IN (" + superIDINLIst + ") Order By allmast.Name";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }	
        #endregion
        #region Function to getNameKByCondi
        /// <summary>
        /// Returns NameK from the first matching row. paraCondiString is appended as given.
        /// </summary>
        public string getNameKByCondi(string paraCondiString)
        {
            string dSQLString = "SELECT Allmast.NameK from Allmast " + Common.Settings.dbNoLockString + " where Allmast.Type = 2 AND Allmast.R=0  AND " + paraCondiString;
            object tmpNameKObject;
            string strReturn = string.Empty;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpNameKObject = db.ExecuteScalar(con, CommandType.Text, dSQLString);
            }
            // Both null (no row) and DBNull (null column) map to string.Empty.
            if (tmpNameKObject == null || tmpNameKObject == DBNull.Value)
            {
                strReturn = string.Empty;
            }
            else
            {
                strReturn = tmpNameKObject.ToString();
            }         
            return strReturn;

        }
			#endregion
		#region Function to get Dataset by InheritID
		/// <summary>
		/// Returns allmastID and Name of the records, with r and t both 0, that carry the given
		/// InheritID.
		/// </summary>
		public DataSet getByInheritID(string strInheritId)
        {
			DataBase db = new DataBase();
			string dSQLString = "SELECT allmastID, Name FROM allmast " + Common.Settings.dbNoLockString + " where r= 0 and t = 0 and InheritID = '" + escapeSql(strInheritId) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
		}
		#endregion
		#region Function to get Dataset by Allinkd ID
		/// <summary>
		/// Same shape as getByInheritID, matching on AllLinkID instead.
		/// </summary>
		public DataSet getByAllLinkID(string strAllLinkId)
        {
			DataBase db = new DataBase();
			string dSQLString = "SELECT allmastID, Name FROM allmast " + Common.Settings.dbNoLockString + " where r= 0 and t = 0 and AllLinkID = '" + escapeSql(strAllLinkId) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
		}
		#endregion
        #region getReligionByCasteID
        /// <summary>
        /// Returns the AllLinkID of the given record with R = 0, or string.Empty when none matches.
        /// </summary>
        public  string getReligionByCasteID(string strCasteID)
        {
			DataBase db = new DataBase();

			string dSQLString ="SELECT Allmast.AllLinkID from Allmast " + Common.Settings.dbNoLockString + " where Allmast.R=0 and Allmast.AllMastId='" + escapeSql(strCasteID) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                object paraObj = db.ExecuteScalar(con, CommandType.Text, dSQLString);
                if (paraObj != null)
                    return paraObj.ToString();
            }
			return string.Empty;
		}
		#endregion
        #region getAllMastType
        /// <summary>
        /// Fills the "Allmast" table of the caller's ds with Type 1 and Type 2 rows that have R and
        /// T both 0. A null or empty allmastID loads all of them, and any other value narrows the
        /// load to that one record. Rows are ordered by PNAME, then PRINTORDER.
        /// </summary>
        public void getAllMastType(DataSet ds, string allmastID)
        {
            DataBase db = new DataBase();
            string dSQLString = "SELECT * from AllMast " + Common.Settings.dbNoLockString + " where AllMast.R=0 and AllMast.T=0 and (AllMast.Type=1  or AllMast.Type=2) " ;
            if ((allmastID != null) && (allmastID != string.Empty))            
                dSQLString = dSQLString + " AND AllMast.allmastID ='" + escapeSql(allmastID)  + "'" ;
            dSQLString = dSQLString + " Order By PNAME,PRINTORDER";
            using (IDbConnection con = db.GetConnection())
            {
                db.FillDataset(con, CommandType.Text, dSQLString, ds, new string[] { "Allmast" });
            }
        }
        #endregion
        #region Function to get PrintOrdName
        /// <summary>
        /// Returns Pname trimmed of surrounding spaces, with no R or T filter. A null column
        /// becomes "" after ToString, and a missing row returns string.Empty.
        /// </summary>
        public string getPrintOrdName(string allmastID)
        {
            string retVal;
            string dSQLString = "SELECT Pname FROM AllMast " + Common.Settings.dbNoLockString+ " WHERE AllmastId ='" + escapeSql(allmastID) + "'";
            object paraObj;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                paraObj = db.ExecuteScalar(con, CommandType.Text, dSQLString);
            }
            if (paraObj != null)
            {
                retVal = paraObj.ToString().Trim();
            }
            else
            {
                return string.Empty;
            }
            return retVal;

        }
        #endregion

        /// <summary>
        /// Returns the records, with R and T both 0, whose AllParentId is the literal '#VFG' under
        /// the given EntityID.
        /// </summary>
        public DataSet getVoucherFilterGroup(string strEntityID)
        {
            DataBase db = new DataBase();
            string strSQL = "SELECT AllMast.AllMastId,AllMast.Name FROM AllMast " + Common.Settings.dbNoLockString + " WHERE AllMast.R=0 and AllMast.T=0 and dbo.AllMast.AllParentId = '#VFG' and EntityID='" + escapeSql(strEntityID) + "'";
            DataSet tmpDataSet;
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;

        }

        #region Function to get Dataset
        /// <summary>
        /// filterString is appended after AND as given, so it must be a finished SQL expression.
        /// </summary>
        public DataSet getAllMastList(string filterString)
        {
            string dSQLString = "SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString +
			" WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 2 AND " + filterString + " Order By allmast.Name";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;

        }
        #endregion        
        #region Get SHG Circle List
        /// <summary>
        /// Both left joins keep circles that have no centre or animator. In that case Center or
        /// Animator comes back as null. Only circles with R and T both 0 are returned, ordered by
        /// Code.
        /// </summary>
        public DataSet getSHGCircles()
        {
            string noLockString = Common.Settings.dbNoLockString;
            string strSQL = "SELECT ShgCircleID, Code,shgCentre.Name as Center,AcMast.Name as Animator " +
               " FROM ShgCircle " + noLockString +
               " left join  shgCentre " + noLockString + " on shgcircle.shgCentreId = shgCentre.shgCentreId " +
               " left join  AcMAst " + noLockString + " on  ShgCircle.AnimatorAcSubId = AcMast.acmastid " +
               "  WHERE (ShgCirCle.R = 0) AND (shgCircle.T = 0) ORDER BY Code";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, strSQL);
            }
            return tmpDataSet;          
        }
        #endregion
        #region Function to get Dataset
        /// <summary>
        /// filterString forms the whole WHERE clause as given. An empty value leaves "WHERE ORDER
        /// BY", and the statement fails.
        /// </summary>
        public DataSet getAllBilltypes(string filterstring)
        {
            string dSQLString = "SELECT VoucherBilltypeId,Name FROM VoucherBillType " + Common.Settings.dbNoLockString + " WHERE " + filterstring + " ORDER BY NAME";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }
        #endregion        
        #region Function to get Dataset
        /// <summary>
        /// Same as getAllMastList, but for Type 1 records. filterString is appended as given.
        /// </summary>
        public DataSet getAllMastType1List(string filterstring)
        {
            string dSQLString = "SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Common.Settings.dbNoLockString +
			" WHERE Allmast.R=0 and Allmast.T= 0 AND Allmast.Type = 1 AND " + filterstring + " Order By allmast.Name";
            DataSet tmpDataSet;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                tmpDataSet = db.ExecuteDataset(con, CommandType.Text, dSQLString);
            }
            return tmpDataSet;
        }
        #endregion

    }

	#endregion
}
