using System;
using System.Data;

namespace Common
{
    /// <summary>
    /// Builds the tables of the typed DataSets. The first column of each table is its id; every table
    /// also carries the fields that prepareDsForUpdation sets on a saved row.
    /// </summary>
    internal static class DataSetSchema
    {
        /// <summary>Fields that every saved row carries.</summary>
        internal static readonly string[] rowFields = { "R:int", "T:int", "TNO", "EDt:DateTime", "LocId", "PHID" };

        /// <summary>
        /// Adds a table with the columns named "Name" (a string) or "Name:type" (int, long, decimal, double, bool, DateTime, byte[]).
        /// </summary>
        internal static DataTable addTable(DataSet ds, DataTable table, params string[] columns)
        {
            foreach (string column in columns)
            {
                addColumn(table, column);
            }
            foreach (string column in rowFields)
            {
                addColumn(table, column);
            }
            ds.Tables.Add(table);
            return table;
        }

        internal static DataTable addTable(DataSet ds, string tableName, params string[] columns)
        {
            return addTable(ds, new DataTable(tableName), columns);
        }

        /// <summary>
        /// Adds the LogMast table that TrackUpdate fills.
        /// </summary>
        internal static DataTable addLogMast(DataSet ds)
        {
            return addTable(ds, "LogMast", "LogMastId", "FactTable", "FactTableId", "EntryType:int", "LogDesc", "UId", "MId");
        }

        private static void addColumn(DataTable table, string column)
        {
            string[] parts = column.Split(':');
            if (table.Columns.Contains(parts[0]))
            {
                return;
            }
            table.Columns.Add(parts[0], parts.Length == 1 ? typeof(string) : typeOf(parts[1]));
        }

        private static Type typeOf(string name)
        {
            switch (name)
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "decimal": return typeof(decimal);
                case "double": return typeof(double);
                case "bool": return typeof(bool);
                case "DateTime": return typeof(DateTime);
                case "byte[]": return typeof(byte[]);
                default: throw new ArgumentException("Unknown column type " + name);
            }
        }
    }
}
