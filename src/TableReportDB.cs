/*
 * Data access for report table definitions in GQTblMast and the GQRptTbl and GQField rows linked
 * to them. post assigns a transaction number on add and prepares the DataSet. It then tracks,
 * writes and copies the definition for HO inside one transaction. The list methods return live
 * rows, and getRecordByTableName builds a free-form SELECT over any table. Two methods build fixed
 * in-memory lookup tables, one for field data types and one for control types.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;


    #region 表报表生成
    /// <summary>
    /// Summary description for TableReport.
    /// </summary>
    public class TableReportDB
    {
        public TableReportDB()
        {
        }

        /// <summary>
        /// The tno is set before prepareDsForUpdation. TrackUpdate, UpdateDataset and
        /// UpdateDataForHO all share one transaction, so the three writes commit together or not at
        /// all. Any error is rethrown as a DALException whose message is the original message with
        /// " [Updatefailure]" appended.
        /// </summary>
        public bool post(TableReportDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            try
            {
                if (entry == EntryEnum.Add)
                {
                    // Applies only to new records. ds must already hold a GQTblMast row at index
                    // 0.
                    replanceTranNo(ds);
                }

                db.prepareDsForUpdation(ds, "GQTblMast", entry);

                using (System.Data.IDbConnection dbCon = db.GetConnection())
                {
                    IDbTransaction dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.TrackUpdate(ds, entry, dbTran, "GQTblMast", "GQTblMastID");
                    db.UpdateDataset(ds, entry, dbTran, "GQTblMast", "GQTblMastID");
                    db.UpdateDataForHO(ds, entry, dbTran, "GQTblMast", "GQTblMastID");
                    dbTran.Commit();
                }
                return true;
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
        }

        public void fillByID(TableReportDS ds, string tblmastId)
        {
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                db.FillDatasetByID(ds, dbCon, "GQTblMastID", tblmastId);
            }
        }
        /// <summary>
        /// Stores a value from TranDB.getTranNo in the tno column of the first GQTblMast row. It
        /// throws if that table has no rows.
        /// </summary>
        private void replanceTranNo(TableReportDS ds)
        {

            string tranno = TranDB.getTranNo();
            tranno = TranDB.getTranNo();
            ds.Tables["GQTblMast"].Rows[0]["tno"] = tranno;
        }


        public DataSet getTblMastList()
        {
            DataBase db=new DataBase();
            DataSet tDs;
            // Returns only live definitions (R = 0 and T = 0).
            string strCmd = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0";
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs=db.ExecuteDataset(dbCon,CommandType.Text,strCmd);
            }
            return tDs;
        }

        /// <summary>
        /// Same as the list above, but filters on the caller's T value. As an int, it is embedded
        /// in the SQL without quotes.
        /// </summary>
        public DataSet getTblMastList(int T)
        {
            DataBase db = new DataBase();
            DataSet tDs;
            string strcmd = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=" + T + "";
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strcmd);
            }
            return tDs;
        }

        /// <summary>
        /// Builds a new three-row table on every call that maps N, S and D to their type names, so
        /// changes a caller makes to it affect nothing else.
        /// </summary>
        public DataTable getRptTypeList()
        {
            DataTable dTbl = new DataTable("rptType");
            dTbl.Columns.Add("RptTypeID", typeof(string));
            dTbl.Columns.Add("RptTypeName", typeof(string));

            dTbl.Rows.Add(new object[] { "N", "Numeric" });
            dTbl.Rows.Add(new object[] { "S", "String" });
            dTbl.Rows.Add(new object[] { "D", "DateTime" });

            return dTbl;
        }

        /// <summary>
        /// Builds the control-type lookup. The last row uses a single space as its ID for the
        /// "NULL" entry.
        /// </summary>
        public DataTable getRptCrltTypeList()
        {
            DataTable dTbl = new DataTable("rptControlType");
            dTbl.Columns.Add("RptCrtlTypeID", typeof(string));
            dTbl.Columns.Add("RptCrtlTypeName", typeof(string));

            dTbl.Rows.Add(new object[] { "cb", "ComboBox" });
            dTbl.Rows.Add(new object[] { "dtp", "DateTimePicker" });
            dTbl.Rows.Add(new object[] { "cal", "Calculator" });
            dTbl.Rows.Add(new object[] { " ", "NULL" });
            return dTbl;
        }

        /// <summary>
        /// Looks up the first selected column, GQTblMastID, of the live row with this TableName.
        /// The (string) cast needs that value to be a string or null.
        /// </summary>
        public string getByName(string name)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT GQTblMastID,TableName,Alias FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0 AND GQTblMast.TableName='" + (name ?? string.Empty).Replace("'", "''") + "'";
            string qtId;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                qtId = (string)db.ExecuteScalar(dbCon, CommandType.Text, strCmd);
            }
            return qtId;
        }

        /// <summary>
        /// Returns only the mid column of the live definition with this id.
        /// </summary>
        public DataSet getentityproperty(string gQTblMastId)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT GQTblMast.mid FROM GQTblMast WHERE (GQTblMast.R = 0) AND (GQTblMast.T = 0) AND GQTblMast.GQTblMastId='" + (gQTblMastId ?? string.Empty).Replace("'", "''") + "'";
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);

            }
            return tDs;


        }

        /// <summary>
        /// Returns null without querying when tableName is null or empty. An empty condition
        /// becomes "1=1" and empty columns become " * ". orderStr gets " Order By " in front
        /// unless, after trimming, it already starts with "order" in any case. For example,
        /// tableName "X", no condition and orderStr "Name" produce "SELECT  *  FROM X WHERE 1=1
        /// Order By Name". A null orderStr adds nothing.
        /// </summary>
        public DataSet getRecordByTableName(string tableName, string condiStr, string orderStr, string columnStr)
        {
            DataBase db = new DataBase();
            string strCmd = string.Empty;
            if (tableName == null || tableName == string.Empty)
            {
                return null;
            }

            if (condiStr == null || condiStr == string.Empty)
            {
                condiStr = "1=1";
            }
            if (orderStr != null && orderStr != string.Empty && !orderStr.ToLower().Trim().StartsWith("order"))
            {
                orderStr = " Order By " + orderStr;
            }
            if (columnStr == null || columnStr == string.Empty)
            {
                columnStr = " * ";
            }
            strCmd = "SELECT " + columnStr + " FROM " + tableName + " WHERE " + condiStr + " " + orderStr;

            DataSet tDs;

            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }

            return tDs;
        }

        /// <summary>
        /// The argument is matched against GQRptTbl.GQRptMastID. The query returns the auto-fill
        /// fields (IsAutoFill = 1, R = 0) of every live table linked to that report, together with
        /// each table's name.
        /// </summary>
        public DataSet getGqFieldDefautDataList(string strGqTblMastID)
        {
            string strCmd = "SELECT  GQRptTbl.GQTblMastID, GQRptTbl.GQRptMastID, GQRptTbl.GQRptTblID,  GQField.FieldName, GQField.DisplayName, GQField.Type, GQField.ControlType, GQField.IsIdField, GQField.QueryString, GQField.IsAutoFill, GQField.GQOperatorID,GQTblMast.TableName" +
                            "  FROM GQRptTbl INNER JOIN  GQTblMast ON GQRptTbl.GQTblMastID = GQTblMast.GQTblMastID INNER JOIN  GQField ON GQTblMast.GQTblMastID = GQField.GQTblMastID" +
                            "  WHERE GQRptTbl.R = 0 AND GQRptTbl.T = 0 AND GQTblMast.R = 0 AND GQTblMast.T=0 AND GQField.R = 0 AND GQField.IsAutoFill = 1 AND GQRptTbl.GQRptMastID = '" + (strGqTblMastID ?? string.Empty).Replace("'", "''") + "'";

            DataSet tDs;

            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }
    }
    #endregion
}
