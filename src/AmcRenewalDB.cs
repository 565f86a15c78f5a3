/*
 * Reads the Pcode value from the Company table as a string, and replaces it.
 */
using System;
using System.Data.SqlTypes;
using System.Data;
using System.Data.OleDb;
using Common;

namespace DataAccess
{
    public class AmcRenewalDB
    { 
        public string getAmcDueDate()
        {
            DataBase db = new DataBase();

            string strSql = " SELECT  Pcode FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
            object amcDueDt;
            using (IDbConnection cn = db.GetConnection())
            {
                amcDueDt = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            // No row or a null Pcode gives an empty string.
            if (amcDueDt != null && amcDueDt != DBNull.Value)
            {
                return amcDueDt.ToString();
            }
            return string.Empty;
        }
        public void updateRegistrationCode(string strCode)
        {
            // Apostrophes are doubled so the code stays one SQL literal. The UPDATE has no WHERE
            // clause, so every Company row receives the value.
            string safeCode = strCode == null ? null : strCode.Replace("'", "''");
            string strSql = "UPDATE company set Pcode ='" + safeCode + "'";
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.ExecuteNonQuery(cn, CommandType.Text, strSql);
            }
          
        }
    }
}
