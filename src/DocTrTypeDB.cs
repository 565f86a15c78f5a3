/*
 * Looks up DocTrType rows either by ID or by SQL conditions that the caller supplies, and each
 * call opens its own connection through DataBase. The list queries return only DocTrTypeID, Name
 * and Pfix for rows with R=0 and T=0. getByID returns every column and does not filter on R or T.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class DocTrTypeDB
    {
        public DataSet getByDocEntityIDCondiString(string entityIDString)
        {
            DataBase dataBase = new DataBase();
            // entityIDString is spliced in after AND as raw SQL, and only rows with Type = 2
            // qualify.
            string strSql = "SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND Type = 2 " +
                            " AND " + entityIDString;
            DataSet dsResult;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
        public DataSet getByCondi(string StrCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND " + StrCondi ;
            DataSet dsResult;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
        public string getNoID(string docTrTypeId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT NomastId FROM DocTrType WHERE DocTrType.R = 0" +
                            " AND DocTrType.DocTrTypeId='" + docTrTypeId + "'";
            object objResult;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            // DBNull is not tested here; a NULL NomastId turns into an empty string through
            // DBNull's ToString, the same result as when no row is found.
            if (objResult != null)
            {
                return objResult.ToString();
            }
            return string.Empty;
        }
        public DataSet getByID(string docTrTypeId)
        {
            DataBase dataBase = new DataBase();
            string strSql =  "SELECT DocTrType.* from DocTrType" +
                             " where DocTrtype.DocTrTypeId ='" + (docTrTypeId ?? string.Empty).Replace("'", "''") + "'";

            DataSet dsResult;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
    }
}
