/*
 * Resolves text a user has typed against either a number column or a name column of a SELECT that
 * the caller supplies. Each method opens its own connection and returns the resulting DataSet. The
 * number column is always tried first, and the name column only when the number column finds no
 * rows.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for SubOrgNoHelperDB.
    /// </summary>
    public class SubOrgNoHelperDB
    {
        public SubOrgNoHelperDB()
        {
        }

        /// <summary>
        /// Exact-match lookup. The typed text is passed through Utility.CleanString and compared
        /// with '=' against noFieldName, then against nameFieldName if nothing matched.
        /// commandString must not contain a WHERE clause of its own, because one is appended here.
        /// An empty paraCondiString becomes "1=1". For example, typed "105" returns the row
        /// numbered 105, or failing that a row named "105"; the name query's result is returned
        /// even when it is empty too.
        /// </summary>
        public DataSet getIdAndNameByNoOrName(string strTypedText, string commandString, string noFieldName, string nameFieldName, string paraCondiString)
        {
            strTypedText = Utility.CleanString(strTypedText);
            DataBase db = new DataBase();
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                if (string.IsNullOrEmpty(paraCondiString))
                {

                    paraCondiString = "1=1";

                }
                string strCondi = noFieldName + "='" + strTypedText + "' AND " + paraCondiString;
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, (commandString + " WHERE " + strCondi));
                if (tDs.Tables[0].Rows.Count == 0)
                {
                    strCondi = nameFieldName + "='" + strTypedText + "' AND " + paraCondiString;
                    tDs = db.ExecuteDataset(dbCon, CommandType.Text, (commandString + " WHERE " + strCondi));
                }
            }
            return tDs;
        }

        /// <summary>
        /// Runs commandString exactly as given and returns its result.
        /// </summary>
        public DataSet getOrgNoByID(string commandString)
        {
            DataBase db = new DataBase();
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {

                tDs = db.ExecuteDataset(dbCon, CommandType.Text, commandString);


            }
            return tDs;

        }



       /// <summary>
       /// Prefix search. commandString must already contain a WHERE clause, because conditions are
       /// appended with AND. noOrName reports which column produced the rows: nofieldname,
       /// namefieldname, or empty when the unfiltered list was returned. For example, typed "Ra"
       /// first tries the number column LIKE 'Ra%' and then the name column LIKE 'Ra%'.
       /// </summary>
       public  DataSet getListByOrgNoOrName(string typedString,string commandString,string nofieldname,string namefieldname,out string noOrName)
        {
            DataBase db = new DataBase();
            noOrName=string.Empty;
            DataSet tDs=new DataSet();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                if (typedString != string.Empty)
                {
                    // A null typedString passes the check above and becomes an empty pattern here.
                    // The query then uses LIKE '%', which matches every non-null value.
                    string escapedText = (typedString ?? string.Empty).Replace("'", "''");
                    noOrName = nofieldname;
                    tDs = db.ExecuteDataset(dbCon, CommandType.Text, (commandString + " AND " + nofieldname + " like '" + escapedText + "%'"));
                    if (tDs.Tables[0].Rows.Count == 0)
                    {
                        tDs = db.ExecuteDataset(dbCon, CommandType.Text, (commandString + " AND " + namefieldname + " like '" + escapedText + "%'"));
                        noOrName = namefieldname;
                    }
                }
                // Empty typed text, or no prefix match on either column, falls back to the whole
                // unfiltered list.
                if (typedString == string.Empty || tDs.Tables[0].Rows.Count==0)
                {
                    tDs = db.ExecuteDataset(dbCon, CommandType.Text, commandString);
                    noOrName = string.Empty;
                }
                return tDs;
            }
        }
    }
}
