/*
 * Reads data for generic query reports into DataSets: field lists, operators, saved query
 * conditions, saved ordering, and the results of SQL text the caller supplies. Every method
 * follows one pattern: it creates a DataBase helper, gets a connection inside a using block so the
 * connection is disposed when the block ends, runs one command, and returns the resulting DataSet.
 * The class keeps no fields, so nothing is shared between calls and the methods can be called in
 * any order.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Data Access Class for generic query reports
    /// </summary>
    public class DACommand
    {

        public DACommand() { }

        #region all func procs

 
        public DataSet DSField(string ReportId)
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                System.Data.Common.DbCommand objCmd = objDB.getStoredProcCommand("GetGQField");
                objCmd.CommandType = CommandType.StoredProcedure;
                objDB.addInParameter(objCmd, "@ReportId", DbType.String, ReportId);
                objDS = objDB.ExecuteDataset(objConn, objCmd);
            }
            return objDS;
        }

 
        /// <summary>
        /// Runs QueryString exactly as given, as plain text SQL. DSReport works the same way.
        /// </summary>
        public DataSet DSType(string QueryString)
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, QueryString);
            }
            return objDS;
        }

        /// <summary>
        /// Returns only the operators whose R and T columns are both 0.
        /// </summary>
        public DataSet DSOperator()
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0");
            }
            return objDS;
        }

        /// <summary>
        /// Uses the same filter as DSOperator, then narrows it to rows whose GQOperatorID equals
        /// one of the two literal ids in the query.
        /// </summary>
        public DataSet DSOperatorForId()
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0 and (GQOperatorID='#Opt1' or GQOperatorID='#Opt2')  ");
            }
            return objDS;
        }

        public DataSet DSReport(string QueryString)
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, QueryString);
            }
            return objDS;
        }

        /// <summary>
        /// This method selects the saved query conditions of a query file
        /// and returns the DataSet containing the fetched Table.
        /// <param name="QueryFilename">Query file name</param>
        /// <param name="reportType">Report type</param>
        /// </summary>
        public DataSet DSQuery(string QueryFilename, string reportType)
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                // Both arguments pass through DALHelper.SqlQuote before they are placed inside
                // single quotes. Only master and detail rows with R and T equal to 0 are matched.
                // Rows are sorted by GQDet.SlNo ascending, so the conditions come back in their
                // saved sequence.
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, "Select GQDetID,QJoin,QOpenBracket,QFields,QOperator,Qvalue,QCloseBracket from GQDet INNER JOIN GQMast ON GQMast.GQMastID=GQDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='" + DALHelper.SqlQuote(QueryFilename) + "' and GQMast.GQRptMastID='" + DALHelper.SqlQuote(reportType) + "'  and GQDet.R=0 and GQDet.T=0 order by GQDet.SlNo ASC ");
            }
            return objDS;
        }


        public DataSet DSOrder(string QueryFilename, string reportType)
        {
            DataBase objDB = new DataBase();
            DataSet objDS = new DataSet();
            using (IDbConnection objConn = objDB.GetConnection())
            {
                // Matches on file name and report type the same way DSQuery does, but reads
                // GQOrderDet. The query has no ORDER BY, so the database decides the row order.
                objDS = objDB.ExecuteDataset(objConn, CommandType.Text, "Select GQOrderDetID,GQFields,GQOrderBy from GQOrderDet INNER JOIN GQMast ON GQMast.GQMastID=GQOrderDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='" + DALHelper.SqlQuote(QueryFilename) + "' and GQMast.GQRptMastID='" + DALHelper.SqlQuote(reportType) + "'  and GQOrderDet.R=0 and GQOrderDet.T=0");
            }

            return objDS;

        }      

        #endregion      

    }// end of class
}// end of namespace
