/*
 * Reports whether the OneTimeScript table holds a row for the given script name whose R and T
 * columns are both zero, by counting matches on a fresh connection and returning true for any
 * nonzero count.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class OneTimeScriptDB
    {
        public bool isScriptUpdated(string scriptFileName)
        {
            string strSQL = "SELECT COUNT(*) AS TotRec " +
                               "FROM  OneTimeScript " +
                               " WHERE R = 0 AND T = 0 AND ScriptName = '" + escapeSql(scriptFileName) + "'";

            int totRec;
            DataBase database = new DataBase();
            using (IDbConnection conn = database.GetConnection())
            {
                totRec = (int)database.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (totRec != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b
        /// becomes a''b; null stays null, and concatenating it yields an empty literal.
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
