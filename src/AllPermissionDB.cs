/*
 * Builds and runs read queries over AllMast and returns either DataSets or single names.
 * getAllPermissionAct rewrites a caller's filter into table-qualified SQL through mapColumns, then
 * picks one of two query shapes by recorSourceFor. The name lookups put their id inside a quoted
 * literal through escapeQuotes. Each call creates its own DataBase and connection, so calls share
 * no state.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Common;

namespace DataAccess
{
    public class AllPermissionDB
    {
        public AllPermissionDB() { }
      
        public DataSet getAllPermissionAct(string fromTable, string selectCondi, string recorSourceFor)
        {
            DataBase db = new DataBase();
            string strSql=string.Empty;
            // A null or empty filter becomes 1=1, so the fixed "where ... And" text below still
            // parses.
            if (selectCondi == null || selectCondi == string.Empty)
            {
               selectCondi = "1=1" ;
            }
            else 
            {
                selectCondi = mapColumns(selectCondi);
            }
            // The comparison is made in lower case, so "AllAct" and "ALLMAST" also match. A null
            // recorSourceFor throws here, and any other value leaves strSql empty.
            if (recorSourceFor.ToLower() == "allact")
            {
                strSql = "Select AllMast.EntityId,Entity.Name From AllMast " ;
                strSql = strSql + " Inner Join Entity  on AllMast.EntityID=Entity.EntityID ";
                // Grouping by EntityId and Name returns one row per entity that has at least one
                // AllMast row with T=0 and R=0.
                strSql = strSql + "  where " + selectCondi + " And AllMast.T=0 and AllMast.R=0 group BY AllMast.EntityId,Entity.Name Order By Entity.Name";
            }
            else if (recorSourceFor.ToLower() == "allmast")
            {
                strSql = "select AllMast.AllMastId,AllMast.Name from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi +
                "  order by  AllMast.Name";
            }
            using (IDbConnection cn = db.GetConnection())
            {
                return db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
        }
        private static string mapColumns(string condition)
        {
            // Splitting on apostrophes puts the text outside quoted literals at even indexes, so
            // only that text is rewritten. For example, "EntityId='E1' and name like 'a%'" becomes
            // "AllMast.EntityId='E1' and Entity.Name like 'a%'". A doubled quote inside a literal
            // yields an empty even part, which keeps the even/odd pattern intact.
            string[] parts = condition.Split('\'');
            for (int i = 0; i < parts.Length; i += 2)
            {
                parts[i] = Regex.Replace(parts[i], "entityid", "AllMast.EntityId", RegexOptions.IgnoreCase);
                parts[i] = Regex.Replace(parts[i], "name", "Entity.Name", RegexOptions.IgnoreCase);
                parts[i] = Regex.Replace(parts[i], "softwareidlist", "Entity.SoftwareIdList", RegexOptions.IgnoreCase);
            }
            return string.Join("'", parts);
        }
        private static string escapeQuotes(string value)
        {
            // Doubles each apostrophe so the value stays inside the single SQL literal it is
            // placed in; null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }
        public string getNameByAllActId(string allActId)
        {
            DataBase db = new DataBase();
            // Name is the first selected column, so it is what the scalar read returns; AllActId
            // plays no part in the result.
            string strSql = "SELECT Name,AllActId FROM AllAct " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND AllActId='" + escapeQuotes(allActId) + "' ";
            string name;
            using (IDbConnection cn = db.GetConnection())
            {
                // A null result casts to null, but a DBNull value would make this cast throw.
                name = (string)db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return name;
        }

        public string getNameByAllMastId(string allMastId)
        {
            DataBase db = new DataBase();
            // Same shape as the AllAct lookup, reading Name from AllMast instead.
            string strSql = "SELECT Name,AllMastId FROM AllMast " + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND AllMastId='" + escapeQuotes(allMastId) + "' ";
            string name;
            using (IDbConnection cn = db.GetConnection())
            {
                name = (string)db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return name;
        }
    }
}
