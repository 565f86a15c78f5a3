using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// Helpers of the data layer: SQL literals, DataSet filling and dates.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// A date as the SQL literals take it (yyyy-MM-dd).
        /// </summary>
        public static string CleanDate(string date)
        {
            return string.IsNullOrEmpty(date) ? date : DateTime.Parse(date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A date and time as the SQL literals take it (yyyy-MM-dd HH:mm:ss).
        /// </summary>
        public static string CleanDateTime(string dateTime)
        {
            return DateTime.Parse(dateTime).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A text to go between quotes in SQL: its quotes doubled.
        /// </summary>
        public static string CleanString(string text)
        {
            return text.Replace("'", "''");
        }

        /// <summary>
        /// Sets the entry mode flag (T) of the rows to the bill type's security: a row saved with T other
        /// than 0 waits for its authentication.
        /// </summary>
        public static void fillEntryModeFlag(DataSet ds, int billTypeSecurity)
        {
            foreach (DataTable table in ds.Tables)
            {
                if (!table.Columns.Contains("T"))
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        row["T"] = billTypeSecurity;
                    }
                }
            }
        }

        /// <summary>
        /// Links the rows of the other tables to the record of tableName: each gets its idColumn, and EDt the date.
        /// </summary>
        public static void FillLink(DataSet ds, string tableName, string idColumn, DateTime date)
        {
            DataTable master = ds.Tables[tableName];
            object id = master.Rows[0][idColumn];
            foreach (DataTable table in ds.Tables)
            {
                if (table == master || !table.Columns.Contains(idColumn))
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    row[idColumn] = id;
                    if (table.Columns.Contains("EDt"))
                    {
                        row["EDt"] = date;
                    }
                }
            }
        }

        /// <summary>
        /// Copies sourceColumns of the source's rows into targetColumns of the target's rows with the same keys
        /// (each key "targetColumn|sourceColumn"); addNewRows adds the source rows that have no match.
        /// </summary>
        public static void FillColumnFromDS(DataSet targetDS, DataSet sourceDS, string[] keyColumns,
            string[] targetColumns, string[] sourceColumns, bool addNewRows)
        {
            Dictionary<string, DataRow> sourceRows = new Dictionary<string, DataRow>();
            foreach (DataRow row in sourceDS.Tables[0].Rows)
            {
                sourceRows[keyOf(row, keyColumns, 1)] = row;
            }
            DataTable target = targetDS.Tables[0];
            HashSet<string> targetKeys = new HashSet<string>();
            foreach (DataRow row in target.Rows)
            {
                string key = keyOf(row, keyColumns, 0);
                DataRow sourceRow;
                targetKeys.Add(key);
                if (sourceRows.TryGetValue(key, out sourceRow))
                {
                    copyColumns(sourceRow, row, sourceColumns, targetColumns);
                }
            }
            if (!addNewRows)
            {
                return;
            }
            foreach (KeyValuePair<string, DataRow> pair in sourceRows)
            {
                if (!targetKeys.Contains(pair.Key))
                {
                    DataRow row = target.NewRow();
                    foreach (string key in keyColumns)
                    {
                        row[key.Split('|')[0]] = pair.Value[key.Split('|')[1]];
                    }
                    copyColumns(pair.Value, row, sourceColumns, targetColumns);
                    target.Rows.Add(row);
                }
            }
        }

        private static string keyOf(DataRow row, string[] keyColumns, int side)
        {
            string key = string.Empty;
            foreach (string column in keyColumns)
            {
                key += row[column.Split('|')[side]].ToString() + "\u0001";
            }
            return key;
        }

        private static void copyColumns(DataRow source, DataRow target, string[] sourceColumns, string[] targetColumns)
        {
            for (int i = 0; i < targetColumns.Length; i++)
            {
                target[targetColumns[i]] = source[sourceColumns[i]];
            }
        }

        /// <summary>
        /// The first day of the date's month.
        /// </summary>
        public static DateTime getMonthStartDt(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The first day of the date's calendar year.
        /// </summary>
        public static DateTime getClYrStartDt(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
    }
}
