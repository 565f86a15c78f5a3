/*
 * Claims one RemoteUser row and returns its id, or an empty string when none qualifies. The select
 * and the update share one ReadCommitted transaction. The updlock, readpast and rowlock hints make
 * a concurrent caller skip a row another transaction has locked instead of waiting for it.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// This class handles the database related functions of the remote users. It picks a free remote user
    /// and marks it as in use.
    /// </summary>
    public class RemoteLogDB
    {


        public string getRemoteUserId()
        {
            object oRetVal = null;
            DataBase dataBase = new DataBase();
            try
            {
                using (IDbConnection conn = dataBase.GetConnection())
                {
                   
                    // A row qualifies if status is 0, or if startdt is after ConnectDt and less
                    // than 10 minutes after it. AND binds tighter than OR, so the time test
                    // applies only to the second branch. Example: with ConnectDt 10:00, a startdt
                    // of 10:05 qualifies and 10:12 does not.
                    string sSql = "select top 1 RemoteUserId from RemoteUser with (updlock, readpast, rowlock) where status=0 or startdt > connectdt and startdt < dateadd(MINUTE, 10, ConnectDt)";
                    IDbTransaction transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    oRetVal = dataBase.ExecuteScalar(transaction, CommandType.Text, sSql);

                    // A null result means no row qualified. The transaction then commits without
                    // an update and an empty string is returned.
                    if (oRetVal != null)
                    {
                        string startDtStr;
                        DateTime startDt = DateTime.Now;

                        startDt = startDt.ToUniversalTime();
                        // The start time is taken in UTC. The / in the format string is replaced
                        // by the current culture's date separator.
                        startDtStr = startDt.ToString("yyyy/MM/dd HH:mm:ss");

                        // Marks the row with status 1 and the new start time inside the same
                        // transaction, while the lock from the select is still held.
                        sSql = "update RemoteUser set status = 1, startdt = '" + startDtStr + "' where RemoteUserId = '" + oRetVal.ToString().Replace("'", "''") + "'";

                        dataBase.ExecuteNonQuery(transaction, CommandType.Text, sSql);
                    }

                    transaction.Commit();
                    transaction.Dispose();
                    
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original message and inner exception, but the caught exception
                // itself is not kept as the inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }

            if (oRetVal != null)
            {
                return oRetVal.ToString();
            }


            return string.Empty;

        }

    }
}
