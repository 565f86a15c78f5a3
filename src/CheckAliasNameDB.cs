/*
 * Looks up and maintains rows in fieldlist and frnkeyref, where frnkeyref pairs a foreign-key
 * field name with a table and an original field. Each method builds one SQL statement, escapes
 * every string argument with EscapeSql, and opens its own connection. Depending on the method, it
 * returns a DataSet, a single scalar as text, or true after a commit. insert and update each run
 * one statement in their own ReadCommitted transaction, and no state is kept between calls.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlTypes;
using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    public class CheckAliasNameDB
    {

        /// <summary>
        /// Returns every column of fieldlist rows whose Name matches, with no filter on R.
        /// </summary>
        public DataSet getByFieldName(string strFieldName)
        {
            DataSet dSet;

            DataBase dbObject = new DataBase();
            string commandText =
                       "SELECT * from fieldlist where Name ='" + EscapeSql(strFieldName) + "'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        /// <summary>
        /// Returns frnkeyref rows for the given foreign key whose originalfield differs from
        /// strOrgnlField. Under SQL comparison rules, a row with a NULL originalfield fails the
        /// &lt;&gt; test and is left out.
        /// </summary>
        public DataSet getFromFrnKeyRef(string strFieldName,string strOrgnlField)
        {
            DataSet dSet;

            DataBase dbObject = new DataBase();
            string commandText =
                       "SELECT * from frnkeyref where frnkeyref.foreignkey = '" + EscapeSql(strFieldName) + "' and (originalfield <> '"+EscapeSql(strOrgnlField)+"')";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        /// <summary>
        /// tblId becomes the frnkeyRefId key. locid is always taken from
        /// Settings.companyInfo.hoLocID rather than from an argument. The method commits and
        /// returns true, and exceptions propagate to the caller.
        /// </summary>
        public bool insert(string tblId,string TblName,string ForeignKey,string OriginalTbl,string originalfield)
        {
            IDbTransaction tran = null;
            DataBase dbObject = new DataBase();
            string commandText =
                        "INSERT INTO frnkeyref (frnkeyRefId,TblName,ForeignKey,OriginalTbl,originalfield,locid) " +
                        "VALUES ('" + EscapeSql(tblId) + "','" + EscapeSql(TblName) + "','" + EscapeSql(ForeignKey) + "','" + EscapeSql(OriginalTbl) + "','"+EscapeSql(originalfield) +"','"+Settings.companyInfo.hoLocID+"')";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                dbObject.ExecuteNonQuery(tran, CommandType.Text, commandText);
                tran.Commit();
                return true;
            }
        }

        /// <summary>
        /// Sets originalfield on the row whose frnkeyrefid matches. If no row matches, the
        /// statement still commits and the method returns true.
        /// </summary>
        public bool update(string tblId, string stroriginalfield)
        {
            IDbTransaction tran = null;
            DataBase dbObject = new DataBase();
            string commandText =
                        "update frnkeyref  set originalfield =  '" + EscapeSql(stroriginalfield) + "' where frnkeyrefid = '" + EscapeSql(tblId)+ "'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                dbObject.ExecuteNonQuery(tran, CommandType.Text, commandText);
                tran.Commit();
                return true;
            }
        }


        /// <summary>
        /// Lists only rows with r = 0 for the foreign key, sorted by TblName.
        /// </summary>
        public DataSet getAliasNameDepencency(string strFieldName)
        {
            DataSet dSet;

            DataBase dbObject = new DataBase();
            string commandText =
                @"select TblName,ForeignKey,OriginalTbl,originalfield from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' order by TblName";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        /// <summary>
        /// ExecuteScalar yields the first column of the first row. With several matches only one
        /// value comes back, and there is no ORDER BY to fix which one. With no match the method
        /// returns a single space, whereas CheckAliasField returns an empty string, so callers must
        /// test each result differently.
        /// </summary>
        public string getOriginalFieldName(string strFieldName)
        {
            object obj;
            string command;
            DataBase dbObject = new DataBase();
            command = "select Originalfield from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' ";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                obj = dbObject.ExecuteScalar(objConn, CommandType.Text, command);
            }
            if (obj != null)
                return obj.ToString();
            else
                return " ";    
        }

        public DataSet getSelfNameDep(string strFieldName)
        {

            DataSet dSet;
            string command;
            DataBase dbObject = new DataBase();
            // "name tbltype" aliases the name column as tbltype. The result therefore has columns
            // tblname and tbltype, with tbltype holding the field name. Rows with tbltype 'S' are
            // excluded.
            command = "select tblname ,name tbltype from fieldlist where tbltype<>'S' and name = '" + EscapeSql(strFieldName) + "' order by name";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        public DataSet getGrpByAliasNameDep(string strFieldName)
        {

            DataSet dSet;
            string command;
            DataBase dbObject = new DataBase();
            // Returns each distinct OriginalTbl mapped to the foreign key among rows with r = 0.
            command = "select distinct(OriginalTbl)  from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' ";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        /// <summary>
        /// Finds an active mapping where the field is the foreign key but the original field has a
        /// different name. For example, with foreign key "PartyId", a row whose originalfield is
        /// "PartyId" is skipped, while one with "AcMastId" returns "AcMastId". The method returns
        /// string.Empty when no such mapping exists.
        /// </summary>
        public string CheckAliasField(string strFieldName)
        {
            string command;
            object obj;
            DataBase dbObject = new DataBase();
            command = "select originalfield from " +
                                  " frnkeyref where r = 0 and foreignkey = '" + EscapeSql(strFieldName) + "' and originalfield <>'" + EscapeSql(strFieldName) + "' ";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                obj=dbObject.ExecuteScalar(objConn, CommandType.Text, command);
            }
            if (obj != null)
                return obj.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Exact match on table, foreign key and original field, with no filter on r, so rows with
        /// any R value are returned.
        /// </summary>
        public DataSet GetForignKeyTbl(string strTblName, string strFieldName,string strOriginalField)
        {
            string command;
            DataSet dSet;
            DataBase dbObject = new DataBase();
            command = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + EscapeSql(strTblName) + "' AND FOREIGNKEY = '" + EscapeSql(strFieldName) + "' AND ORIGINALFIELD = '"+EscapeSql(strOriginalField)+"'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        /// <summary>
        /// Like GetForignKeyTbl without the original-field condition, so one table and key can
        /// return several rows.
        /// </summary>
        public DataSet GetForignKey(string strTblName, string strFieldName)
        {
            string command;
            DataSet dSet;
            DataBase dbObject = new DataBase();
            command = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + EscapeSql(strTblName) + "' AND FOREIGNKEY = '" + EscapeSql(strFieldName) + "'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        /// <summary>
        /// Returns fieldlist rows of tbltype 'U' for the given table and field name.
        /// </summary>
        public DataSet GetFieldExist(string strTblName, string strFieldName)
        {
            string command;
            DataSet dSet;
            DataBase dbObject = new DataBase();
            command = "select * from fieldlist where tbltype ='U' and  tblname= '" + EscapeSql(strTblName) + "' and  name  = '" + EscapeSql(strFieldName) + "'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        public DataSet isforprimaryid(string strTblName, string strFieldName)
        {
            string command;
            DataSet dSet;
            DataBase dbObject = new DataBase();
            // The second predicate compares two literals rather than columns: strTblName followed
            // by "id" against strFieldName. It holds only when the field name is the table name
            // plus "id". For example, table "Party" with field "Partyid" passes. When it holds,
            // the query returns every tbltype 'U' fieldlist row named strFieldName, in any table.
            command = "Select * from fieldlist where tbltype='U' and name = '" + EscapeSql(strFieldName) + "' and '" + EscapeSql(strTblName) + "id'= '" + EscapeSql(strFieldName) + "'";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, command);
            }
            return dSet;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal; null passes
        /// through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
