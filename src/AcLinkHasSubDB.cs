/*
 * Reads the AllowClosedAc value of the AcLinkHasSub row that matches an account master id and a
 * head id, limited to rows with R = 0 and T = 0. It runs one scalar query on a connection that is
 * opened and disposed within the call.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Common;
using System.Data.OracleClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Common;

namespace DataAccess
{
    public class AcLinkHasSubDB
    {
        public int getAllowClosedAc(string acmastId, string acHeadId)
        {
            // Each id has its single quotes doubled and a null id turned into an empty string
            // before it goes inside the quoted literal.
            string commandText = "SELECT AllowClosedAc FROM AcLinkHasSub  " + Settings.dbNoLockString +
                    "  WHERE R = 0 AND T = 0 " +
                    " AND AcmastId ='" + (acmastId ?? string.Empty).Replace("'", "''") +
                    "' AND AcHeadId ='" + (acHeadId ?? string.Empty).Replace("'", "''") + "'";

            object monthFirstDateObj;
            DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
            {
                monthFirstDateObj = dataBase.ExecuteScalar(connection, CommandType.Text, commandText);
            }
            // A null scalar gives 0; otherwise the scalar's text is parsed, so a stored 1 returns
            // 1.
            if (monthFirstDateObj != null)
                return int.Parse(monthFirstDateObj.ToString());
            else
                return 0;
        }
    }
}
