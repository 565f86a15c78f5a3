/*
 * Saves DataSets row by row and reads them back by id. The preparation fills the bookkeeping
 * columns R, T, LocId, PHID and EDt. TrackUpdate puts one change-log row into LogMast, which is
 * written only if it is there before UpdateDataset runs. UpdateDataset writes every added, changed
 * and deleted row of every table inside the caller's transaction, and UpdateDataForHO stores an
 * XML copy of the DataSet in DataForHo. keyColumn picks each row's key, and GetEntrydt reads the
 * server time on a connection of its own, outside the caller's transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using DataAccess;

namespace Common
{
    public partial class DataBase
    {
        /// <summary>Set by a caller that leaves the preparation of its DataSet to UpdateDataset.</summary>
        private const string prepareFlag = "PrepareDSForUpdation";
        /// <summary>
        /// LogMast is skipped by the preparation and by filling by id, and trackUpdate is the only
        /// code here that fills it.
        /// </summary>
        private const string logTable = "LogMast";

        #region - - - Preparing - - -
        /// <summary>
        /// Sets the fields that every saved row carries: R, T, LocId and PHID of a new row, EDt of the rows
        /// written (all rows of tableName, the record saved), and R = 1 on every row of a deleted record.
        /// </summary>
        public void prepareDsForUpdation(DataSet ds, string tableName, EntryEnum entry)
        {
            // The server time is read once, so every row stamped in this call gets the same EDt.
            prepareRows(ds, tableName, entry, GetEntrydt());
        }

        public void prepareDsForUpdation(DataSet ds, EntryEnum entry, DateTime entryDate, string tableName)
        {
            prepareRows(ds, tableName, entry, entryDate);
        }

        /// <summary>
        /// Sets the fields of the new rows, leaving EDt as it is.
        /// </summary>
        public void prepareDsForUpdationWithoutEDT(DataSet ds)
        {
            // A null date leaves EDt alone, the empty table name marks no table as the record, and
            // Add means no row gets R = 1.
            prepareRows(ds, string.Empty, EntryEnum.Add, null);
        }

        /// <summary>
        /// An edited record keeps the PHID that it was saved with.
        /// </summary>
        public void ResetPhidtoOriginStateForModified(DataSet ds, string tableName, EntryEnum entry)
        {
            DataTable table = ds.Tables[tableName];
            // Returns unless this is an edit of a table that has a PHID column; a table name not
            // in the DataSet gives null from Tables[].
            if (entry != EntryEnum.Edit || table == null || !table.Columns.Contains("PHID"))
            {
                return;
            }
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Modified)
                {
                    // Only Modified rows have an Original version to copy back, so Added rows keep
                    // the PHID the preparation gave them.
                    row["PHID"] = row["PHID", DataRowVersion.Original];
                }
            }
        }

        private void prepareRows(DataSet ds, string tableName, EntryEnum entry, DateTime? entryDate)
        {
            foreach (DataTable table in ds.Tables)
            {
                if (string.Equals(table.TableName, logTable, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                bool isRecord = string.Equals(table.TableName, tableName, StringComparison.OrdinalIgnoreCase);
                foreach (DataRow row in table.Rows)
                {
                    // A deleted row's fields can't be read or set, so such rows are left to
                    // writeRows, which deletes them by their original key.
                    if (row.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    if (entry == EntryEnum.Delete)
                    {
                        // Delete marks every live row of every table with R = 1 instead of
                        // removing it. An Unchanged row becomes Modified, so writeRows sends an
                        // UPDATE for it.
                        setField(row, "R", 1);
                    }
                    else if (row.RowState == DataRowState.Added)
                    {
                        // Only null or empty-string fields are filled, so values the caller set
                        // survive; an int column holding 0 counts as filled.
                        setIfEmpty(row, "R", 0);
                        setIfEmpty(row, "T", 0);
                        setIfEmpty(row, "LocId", Settings.locationInfo.locationID);
                        setIfEmpty(row, "PHID", Settings.companyInfo.ActivePHID);
                    }
                    // EDt goes on every row of the record's table, on every row when deleting, and
                    // elsewhere only on added or changed rows. For example, editing an account
                    // stamps every Acmast row but leaves an unchanged AcHdExtra row, and its
                    // state, alone.
                    if (entryDate.HasValue && (isRecord || entry == EntryEnum.Delete || row.RowState != DataRowState.Unchanged))
                    {
                        setField(row, "EDt", entryDate.Value);
                    }
                }
            }
        }

        private static void setField(DataRow row, string column, object value)
        {
            // A missing column is skipped without error, so the same preparation works on tables
            // with or without these fields.
            if (row.Table.Columns.Contains(column))
            {
                row[column] = value;
            }
        }

        private static void setIfEmpty(DataRow row, string column, object value)
        {
            if (row.Table.Columns.Contains(column) && (row.IsNull(column) || row[column].ToString().Length == 0))
            {
                row[column] = value;
            }
        }
        #endregion

        #region - - - Tracking - - -
        /// <summary>
        /// Makes the change's log row the only row of the DataSet's LogMast table; UpdateDataset writes it, and the caller
        /// fills its LogDesc (Rows[0]).
        /// </summary>
        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction transaction, string tableName, string idColumn)
        {
            // The menu id is null here, and user, location and PHID come from Settings, which must
            // be filled first.
            trackUpdate(ds, entry, tableName, idColumn, Settings.userInfo.userId, null,
                Settings.locationInfo.locationID, Settings.companyInfo.ActivePHID);
        }

        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction transaction, string tableName,
            string userId, string menuId, string locId, string phId)
        {
            // An empty id column makes keyColumn fall back to the table's first column for
            // FactTableId.
            trackUpdate(ds, entry, tableName, string.Empty, userId, menuId, locId, phId);
        }

        private void trackUpdate(DataSet ds, EntryEnum entry, string tableName, string idColumn,
            string userId, string menuId, string locId, string phId)
        {
            DataTable table = ds.Tables[tableName];
            // No log row is made for a missing or empty table, and any earlier log row stays as it
            // was.
            if (table == null || table.Rows.Count == 0)
            {
                return;
            }
            DataTable logMast = ds.Tables[logTable] ?? DataSetSchema.addLogMast(ds);
            // Clear removes earlier rows without marking them Deleted, so only the new row is
            // written and no DELETE is sent for the ones removed.
            logMast.Clear();
            // The table's first row is taken as the record being logged.
            DataRow record = table.Rows[0];
            bool written = record.RowState == DataRowState.Added || record.RowState == DataRowState.Modified;
            DataRow log = logMast.NewRow();
            log["LogMastId"] = new ControlDB().newPrimaryIDSmall(logTable);
            log["FactTable"] = table.TableName;
            // fieldOf reads a deleted record's original values, so a delete is logged with the id
            // the record had.
            log["FactTableId"] = fieldOf(record, keyColumn(table, idColumn));
            log["EntryType"] = (int)entry;
            log["UId"] = userId;
            log["MId"] = menuId;
            log["LocId"] = locId;
            log["PHID"] = phId;
            log["TNO"] = fieldOf(record, "TNO");
            // An added or changed record that has an EDt passes it on, so a log made after
            // preparation carries the record's date. Otherwise, deletes included, the server time
            // is used.
            log["EDt"] = written && fieldOf(record, "EDt") != DBNull.Value ? fieldOf(record, "EDt") : GetEntrydt();
            log["R"] = 0;
            log["T"] = 0;
            // The row is in Added state, so the next writeRows inserts it together with the
            // record.
            logMast.Rows.Add(log);
        }
        #endregion

        #region - - - Updating - - -
        /// <summary>
        /// Writes the added, changed and deleted rows of every table of the DataSet inside the transaction;
        /// the rows of tableName are keyed by idColumn, those of the other tables by their own id.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction transaction, string tableName, string idColumn)
        {
            // Preparation runs here only when the caller set the PrepareDSForUpdation property;
            // otherwise the rows are written as they stand.
            if (ds.ExtendedProperties.Contains(prepareFlag))
            {
                prepareRows(ds, tableName, entry, GetEntrydt());
            }
            writeRows(ds, transaction, tableName, idColumn);
        }

        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction transaction)
        {
            // With no record table, each table is keyed by its name plus Id, or else by its first
            // column.
            UpdateDataset(ds, entry, transaction, string.Empty, string.Empty);
        }

        /// <summary>
        /// Writes the DataSet's changes as they are, with no preparation.
        /// </summary>
        public void updateDataSetDirect(DataSet ds, EntryEnum entry, IDbTransaction transaction)
        {
            writeRows(ds, transaction, string.Empty, string.Empty);
        }

        private void writeRows(DataSet ds, IDbTransaction transaction, string tableName, string idColumn)
        {
            // Deletes run first, from the last table to the first, and then inserts and updates
            // run from the first to the last. A table listed after another therefore loses its
            // rows before that one and gains them after it.
            for (int i = ds.Tables.Count - 1; i >= 0; i--)
            {
                DataTable table = ds.Tables[i];
                // Deleted rows drop out of the current view, so they are picked out by their row
                // state.
                foreach (DataRow row in table.Select(null, null, DataViewRowState.Deleted))
                {
                    ExecuteNonQuery(transaction, deleteCommand(row, keyColumn(table, tableName, idColumn)));
                }
            }
            foreach (DataTable table in ds.Tables)
            {
                string key = keyColumn(table, tableName, idColumn);
                // Unchanged and Deleted rows pass through this loop without a command.
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        ExecuteNonQuery(transaction, insertCommand(row));
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        ExecuteNonQuery(transaction, updateCommand(row, key));
                    }
                }
            }
            // This is reached only if every command succeeded: rows become Unchanged and deleted
            // rows are dropped. If a command throws, the DataSet keeps its pending changes.
            ds.AcceptChanges();
        }

        private DbCommand insertCommand(DataRow row)
        {
            DataTable table = row.Table;
            string columns = string.Empty, values = string.Empty;
            DbCommand command = database.GetSqlStringCommand(string.Empty);
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Every column is written, nulls included, through numbered parameters. A table
                // AcHdExtra with columns AcHdExtraId and AcMastId gives INSERT INTO [AcHdExtra]
                // ([AcHdExtraId], [AcMastId]) VALUES (@p0, @p1).
                columns += (i == 0 ? "" : ", ") + "[" + table.Columns[i].ColumnName + "]";
                values += (i == 0 ? "" : ", ") + "@p" + i;
                addInParameter(command, "@p" + i, dbTypeOf(table.Columns[i]), row[i]);
            }
            command.CommandText = "INSERT INTO [" + table.TableName + "] (" + columns + ") VALUES (" + values + ")";
            return command;
        }

        private DbCommand updateCommand(DataRow row, string key)
        {
            DataTable table = row.Table;
            string sets = string.Empty;
            DbCommand command = database.GetSqlStringCommand(string.Empty);
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sets += (i == 0 ? "" : ", ") + "[" + table.Columns[i].ColumnName + "] = @p" + i;
                addInParameter(command, "@p" + i, dbTypeOf(table.Columns[i]), row[i]);
            }
            // All columns are set, the key among them. The WHERE matches the key's original value,
            // so a row whose key was edited is still found.
            command.CommandText = "UPDATE [" + table.TableName + "] SET " + sets + " WHERE [" + key + "] = @key";
            // Rows with no Original version, such as added rows from MergeMasterData, match on
            // their current key.
            addInParameter(command, "@key", dbTypeOf(table.Columns[key]), row.HasVersion(DataRowVersion.Original) ? row[key, DataRowVersion.Original] : row[key]);
            return command;
        }

        private DbCommand deleteCommand(DataRow row, string key)
        {
            DbCommand command = database.GetSqlStringCommand("DELETE FROM [" + row.Table.TableName + "] WHERE [" + key + "] = @key");
            // A deleted row keeps only its Original version, so the key is read from there.
            addInParameter(command, "@key", dbTypeOf(row.Table.Columns[key]), row[key, DataRowVersion.Original]);
            return command;
        }

        /// <summary>
        /// The key of a table's rows: idColumn for the record's table, else the table's own id (its name
        /// followed by Id), else its first column.
        /// </summary>
        private static string keyColumn(DataTable table, string tableName, string idColumn)
        {
            if (string.Equals(table.TableName, tableName, StringComparison.OrdinalIgnoreCase))
            {
                return keyColumn(table, idColumn);
            }
            // For example, AcHdExtra looks for AcHdExtraId, and Acmast looks for AcmastId, which
            // matches AcMastId because a column lookup by name ignores case when there is no exact
            // match.
            return keyColumn(table, table.TableName + "Id");
        }

        private static string keyColumn(DataTable table, string idColumn)
        {
            // An empty or unknown name finds no column, so the first column is used; a null name
            // is turned into an empty one first.
            DataColumn column = table.Columns[idColumn ?? string.Empty];
            return (column ?? table.Columns[0]).ColumnName;
        }

        private static object fieldOf(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column))
            {
                return DBNull.Value;
            }
            return row.RowState == DataRowState.Deleted ? row[column, DataRowVersion.Original] : row[column];
        }

        private static DbType dbTypeOf(DataColumn column)
        {
            Type type = column.DataType;
            if (type == typeof(int)) return DbType.Int32;
            if (type == typeof(long)) return DbType.Int64;
            if (type == typeof(short)) return DbType.Int16;
            if (type == typeof(decimal)) return DbType.Decimal;
            if (type == typeof(double)) return DbType.Double;
            if (type == typeof(bool)) return DbType.Boolean;
            if (type == typeof(DateTime)) return DbType.DateTime;
            if (type == typeof(byte[])) return DbType.Binary;
            // Strings and any type not listed above, such as Guid, are sent as String.
            return DbType.String;
        }
        #endregion

        #region - - - Data for head office - - -
        /// <summary>
        /// Records the saved record in DataForHo, with the DataSet itself, for VPN_HelperDB to send to the head office.
        /// </summary>
        public void UpdateDataForHO(DataSet ds, EntryEnum entry, IDbTransaction transaction, string tableName, string idColumn)
        {
            // With no table name, the DataSet's first table is taken as the record's table;
            // nothing is written when that table is missing or empty.
            DataTable table = string.IsNullOrEmpty(tableName) ? (ds.Tables.Count > 0 ? ds.Tables[0] : null) : ds.Tables[tableName];
            if (table == null || table.Rows.Count == 0)
            {
                return;
            }
            DataRow record = table.Rows[0];
            ControlDB controlDB = new ControlDB();
            DateTime entryDate = GetEntrydt();
            MemoryStream dataStream = new MemoryStream();
            // The whole DataSet, every table and its schema, is serialized as XML and stored as
            // ByteData.
            ds.WriteXml(dataStream, XmlWriteMode.WriteSchema);

            DbCommand command = database.GetSqlStringCommand("INSERT INTO DataForHo (DataForHoId, FactTable, FactTableId, IsNewData, IsSync, SeqNo, " +
                "TNo, FactEdt, ByteData, EDt, CDt, LocId, PhId, R, T) VALUES (@DataForHoId, @FactTable, @FactTableId, @IsNewData, 0, @SeqNo, " +
                "@TNo, @FactEdt, @ByteData, @EDt, @CDt, @LocId, @PhId, 0, 0)");
            addInParameter(command, "@DataForHoId", DbType.String, controlDB.newPrimaryIDSmall("DataForHo"));
            addInParameter(command, "@FactTable", DbType.String, table.TableName);
            addInParameter(command, "@FactTableId", DbType.String, fieldOf(record, keyColumn(table, idColumn)));
            // IsNewData is 1 only for an Add; IsSync, R and T are written as 0 in the statement
            // itself.
            addInParameter(command, "@IsNewData", DbType.Int32, entry == EntryEnum.Add ? 1 : 0);
            addInParameter(command, "@SeqNo", DbType.String, controlDB.newSequenceID("DataForHo"));
            addInParameter(command, "@TNo", DbType.String, fieldOf(record, "TNO"));
            addInParameter(command, "@FactEdt", DbType.DateTime, fieldOf(record, "EDt"));
            addInParameter(command, "@ByteData", DbType.Binary, dataStream.ToArray());
            // EDt and CDt share the one server time read above on its own connection.
            addInParameter(command, "@EDt", DbType.DateTime, entryDate);
            addInParameter(command, "@CDt", DbType.DateTime, entryDate);
            addInParameter(command, "@LocId", DbType.String, fieldOf(record, "LocId"));
            addInParameter(command, "@PhId", DbType.String, fieldOf(record, "PHID"));
            // This runs in the caller's transaction, so the DataForHo row commits or fails
            // together with the saved rows.
            ExecuteNonQuery(transaction, command);
        }

        /// <summary>
        /// Writes the master data that came from another location: each row is updated where its id
        /// (the table's first column) stands, else inserted.
        /// </summary>
        public void MergeMasterData(DataSet ds)
        {
            using (IDbConnection connection = GetConnection())
            {
                // The method opens and commits its own transaction, and no caller transaction
                // takes part.
                IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (DataTable table in ds.Tables)
                {
                    // The first column is the key of every table here, whatever its name.
                    string key = table.Columns[0].ColumnName;
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        DbCommand insert = insertCommand(row);
                        // The update and insert texts both number their parameters @p0, @p1 and so
                        // on in column order, so the insert text runs on the update command's
                        // parameters; the update also supplies @key.
                        DbCommand command = updateCommand(row, key);
                        // A row whose key is already in the table is updated and any other row is
                        // inserted, one statement per row. Unchanged rows are written too.
                        command.CommandText = "IF EXISTS (SELECT 1 FROM [" + table.TableName + "] WHERE [" + key + "] = @key) " +
                            command.CommandText + " ELSE " + insert.CommandText;
                        ExecuteNonQuery(transaction, command);
                    }
                }
                // Commit comes only after every row; an exception on any row skips it.
                transaction.Commit();
            }
        }
        #endregion

        #region - - - Filling by id - - -
        /// <summary>
        /// Fills each table of the DataSet that has the id column (not its log) with its live rows of that id.
        /// </summary>
        public void FillDatasetByID(DataSet ds, IDbConnection connection, string idColumn, string id)
        {
            foreach (DataTable table in ds.Tables)
            {
                // Tables without the id column, and the log table, are left as they are.
                if (!table.Columns.Contains(idColumn) || string.Equals(table.TableName, logTable, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                DbCommand command = database.GetSqlStringCommand("SELECT * FROM [" + table.TableName + "] WHERE [" + idColumn + "] = @id" +
                    (table.Columns.Contains("R") ? " AND R = 0" : string.Empty));
                addInParameter(command, "@id", DbType.String, id);
                command.Connection = (DbConnection)connection;
                using (DbDataAdapter adapter = database.DbProviderFactory.CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    // Database columns the table lacks are dropped instead of being added to it.
                    adapter.MissingSchemaAction = MissingSchemaAction.Ignore;
                    // The table isn't cleared first, so rows already in it stay.
                    adapter.Fill(table);
                }
            }
        }
        #endregion
    }
}
