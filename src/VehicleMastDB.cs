/*
 * Saves and reads vehicle master records through the typed VehicleMastDS. Both post and
 * postEntryMode prepare the dataset, open a connection, run the updates on one ReadCommitted
 * transaction and commit, disposing the transaction in finally. post also tracks the update and
 * copies the vehicle name into the log row. postEntryMode first sets entry-mode flags from
 * billTypeSecurity and skips both of those steps. The read methods build their SQL from the
 * dataset's own table and column names and return DataSets.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for VehicleMastDB
    /// </summary>
    public class VehicleMastDB
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VehicleMastDB()
        {
        }

        /// <summary>
        /// Post the VehicleMast
        /// </summary>
        /// <param name="ds">VehicleMastDS</param>
        /// <param name="entry">EntryEnum</param>
        public bool post(VehicleMastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside try so finally can dispose it even when an exception skips Commit;
            // it stays null if GetConnection or BeginTransaction throws.
            IDbTransaction trans = null;

            try
            {
                //Prepare dataset for update by adding type column
                //and so on..
                db.prepareDsForUpdation(ds, VehicleMastDS.VehicleMastDataTable.TableName, entry);

                using (IDbConnection con = db.GetConnection())
                {
                    // The log copy below has no row-count check, unlike UserRoleDB.post: an empty
                    // LogMast or VehicleMast table makes Rows[0] throw, which reaches the catch
                    // and becomes a DALException.
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    //Track the dataset updation details..
                    db.TrackUpdate(ds, entry, trans, VehicleMastDS.VehicleMastDataTable.TableName, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName);

                    //Update log description
                    ds.Tables[VehicleMastDS.LogMastDataTable.TableName].Rows[0][VehicleMastDS.LogMastDataTable.LogDescColumn.ColumnName] = ds.Tables[VehicleMastDS.VehicleMastDataTable.TableName].Rows[0][VehicleMastDS.VehicleMastDataTable.VehicleNameColumn.ColumnName];

                    //Update the dataset using the params passed
                    //to the function..
                    db.UpdateDataset(ds, entry, trans, VehicleMastDS.VehicleMastDataTable.TableName, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName);

                    //Update data for HO users..
                    db.UpdateDataForHO(ds, entry, trans, VehicleMastDS.VehicleMastDataTable.TableName, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName);

                    // Reached only when tracking, the log copy, UpdateDataset and UpdateDataForHO
                    // all completed.
                    trans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                //Pass the exception and dataset that caused the 
                //exception..
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        /// <summary>
        /// Post the VehicleMast
        /// </summary>
        /// <param name="ds">VehicleMastDS</param>
        /// <param name="entry">EntryEnum</param>
        public bool postEntryMode(VehicleMastDS ds, EntryEnum entry, int billTypeSecurity)
        {
            DataBase db = new DataBase();
            IDbTransaction trans = null;

            try
            {
                // The flags are filled before prepareDsForUpdation, so preparation already sees
                // them.
                Utility.fillEntryModeFlag(ds, billTypeSecurity);

                //Prepare dataset for update by adding type column
                //and so on..
                db.prepareDsForUpdation(ds, VehicleMastDS.VehicleMastDataTable.TableName, entry);

                using (IDbConnection con = db.GetConnection())
                {
                    trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    //Update the dataset using the params passed
                    //to the function..
                    db.UpdateDataset(ds, entry, trans, VehicleMastDS.VehicleMastDataTable.TableName, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName);

                    //Update data for HO users..
                    db.UpdateDataForHO(ds, entry, trans, VehicleMastDS.VehicleMastDataTable.TableName, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName);

                    trans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                //Pass the exception and dataset that caused the 
                //exception..
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }


        /// <summary>
        /// Fill dataset by VehicleMastID
        /// </summary>
        /// <param name="ds">VehicleMastDS</param>
        /// <param name="VehicleMastID">String</param>
        public void fillByID(VehicleMastDS ds, string VehicleMastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                db.FillDatasetByID(ds, con, VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName, VehicleMastID);
            }

        }

        /// <summary>
        /// Get Vehicle List
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet getVehicleList()
        {
            DataBase db = new DataBase();
            // Column and table names come from the typed dataset schema, so the query follows that
            // schema. Only rows with R and T both 0 are returned, and their order is not set.
            string sqlCmd = "SELECT " + VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName + ", " +
                                        VehicleMastDS.VehicleMastDataTable.VehicleNoColumn.ColumnName + ", " +
                                        VehicleMastDS.VehicleMastDataTable.VehicleNameColumn.ColumnName +
                            " FROM " + VehicleMastDS.VehicleMastDataTable.TableName +
                            " WHERE (R = 0) AND T = 0";
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// getVehicleListByCondi
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet getVehicleListByCondi(string condition)
        {
            DataBase db = new DataBase();
            // condition is appended unescaped after "(R = 0) AND", so it must be a complete SQL
            // predicate. Passing "T = 0" matches getVehicleList's filter; other conditions may
            // return rows with any T, and the T column is selected so callers can see it. Results
            // are sorted by the vehicle-name column.
            string sqlCmd = "SELECT " + VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName + ", " +
                                        VehicleMastDS.VehicleMastDataTable.VehicleNoColumn.ColumnName + ", " +
                                        VehicleMastDS.VehicleMastDataTable.VehicleNameColumn.ColumnName + " ," +
                                        VehicleMastDS.VehicleMastDataTable.TColumn.ColumnName +
                            " FROM " + VehicleMastDS.VehicleMastDataTable.TableName +
                            " WHERE (R = 0) AND " + condition +
                            " ORDER BY " + VehicleMastDS.VehicleMastDataTable.VehicleNameColumn.ColumnName;
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// Get entity property
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet getentityproperty(string VehicleMastID)
        {
            DataBase db = new DataBase();
            // Filters on R and the escaped id only, so the row comes back whatever its T.
            string sqlCmd = "SELECT VehicleNo,VehicleMastId,VehicleName,MenuItemId" +
                            " FROM " + VehicleMastDS.VehicleMastDataTable.TableName +
                            " WHERE (R = 0) AND " + VehicleMastDS.VehicleMastDataTable.VehicleMastIdColumn.ColumnName + " ='" + (VehicleMastID ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }
    }
}
