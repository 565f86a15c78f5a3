/*
 * Runs ad hoc test queries against databases and hands most results to TestDataSet.ShowGrid.
 * getByCommandString works across two databases: getConStrByCustID reads a customer's connection
 * string from the "DefaultDB" database, and the query then runs against that target database.
 * lockTest, getDSForXML and getCompDetails each run one query inside a serializable transaction
 * opened on a DataBase connection. Errors are caught in those three methods, so getDSForXML and
 * getCompDetails return an empty DataSet when something fails. getDBFromWcf only requests the same
 * web endpoint three ways.
 */
using System;
using System.Data;
using Common;
using System.Data.Common;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO;
using System.Net;


namespace DataAccess
{
    public class TestDB
    {
        /// <summary>
        /// Always looks up the connection string for customer "1", then runs cmdString against that
        /// database and returns the DataSet after showing it. If the lookup finds no row, strConStr
        /// is empty and building the database from it is expected to fail.
        /// </summary>
        public DataSet getByCommandString(object db, string cmdString)
        {
            string strConStr = getConStrByCustID("1");
            DataSet ds;
            // The "DefaultDB" entry is used here only for its DbProviderFactory. The
            // GenericDatabase built on the next lines pairs that provider with the looked-up
            // connection string, so the command goes to the customer's database and not to
            // DefaultDB.
            Database dataBase = DatabaseFactory.CreateDatabase("DefaultDB");
            DbProviderFactory provider = dataBase.DbProviderFactory;
            dataBase = new GenericDatabase(strConStr, provider);
            using (IDbConnection con = dataBase.CreateConnection())
            {
                ds = dataBase.ExecuteDataSet(CommandType.Text, cmdString);
                TestDataSet.ShowGrid(ds);
            }
            return ds;
        }

        /// <summary>
        /// Reads the ConStr column for one AisCustId through a parameterized command on
        /// "DefaultDB". ExecuteScalar gives null when no row matches and DBNull when the column is
        /// null; both cases return an empty string.
        /// </summary>
        public string getConStrByCustID(string acCustID)
        {
            string cmdString = "SELECT ConStr FROM AisCust WHERE AisCustId = @AisCustId";

            Database dataBase = DatabaseFactory.CreateDatabase("DefaultDB");

            DbCommand cmd = dataBase.GetSqlStringCommand(cmdString);
            dataBase.AddInParameter(cmd, "@AisCustId", DbType.String, acCustID);
            object obj = dataBase.ExecuteScalar(cmd);
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        public void getDBFromWcf()
        {
            // The first request is only sent and its response closed, so the body is never read.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://localhost:57669/api/Values/GetDBConnectionByCustId/1");
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Close();

            // A second, separate request reads the response body as text into dbstr.
            Stream dataStream = WebRequest.Create("http://localhost:57669/api/Values/GetDBConnectionByCustId/1").GetResponse().GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);
            string dbstr = reader.ReadToEnd();
            reader.Close();
            
            WebClient webClient = new WebClient();
            // used to fetch data from given URL as byte stream
            webClient.DownloadData("http://localhost:57669/api/Values/GetDBConnectionByCustId/1");
        }
        /// <summary>
        /// Takes an update lock on one AcMast row to test blocking between two sessions. While this
        /// transaction holds the row, another session running the same code waits for it, and the
        /// catch block shows the message once that wait fails.
        /// </summary>
        public void lockTest()
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            string cmdString = string.Empty;
            try
            {
                // SET LOCK_TIMEOUT is in milliseconds, so 180000 is a three-minute wait. UPDLOCK
                // with TOP 1 and ORDER BY Edt locks the matching row with the earliest Edt until
                // Commit.
                cmdString = "set lock_timeout 180000 SELECT TOP 1 * FROM AcMast WITH (UPDLOCK) where R=0 and T=0 Order by Edt";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.Serializable);
                    TestDataSet.ShowGrid(dataBase.ExecuteDataset(tran, CommandType.Text, cmdString));
                    tran.Commit();
                    tran.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any exception is caught here, but the message appears only when the failure came
                // after BeginTransaction, because only then is tran not null.
                if (tran != null)
                {
                    tran.Dispose();
                    MessageBox.Show("locked by other tran");
                }
            }
        }
        public DataSet getDSForXML()
        {
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            IDbTransaction tran = null;
            string cmdString = string.Empty;
            try
            {
                // The query joins voucher rows to their accounts and staff sub-accounts for two
                // fixed BillMastId values, and adds a constant DemandDt column to every row.
                cmdString = " select '2016/07/30' DemandDt, Staff.AcMastId StaffID, vo.AcMastId, vo.AcSubID, vo.Dr,vo.Cr, account.Account from voucher as vo " +
                " left join account on vo.AcMastId=Account.AcMastId left join Account as achd on vo.acheadid =achd.AcMastId " +
                " left join AcSub  on vo.AcSubId = AcSub.AcMastId and acsub.Type=3 " +
                " left join acsub as Staff on AcSub.PartyMastId = Staff.PartyMastId and Staff.AcActId='#staffac' and staff.R=0 and staff.Type=3  " +
                " where vo.BillMastId in ('B_317636_#H','B_317633_#H') order by vo.BillMastId,acsub.PartyMastId,vo.AcSubId ";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.Serializable);
                    ds = dataBase.ExecuteDataset(tran, CommandType.Text, cmdString);
                    TestDataSet.ShowGrid(ds);
                    tran.Commit();
                    tran.Dispose();
                }
            }
            catch
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
            return ds;
        }
        /// <summary>
        /// Reads the Company table from whichever database strConStr points to, reusing the
        /// DataBase helpers for the transaction and the query.
        /// </summary>
        public DataSet getCompDetails(string strConStr)
        {
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            IDbTransaction tran = null;
            string cmdString = string.Empty;
            try
            {
                cmdString = " select * from Company ";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    // The connection from GetConnection is closed first because ADO.NET
                    // connections only accept a new ConnectionString while closed. It is then
                    // reopened on strConStr so that BeginTransaction gets an open connection.
                    cnn.Close();
                    cnn.ConnectionString = strConStr;
                    cnn.Open();
                    tran = cnn.BeginTransaction(IsolationLevel.Serializable);
                    ds = dataBase.ExecuteDataset(tran, CommandType.Text, cmdString);
                    tran.Commit();
                    tran.Dispose();
                }
            }
            catch
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
            return ds;
        }
       
    }
}
