/*
 * Builds and stores the figures behind the final-account reports: it posts year-wise rows, works
 * out the net balance of one fixed account carried into a year, and runs the balance, turnover,
 * trial balance, provision and closing stock queries. Each method makes its own DataBase helper
 * and opens a connection in a using block, so calls share no state. Queries are built as SQL text,
 * may splice in a caller-supplied condition, bind their values as parameters through the helper,
 * and return a DataSet or a scalar. A location or section id of "#ALL" means the query does not
 * filter on it. getFinalAcDS builds empty report tables in memory from the account tree: one
 * layout holds Amount for income and expense, the other holds opening balance, debit and credit.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;

namespace DataAccess
{
 public class FinalAcDB
 {
  public FinalAcDB()
  {
  }

  /// <summary>
  /// Prepares the dataset first, then writes it twice under one ReadCommitted transaction: once
  /// through UpdateDataset and once through UpdateDataForHO into the ywise table keyed by ywiseId.
  /// Both writes run before the single Commit, so a failure in either leaves the transaction
  /// uncommitted when the using block disposes it.
  /// </summary>
  public bool post(DataSet ds, EntryEnum entry)
  {
   try
   {
    DataBase objDB = new DataBase();
    objDB.prepareDsForUpdation(ds, entry, objDB.GetEntrydt(), string.Empty);
    using (System.Data.IDbConnection conn = objDB.GetConnection())
    using (System.Data.IDbTransaction idbT = conn.BeginTransaction(IsolationLevel.ReadCommitted))
    {
     objDB.UpdateDataset(ds, entry, idbT);
     objDB.UpdateDataForHO(ds, entry, idbT, "ywise", "ywiseId");
     idbT.Commit();
    }
    return true;
   }
   catch (Exception err)
   {
    // Any failure is rethrown as a DALException that carries the original exception and the
    // dataset, with " [Updatefailure]" appended to the message.
    throw new DALException(err.Message + " [Updatefailure]", err, ds);
   }
  }

  /// <summary>
  /// Returns credit minus debit for the account '#ACMASPANDLAC' as of a year start, or zero when
  /// the sum is empty. One branch sums raw vouchers; the other reads a stored year-wise row.
  /// </summary>
  public decimal opNetProfitAtYearStart(string yearStartDate, string strLocID, string strSecID, string strBookBeginDt)
  {
   // "1=1" keeps the WHERE clause valid when both filters are "#ALL". For example, location "L1"
   // with section "#ALL" gives "LocId =@locId", and location "#ALL" with section "S1" gives "1=1
   // AND SecId =@secId".
   string locSecCondiString = "1=1";
   if (strLocID != "#ALL") { locSecCondiString = "LocId =@locId"; }
   if (strSecID != "#ALL") { locSecCondiString += " AND SecId =@secId"; }

   // The book-begin date comes from the argument. When a single location is requested, that
   // location's own date from LocDB replaces it.
   DateTime dtBookBeginDt = DateTime.Parse(strBookBeginDt);
   if (strLocID != "#ALL")
   {
    LocDB objLocAd = new LocDB();
    dtBookBeginDt = DateTime.Parse(Utility.CleanDate(objLocAd.getBookBeginingDateByLocID(strLocID)));
   }
   string strSql = string.Empty;
   string strDtParam = string.Empty;
   // If a single location's year start falls on or before its book-begin date, vouchers dated
   // before the year start are summed. Otherwise the ywise row dated the day before the year start
   // is read, so a year start on the first of a month looks up the last day of the previous month.
   if (strLocID != "#ALL" && DateTime.Parse(yearStartDate) <= dtBookBeginDt)
   {
    strDtParam = Utility.CleanDate(yearStartDate);
    strSql = " select sum(cr)-sum(dr) from voucher where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt<@dt AND " + locSecCondiString;
   }
   else
   {
    DateTime prevDate = DateTime.Parse(Utility.CleanDate(yearStartDate));
    prevDate = prevDate.AddDays(-1);
    string netProfitDate = Utility.CleanDate(prevDate.ToString());
    strDtParam = netProfitDate;
    strSql = " select sum(cr)-sum(dr) from ywise where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt=@dt AND " + locSecCondiString; 
   }
   DataBase objDB = new DataBase();
   object lyProfit;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@dt", DbType.String, strDtParam);
    if (strLocID != "#ALL") { objDB.addInParameter(cmd, "@locId", DbType.String, strLocID); }
    if (strSecID != "#ALL") { objDB.addInParameter(cmd, "@secId", DbType.String, strSecID); }
    ((IDbCommand)cmd).Connection = conn;
    // An empty SUM gives DBNull, which ToString turns into an empty string. The check below then
    // maps that empty string to zero.
    lyProfit = cmd.ExecuteScalar().ToString();
   }
   if (lyProfit != null && !(lyProfit.ToString() == string.Empty))
   {
    return decimal.Parse(lyProfit.ToString());
   }
   return decimal.Zero;
  }

  /// <summary>
  /// Returns the yearstartdt of the finperiod whose range contains the date as text. It returns an
  /// empty string when no period matches, because ExecuteScalar then returns null.
  /// </summary>
  public string getYearstartDt(string date)
  {
   string strSql = " select yearstartdt from finperiod where yearstartdt<=@date and yearenddt>=@date";
   DataBase objDB = new DataBase();
   string yearStart = string.Empty;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@date", DbType.String, date);
    ((IDbCommand)cmd).Connection = conn;
    object o = cmd.ExecuteScalar();
    yearStart = o == null ? string.Empty : o.ToString();
   }
   return yearStart;
  }

  public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID)
  {
   // Uses the current location's year start from Settings as the financial-year start.
   return acBalance(condi, asonDate, strLocID, strSecID, Settings.locationInfo.yearStartDt);
  }
  public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID,string finYearStart)
  {
   // Each row holds an account's closing balance from the AcClBal function, named with
   // Settings.dbFuncPfix. The left join keeps accounts that have no matching acmast node; for
   // those, isclosed comes back null. condi is appended as the whole WHERE clause.
   string strSql = "SELECT account.acmastid," + Settings.dbFuncPfix + "AcClBal(  account.acmastid ,@asonDate,@finYearStart,@locId,@secId) AS Balance,  account.drcr,account.refacmastid,refStartNode.isclosed  FROM ACCOUNT left join acmast refStartNode on account.refacmastid=refstartnode.acmastid WHERE " + condi;
   DataBase objDB = new DataBase();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@asonDate", DbType.String, asonDate);
    objDB.addInParameter(cmd, "@finYearStart", DbType.String, finYearStart);
    objDB.addInParameter(cmd, "@locId", DbType.String, strLocID);
    objDB.addInParameter(cmd, "@secId", DbType.String, strSecID);
    return objDB.ExecuteDataset(conn, cmd);
   }
  }

  public DataSet getFinalAcDS()
  {
   return getFinalAcDS(0);
  }
  /// <summary>
  /// A paraTblCount of 0 gives two tables, Income and Expense, each with Amount. Any other value
  /// keeps a single table with opBal, Dr and Cr. Both layouts first get the Tag and link columns.
  /// </summary>
  private DataSet getFinalAcDS(int paraTblCount)
  {
   AccountDB acdb = new AccountDB();
   DataSet ds = acdb.getAcTopTree();
   // The key on acmastid lets callers find rows with Rows.Find, and makes duplicate acmastid
   // values throw.
   ds.Tables[0].PrimaryKey = new DataColumn[] { ds.Tables[0].Columns["acmastid"] };
   DataColumn Tag = new DataColumn();
   Tag.DataType = System.Type.GetType("System.String");
   Tag.DefaultValue = "";
   Tag.ColumnName = "Tag";
   ds.Tables[0].Columns.Add(Tag);

   DataColumn RepAcLinkID = new DataColumn();
   RepAcLinkID.DataType = System.Type.GetType("System.String");
   // A null default stores DBNull in new rows.
   RepAcLinkID.DefaultValue = null;
   RepAcLinkID.ColumnName = "RepAcLinkID";
   ds.Tables[0].Columns.Add(RepAcLinkID);

   DataColumn LinkAcmastID = new DataColumn();
   LinkAcmastID.DataType = System.Type.GetType("System.String");
   LinkAcmastID.DefaultValue = null;
   LinkAcmastID.ColumnName = "LinkAcmastID";
   ds.Tables[0].Columns.Add(LinkAcmastID);

   DataColumn TotAchead = new DataColumn();
   TotAchead.DataType = System.Type.GetType("System.Int16");
   TotAchead.DefaultValue = 0;
   TotAchead.ColumnName = "TotAchead";
   ds.Tables[0].Columns.Add(TotAchead);

   DataColumn LinkLocID = new DataColumn();
   LinkLocID.DataType = System.Type.GetType("System.String");
   LinkLocID.DefaultValue = "";
   LinkLocID.ColumnName = "LinkLocID";
   ds.Tables[0].Columns.Add(LinkLocID);

   DataColumn LinkAcSubID = new DataColumn();
   LinkAcSubID.DataType = System.Type.GetType("System.String");
   LinkAcSubID.DefaultValue = "";
   LinkAcSubID.ColumnName = "LinkAcSubID";
   ds.Tables[0].Columns.Add(LinkAcSubID);

   if (paraTblCount == 0)
   {
    DataColumn Amount = new DataColumn();
    Amount.DataType = System.Type.GetType("System.Decimal");
    Amount.DefaultValue = 0;
    Amount.ColumnName = "Amount";
    ds.Tables[0].Columns.Add(Amount);

    ds.Tables[0].TableName = "Income";
    // Copy takes both the schema and the rows, so Expense only gets Amount and the other added
    // columns because the copy comes after they are added.
    DataTable dt = ds.Tables[0].Copy();
    dt.TableName = "Expense";
    ds.Tables.Add(dt);
   }
   else
   {
    DataColumn opBal = new DataColumn();
    opBal.DataType = System.Type.GetType("System.Decimal");
    opBal.DefaultValue = 0;
    opBal.ColumnName = "opBal";
    ds.Tables[0].Columns.Add(opBal);

    DataColumn Dr = new DataColumn();
    Dr.DataType = System.Type.GetType("System.Decimal");
    Dr.DefaultValue = 0;
    Dr.ColumnName = "Dr";
    ds.Tables[0].Columns.Add(Dr);

    DataColumn Cr = new DataColumn();
    Cr.DataType = System.Type.GetType("System.Decimal");
    Cr.DefaultValue = 0;
    Cr.ColumnName = "Cr";
    ds.Tables[0].Columns.Add(Cr);
   }
   return ds;
  }

  public DataSet turnOver(string condi, string fromDate, string toDate, string strLocID, string strSecID)
  {
   DataBase objDB = new DataBase();
   // Calls AcTrade three times per account with modes 0, 1 and 2, giving Balance, RandD_Dr and
   // RandD_Cr. ISNULL turns a null result into 0.
   string strSql = "SELECT account.AcMastId,  ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDate,@toDate,@locId,@secId,0),0) AS Balance " +
            ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDate,@toDate,@locId,@secId,1),0) AS RandD_Dr " +
            ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDate,@toDate,@locId,@secId,2),0) AS RandD_Cr " +
            ",account.refAcmastid "+
            ",refStartNode.isclosed  FROM Account "+
            " left join acmast refStartNode on account.refacmastid=refstartnode.acmastid " +
            " WHERE " + condi;

   DataSet dsTemp;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@fromDate", DbType.String, fromDate);
    objDB.addInParameter(cmd, "@toDate", DbType.String, toDate);
    objDB.addInParameter(cmd, "@locId", DbType.String, strLocID);
    objDB.addInParameter(cmd, "@secId", DbType.String, strSecID);
    dsTemp = objDB.ExecuteDataset(conn, cmd);
   }
   return dsTemp;
  }
  public DataSet turnOver(int balsheet, string fromDate, string toDate, string strLocID, string strSecID)
  {
   // Builds the filter from an integer, so the text can only be digits, for example
   // "account.balsheet=1".
   string condi = "account.balsheet=" + balsheet.ToString();
   return turnOver(condi, fromDate, toDate, strLocID, strSecID);
  }

  /// <summary>
  /// Returns the trimmed ywiseId of the live ywise row for the location on the given date. It
  /// returns an empty string when there is no row or the value is DBNull.
  /// </summary>
  public string getProfitNextYearByDtLoc(string yearEndDt, string strLocID)
  {
   DataBase objDB = new DataBase();
   string strSql = "SELECT ywiseId FROM Ywise WHERE Dt=@dt AND LocId=@locId AND R=0 AND T=0";
   string strVal = string.Empty;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@dt", DbType.String, yearEndDt);
    objDB.addInParameter(cmd, "@locId", DbType.String, strLocID);
    ((IDbCommand)cmd).Connection = conn;
    object objRes = cmd.ExecuteScalar();
    if ((objRes != System.DBNull.Value) && (objRes != null))
    {
     strVal = objRes.ToString().Trim();
    }
   }
   return strVal;
  }

  public void executeUpdateCmd(string strUpdateCommand)
  {
   DataBase objDB = new DataBase();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    // Runs the caller's statement text exactly as given, without parameters.
    objDB.ExecuteNonQuery(conn, CommandType.Text, strUpdateCommand);
   }
  }

  public DataSet getProfitNextYearList()
  {
   // The condition "1=1" returns every ywise row with R and T equal to zero.
   return getProfitNextYearList("1=1");
  }
  public DataSet getProfitNextYearList(string condi)
  {
   DataBase objDB = new DataBase();
   string strSql = "SELECT *  FROM ywise WHERE R=0 AND T=0 AND " + condi;
   DataSet dsTemp;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    dsTemp = objDB.ExecuteDataset(conn, CommandType.Text, strSql);
   }
   return dsTemp;
  }
  public DataSet getTrialBalance(string toDate, string strLocId, string strSecID, string condiString, string orderSting)
  {
   DataBase objDB = new DataBase();

   // A null location or section becomes "#ALL" before it is bound to the stored procedure.
   if (strLocId == null) { strLocId = "#ALL"; }
   if (strSecID == null) { strSecID = "#ALL"; }

   DataSet dsTemp;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getStoredProcCommand("getTrialBalance");
    cmd.CommandType = CommandType.StoredProcedure;
    objDB.addInParameter(cmd, "@tDate", DbType.DateTime, toDate);
    // The year start always comes from the current Settings location, not from the caller.
    objDB.addInParameter(cmd, "@yearStart", DbType.DateTime, Settings.locationInfo.yearStartDt);
    objDB.addInParameter(cmd, "@locId", DbType.String, strLocId);
    objDB.addInParameter(cmd, "@secId", DbType.String, strSecID);
    dsTemp = objDB.ExecuteDataset(conn, cmd);
   }
   return dsTemp;
  }
  public DataSet turnOverRandD(string condi, string fromDate, string toDate, string strLocID, string strSecID, bool calcOp)
  {
   DataBase objDB = new DataBase();
   string strSql = "SELECT AcMastId ";
   // calcOp only adds the OpBal column (AcTrade mode 0). Dr and Cr are always present, and the
   // same four parameters are bound either way.
   if (calcOp)
    strSql += ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDate,@toDate,@locId,@secId,0),0) AS OpBal ";
   strSql +=  ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDate,@toDate,@locId,@secId,1),0) AS Dr" +
            ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDate,@toDate,@locId,@secId,2),0) AS Cr " +
            " FROM Account WHERE " + condi;
   DataSet dsTemp;
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objDB.getSqlStringCommand(strSql);
    objDB.addInParameter(cmd, "@fromDate", DbType.String, fromDate);
    objDB.addInParameter(cmd, "@toDate", DbType.String, toDate);
    objDB.addInParameter(cmd, "@locId", DbType.String, strLocID);
    objDB.addInParameter(cmd, "@secId", DbType.String, strSecID);
    dsTemp = objDB.ExecuteDataset(conn, cmd);
   }
   return dsTemp;
  }
  public DataSet getFinalAcRanddDS()
  {
   // Passes 1 to get the single-table layout with opBal, Dr and Cr.
   return getFinalAcDS(1);
  }
  /// <summary>
  /// Fills REPACLINK, ordered by printorder, and REPACLINKDet into one DataSet. Both are filtered
  /// by the same acmastid, and no relation is added between them.
  /// </summary>
  public DataSet GetRepaclinkDS(string acmastid)
  {
   DataBase objDB = new DataBase();
   DataSet ds = new DataSet();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    System.Data.Common.DbCommand dbCmd1 = objDB.getSqlStringCommand("select repaclink.repaclinkid,dispname,dispnamek from repaclink where r=0 and t=0 and acmastid =@acmastid order by printorder");
    objDB.addInParameter(dbCmd1, "@acmastid", DbType.String, acmastid);
    System.Data.Common.DbCommand dbCmd2 = objDB.getSqlStringCommand("select repaclinkid,acheadid from repaclinkdet where r=0 and t=0 and acmastid =@acmastid ");
    objDB.addInParameter(dbCmd2, "@acmastid", DbType.String, acmastid);
    objDB.FillDataset(dbCmd1, ds, "REPACLINK");
    objDB.FillDataset(dbCmd2, ds, "REPACLINKDet");
    return ds;
   }
  }
  public DataSet GetProvisionEntry(string fromDate, string toDate, string strLocID,string strSecID,int provType)
  {
   DataBase objDB = new DataBase();
   DataSet ds = new DataSet();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    // Totals Dr and Cr per effect code and account pair. The date window on the master rows sits
    // inside the join condition.
    string sqlstr = " SELECT EffectCode, IncomeExpAcMastID, " +
              "BalsheetAcMastID, sum(Dr) Dr, sum(Cr) Cr" +
              " FROM ProvTrMast " +
                              " inner join ProvTrDet on ProvTrDet.ProvTrMastId=ProvTrMast.ProvTrMastID and " +
                              "ProvTrMast.FromDt>=@fromDt AND ProvTrMast.ToDt<=@toDt " +
                              " where ProvTrDet.R=0 and ProvTrDet.T=0 and VcTypeId=@vcTypeId ";
    // The match on "#all" ignores case, so "#ALL" also skips the filter. Each clause is added
    // under the same test as its parameter below, so every placeholder has a value.
    if (strLocID.ToLower()!="#all")
    {
     sqlstr += " and ProvTrMast.LocId=@locId ";
    }
    if (strSecID.ToLower() != "#all")
    {
     sqlstr += " and ProvTrMast.SecId=@secId ";
    }
    sqlstr += " group by EffectCode, IncomeExpAcMastID, BalsheetAcMastID";
    System.Data.Common.DbCommand dbCmd1 = objDB.getSqlStringCommand(sqlstr);
    
    objDB.addInParameter(dbCmd1, "@fromDt", DbType.String, fromDate);
    objDB.addInParameter(dbCmd1, "@toDt", DbType.String, toDate);
    if (strLocID.ToLower() != "#all")
    {
     objDB.addInParameter(dbCmd1, "@locId", DbType.String, strLocID);
    }
    if (strSecID.ToLower() != "#all")
    {
     objDB.addInParameter(dbCmd1, "@secId", DbType.String, strSecID);
    }
    // provType 1 and 0 each bind a fixed voucher type code. Any other value binds @vcTypeId
    // through the overload that passes no value.
    if (provType == 1)
    { objDB.addInParameter(dbCmd1, "@vcTypeId", DbType.String, "#401"); }
    else if (provType == 0)
    { objDB.addInParameter(dbCmd1, "@vcTypeId", DbType.String, "#403"); }
    else
    { objDB.addInParameter(dbCmd1, "@vcTypeId", DbType.String); }

    objDB.FillDataset(dbCmd1, ds, "ProvTrDet");
    return ds;
   }
  }
  /// <summary>
  /// Lists accounts whose AcActId is '#STOCKINHAND'.
  /// </summary>
  public DataSet getClStockAcList()
  {
   string strSql = "SELECT AcMastId, Account, Type, AcParentId, Pname, PrintOrder, Accountk" +
            "  FROM Account WHERE AcActId ='#STOCKINHAND'";
   DataSet dsTemp=null;
   DataBase objDB = new DataBase();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    dsTemp = objDB.ExecuteDataset(conn, CommandType.Text, strSql);
   }
   return dsTemp;
  }

  public string getTopFinYr()
  {
   // Returns the largest yearstartyr plus one. When Trig_CurAc has no rows, MAX gives NULL, which
   // comes back as DBNull, and the method returns an empty string.
   string strSql = "select MAX(yearstartyr)+1 from Trig_CurAc " + Settings.dbNoLockString;

   object objYrStart;
   DataBase objDB = new DataBase();
   using (System.Data.IDbConnection conn = objDB.GetConnection())
   {
    objYrStart = objDB.ExecuteScalar(conn, CommandType.Text, strSql);
   }
   if (objYrStart != null && objYrStart != System.DBNull.Value)
   {
    return objYrStart.ToString();
   }
   else
   {
    return string.Empty;
   }
  }

   public DataSet getYwiseEmptyDS()
  {
   DataSet ds;
   DataBase objBase = new DataBase();
   // The condition 1=2 matches no rows, so only the ywise schema comes back.
   string sql = "Select * from Ywise  where 1=2 ";
   using (IDbConnection conn = objBase.GetConnection())
   {
    ds = objBase.ExecuteDataset(conn, CommandType.Text, sql);
   }
   // The table is renamed to "ywise" and keyed on ywiseid, so rows added to it can be found by key
   // and the name matches the table that post passes to UpdateDataForHO.
   ds.Tables[0].TableName = "ywise";
   ds.Tables["ywise"].PrimaryKey = new DataColumn[] { ds.Tables["ywise"].Columns["ywiseid"] };
   return ds;
  }
  public void DeleteYwisebyLocid(string strYrEndDt, string strLocID)
  {
   DataBase objBase = new DataBase();
   // Deletes every ywise row for the location and date. It has no R or T filter and runs outside
   // any transaction.
   string sql = " delete from ywise  where locid= @locId and dt=@dt";
   using (IDbConnection conn = objBase.GetConnection())
   {
    System.Data.Common.DbCommand cmd = objBase.getSqlStringCommand(sql);
    objBase.addInParameter(cmd, "@locId", DbType.String, strLocID);
    objBase.addInParameter(cmd, "@dt", DbType.String, strYrEndDt);
    ((IDbCommand)cmd).Connection = conn;
    cmd.ExecuteNonQuery();
   }
  }
 }
}
