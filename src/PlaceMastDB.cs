/*
 * Saves PlaceMast rows and reads place data from the Village, Country, State, District, Taluk and
 * placemast tables. On Add, post first stamps a TNO from TranDB. It then prepares the dataset,
 * opens one ReadCommitted transaction, rejects a name already used under the same parent, and runs
 * tracking, update and head-office steps before committing. Failures come back wrapped in
 * DALException. Every query method opens and disposes its own connection and concatenates SQL,
 * doubling single quotes in ID and name values. Parameters that are conditions or filters are
 * inserted unchanged.
 */
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Contains methods for getting data which is related to Place Of Posting
    /// </summary>
    public class PlaceMastDB
    {
        #region Constructors
        public PlaceMastDB()
		{
			
        }
        #endregion Constructors

        #region Posting Method 
        /// <summary>
        /// Saves the first PlaceMast row for the entry mode and returns true after commit. Every
        /// failure, including "DUPLICATE PLACE NAME", is rethrown as a DALException. It carries the
        /// original message plus " [Updatefailure]", the original exception and the dataset.
        /// </summary>
        public bool post(PlaceMastDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                #region Update Tran No
                // Only Add assigns a TNO, so edits keep their stored value. The number is fetched
                // before and outside the transaction, so it is taken even if the save later fails.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(ds);
                }
                #endregion Update Tran No

                dataBase.prepareDsForUpdation(ds, "PlaceMast", entry);
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The lookup reads through the same transaction as the writes that follow.
                    // Only row 0 is validated, logged and stamped.
                    if (!validatePlaceName(ds.Tables["PlaceMast"].Rows[0], entry, tran, dataBase))
                    {
                        throw new System.Exception("DUPLICATE PLACE NAME");
                    }
                    dataBase.TrackUpdate(ds, entry, tran, "PlaceMast", "PlaceMastId");
                    // Needs a LogMast table with at least one row. The place name becomes its
                    // LogDesc before UpdateDataset runs.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["PlaceMast"].Rows[0]["PlaceName"];
                    dataBase.UpdateDataset(ds, entry, tran, "PlaceMast", "PlaceMastId");
                    dataBase.UpdateDataForHO(ds, entry, tran, "PlaceMast", "PlaceMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (System.Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            finally
            {
                // tran is null when the failure came before BeginTransaction. Otherwise it is
                // disposed here without a commit.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        #endregion Posting Method

        #region Fill DataSet By ID
        /// <summary>
        /// Fills the dataset by PlaceMastId on a connection disposed when the call returns.
        /// </summary>
        public void fillByID(PlaceMastDS ds, string placeMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, cnn, "PlaceMastId", placeMastId);
            }
        }
        #endregion Fill DataSet By ID

        #region Private Methods

        #region Tranno Generation

        /// <summary>
        /// Overwrites the TNO column of the first PlaceMast row with the value from
        /// TranDB.getTranNo.
        /// </summary>
        private void replanceTranNo(PlaceMastDS ds)
        {
            string tranNo = TranDB.getTranNo();
            ds.Tables["PlaceMast"].Rows[0]["TNO"] = tranNo;
        }

        #endregion Tranno Generation

        #region Validation

        /// <summary>
        /// Names are unique only within one PlaceParentId. An empty name always passes. On Add, any
        /// match fails. Otherwise a match fails only when its ID differs from this row's
        /// PlaceMastId. For example, when editing place 7 under parent D1, a hit returning 7 passes
        /// and one returning 9 fails. The same name under D2 is never found.
        /// </summary>
        private bool validatePlaceName(DataRow myPlaceMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool result = true;
            if (myPlaceMastRow["PlaceName"].ToString() != string.Empty)
            {
                string resultID = getPlaceMastID(myPlaceMastRow, tran, dataBase);

                if (resultID != null && resultID != string.Empty)
                {
                    if (entry == EntryEnum.Add)
                    {
                        result = false;
                    }
                    else
                    {
                        if (resultID != myPlaceMastRow["PlaceMastId"].ToString())
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        #endregion Validation

        #region Get placemast id

        /// <summary>
        /// Looks for a place with R = 0, this parent and this name; T is not filtered, unlike
        /// getIdByName. The parent ID goes through escapeSql, while the name goes through
        /// Utility.CleanString. The result is cast to string.
        /// </summary>
        private string getPlaceMastID(DataRow myPlaceMastRow, IDbTransaction tran, DataBase dataBase)
        {
            string sqlStr = "SELECT PlaceMastId, PlaceName " +
                            "FROM Placemast " +
                            Settings.dbNoLockString +
                            " WHERE Placemast.PlaceParentId = '" + escapeSql(myPlaceMastRow["PlaceParentId"].ToString()) +
                            "' AND Placemast.PlaceName ='" + Utility.CleanString(myPlaceMastRow["PlaceName"].ToString()) + "' AND R = 0";

            string id = (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlStr);
            return id;
        }

        #endregion Get placemast id

        #region Sql Escaping

        /// <summary>
        /// Doubles single quotes, so it's becomes it''s. A null passes through and concatenates as
        /// nothing, which produces ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion Sql Escaping

        #endregion Private Methods

        #region Public Methods

        #region Get placemast id by name

        /// <summary>
        /// Returns the ID of a place with T = 0, R = 0 and exactly this name. Only an empty
        /// parentId skips the parent filter. A null is not equal to string.Empty, so it adds
        /// PlaceParentId = '' and matches only rows whose parent is empty. With several matches, no
        /// ORDER BY picks one.
        /// </summary>
        public string getIdByName(string paraName, string parentId)
        {
            DataBase dataBase = new DataBase();

            string sqlString;
            sqlString = "SELECT placemast.PlaceMastId FROM placemast " + Settings.dbNoLockString + " WHERE (T = 0) AND (R = 0) AND PlaceName = '" + escapeSql(paraName) + "'";
            if (parentId != string.Empty)
            {
                sqlString += " AND PlaceParentId = '" + escapeSql(parentId) + "'";
            }

            string resultString;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                resultString = (string)dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            return resultString;
        }

        #endregion Get placemast id by name


        /// <summary>
        /// Lists every village with its taluk, district, state and country names, sorted by
        /// placename.
        /// </summary>
        public DataSet getVillageList()
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT villageId,placename,talukname,districtname, statename, countryname "
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// The LEFT OUTER JOIN keeps villages with no matching LocSec row, and their BrName comes
        /// back null.
        /// </summary>
        public DataSet getVillageListWithLoc()
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT village.villageId,village.placename,LocSec.Name AS BrName "
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " LEFT OUTER JOIN LocSec " + Settings.dbNoLockString + " ON village.PHId = LocSec.LocSecId "
                            + " ORDER BY village.placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Does a prefix search: "Ra" becomes placename like 'Ra%'. Only quotes are escaped, so %
        /// or _ in the input still act as LIKE wildcards, and an empty input matches every village.
        /// </summary>
        public DataSet getVillageListByName(string paraVillageName)
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT placename,talukname,districtname,statename,countryname, villageId "
                            + " FROM  Village " + Settings.dbNoLockString + " "
                            + " WHERE placename like '" + escapeSql(paraVillageName) + "%' ORDER BY placename";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        /// <summary>
        /// Filters villages by locid and sorts by name.
        /// </summary>
        public DataSet getVillageListByLocId(string paraLocId)
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT placename,talukname,districtname,statename,countryname, villageId "
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " WHERE locid = '" + escapeSql(paraLocId) + "' ORDER BY placename";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Matches the name exactly, unlike the prefix search in getVillageListByName. Every
        /// village with that name comes back.
        /// </summary>
        public DataSet getByVillageName(string paraVillageName)
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT placename,talukname,districtname,statename,countryname, villageId "
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " WHERE PlaceName = '" + escapeSql(paraVillageName) + "' ORDER BY placename";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        /// <summary>
        /// paraCondi becomes the whole WHERE clause unchanged, so it must be a complete predicate
        /// over Village columns. The result also carries the taluk, district, state and country
        /// IDs.
        /// </summary>
        public DataSet getVillageListByCondi(string paraCondi)
        {
            DataBase dataBase = new DataBase();


            DataSet dsResult;
            string sqlString = " SELECT talukid,DistrictId,StateId,CountryId,villageId,placename, talukname,districtname,statename,countryname "
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " WHERE " + paraCondi + " ORDER BY placename ";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Returns only villageId and placename for one taluk, sorted by name.
        /// </summary>
        public DataSet getVillageListByTalukID(string paraTalukID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT villageId,placename"
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " WHERE talukid = '" + escapeSql(paraTalukID) + "' ORDER BY placename ";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// placeMastId is compared with Village.villageId.
        /// </summary>
        public DataSet getVillageListByID(string placeMastId)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT villageId,placename"
                            + " FROM village " + Settings.dbNoLockString + " "
                            + " WHERE villageId = '" + escapeSql(placeMastId) + "'";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Lists every country except the row whose countryid is '#ROOT', sorted by placename.
        /// </summary>
        public DataSet getCountryList()
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT countryid,placename FROM Country " + Settings.dbNoLockString + " "
                            + " WHERE (countryid <> '#ROOT') ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Returns all states with their Code, unfiltered.
        /// </summary>
        public DataSet getStateList()
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT StateId,placename,Code FROM State " + Settings.dbNoLockString + " "
                            + " ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// States link to their country through PlaceParentId. The same column links districts to
        /// states and taluks to districts in the methods below.
        /// </summary>
        public DataSet getStateListByCountryID(string paraCountryID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT StateId,placename FROM State " + Settings.dbNoLockString + " "
                            + " WHERE PlaceParentId= '" + escapeSql(paraCountryID) + "' ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Looks up one State row by StateId. No R or T filter applies to the State, District,
        /// Taluk or Village queries.
        /// </summary>
        public DataSet getStateListByID(string stateID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT StateId,placename FROM State " + Settings.dbNoLockString + " "
                            + " WHERE StateId = '" + escapeSql(stateID) + "'";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Only null leaves out the WHERE clause. Any other value, even an empty string, is
        /// appended after WHERE as-is, so it must be a complete predicate.
        /// </summary>
        public DataSet getDistrictList(string filterString)
        {

            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT DistrictId,placename FROM District " + Settings.dbNoLockString + " ";

            if (filterString != null)
            {
                sqlString += " WHERE " + filterString;
            }
            sqlString += " ORDER BY placename";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Lists the districts whose PlaceParentId is the given state ID.
        /// </summary>
        public DataSet getDistrictListByStateID(string paraStateID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT DistrictId,placename FROM District " + Settings.dbNoLockString + " "
                            + " WHERE PlaceParentId= '" + escapeSql(paraStateID) + "' ORDER BY placename ";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        public DataSet getDistrictListByID(string districtID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT DistrictId,placename FROM District " + Settings.dbNoLockString + " "
                            + " WHERE DistrictId= '" + escapeSql(districtID) + "'";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        /// <summary>
        /// Returns every taluk, unfiltered.
        /// </summary>
        public DataSet getTalukList()
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString + " "
                            + " ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Taluk is joined to District on Taluk.PlaceParentId, so the filter can use District
        /// columns, such as District.PlaceParentId. Column names found in both tables, such as
        /// PlaceName, must be qualified in the filter.
        /// </summary>
        public DataSet getTalukListByState(string stateFilterString)
        {
            string strSql = "SELECT Taluk.talukid, Taluk.PlaceName " +
                " FROM Taluk " + Settings.dbNoLockString + " INNER JOIN " +
                " District " + Settings.dbNoLockString + " ON Taluk.PlaceParentId = District.DistrictId " +
                " WHERE " + stateFilterString + " ORDER BY Taluk.PlaceName";

            DataSet dsResult;
            DataBase dataBase = new DataBase();

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsResult;
        }

        /// <summary>
        /// Applies the same prefix LIKE as getVillageListByName to taluk names.
        /// </summary>
        public DataSet getTalukListByName(string strPlaceName)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString + " "
                            + " where placename like '" + escapeSql(strPlaceName) + "%' ORDER BY placename ";

            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Lists the taluks whose PlaceParentId is the given district ID.
        /// </summary>
        public DataSet getTalukListByDistrictID(string paraDistID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString + " "
                            + " WHERE PlaceParentId= '" + escapeSql(paraDistID) + "' ORDER BY placename ";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        public DataSet getTalukListByID(string talukID)
        {
            DataBase dataBase = new DataBase();

            DataSet dsResult;
            string sqlString = " SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString + " "
                            + " WHERE talukid= '" + escapeSql(talukID) + "'";


            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Reads TalukId from the Village row whose villageId equals the given ID. No row and a
        /// NULL value both give an empty string.
        /// </summary>
        public string getTalukIDByPlaceMastID(string paraPlaceMastID)
        {
            string sqlString = "SELECT TalukId FROM Village " + Settings.dbNoLockString + " WHERE villageId ='" + escapeSql(paraPlaceMastID) + "'";

            object objTalukID;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                objTalukID = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            if (objTalukID != null && objTalukID != System.DBNull.Value)
            {
                return objTalukID.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the place's parent ID, not its own data, for a row with T = 0 and R = 0.
        /// </summary>
        public string getByID(string placemastId)
        {
            DataBase dataBase = new DataBase();
            
            string sqlString;
            sqlString = "SELECT placemast.placeparentId from placemast " + Settings.dbNoLockString + 
                " WHERE (T = 0) AND (R = 0) AND placemastId = '" + escapeSql(placemastId) + "'";

            string resultString;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                resultString = (string)dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            return resultString;
        }

        /// <summary>
        /// Returns the same columns as getVillageList, with no filter or ORDER BY, so row order is
        /// left to the database.
        /// </summary>
        public DataSet getVillageTqDistList()
        {
           
            string sqlString = " SELECT villageId, PlaceName, talukname, DistrictName, StateName, CountryName  "
                                    + " FROM Village " + Settings.dbNoLockString;

            DataBase dataBase = new DataBase();

            DataSet dsResult;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }

        /// <summary>
        /// Follows the same pattern as getTalukIDByPlaceMastID, but returns DistrictId; the local
        /// objTalukID holds that DistrictId value.
        /// </summary>
        public string getDistictIDByPlaceMastID(string paraPlaceMastID)
        {
            string sqlString = "SELECT DistrictId FROM Village " + Settings.dbNoLockString + " WHERE villageId ='" + escapeSql(paraPlaceMastID) + "'";

            object objTalukID;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                objTalukID = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            if (objTalukID != null && objTalukID != System.DBNull.Value)
            {
                return objTalukID.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Filters placemast on R = 0 only, so a row with any T value matches. A missing row or a
        /// NULL name returns an empty string.
        /// </summary>
        public string getPlaceNameById(string placeMastID)
        {
            string sqlString = "SELECT PlaceName FROM placemast " + Settings.dbNoLockString + " WHERE R = 0 AND PlaceMastId ='" + escapeSql(placeMastID) + "'";

            object objPlaceName;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                objPlaceName = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlString);
            }
            if (objPlaceName != null && objPlaceName != System.DBNull.Value)
            {
                return objPlaceName.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// This overload of getVillageList is restricted to one villageId and applies no sort.
        /// </summary>
        public DataSet getVillageList(string villageID)
        {
            string sqlString = "SELECT villageId, PlaceName, Talukname, DistrictName, StateName, CountryName " +
                                    " FROM Village " + Settings.dbNoLockString +
                                    " WHERE villageId ='" + escapeSql(villageID) + "'";

            DataBase dataBase = new DataBase();

            DataSet dsResult;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(cnn, CommandType.Text, sqlString);
            }
            return dsResult;
        }


        #endregion Public Methods
    }
}
