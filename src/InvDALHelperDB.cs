using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class InvDALHelperDB
    {

        public InvDALHelperDB()
        {
            
        }

        /// <summary>
        /// Method to gets the itemGroupLIst only from the itmast masters
        /// </summary>
        public DataSet getItemGroups()
        {
            

                // Create an instance of the Database
                DataBase dBase = new DataBase();

                string itmQry = "SELECT ItMast.ItMastID,ItMast.ItName FROM ItMast where ItMast.type=1 and ItMast.R=0 and ItMast.T = 0 ";

                // Fill the dataset 
                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);
                }           
        }

        /// <summary>
        /// This used to fillDataset for CitCode and ItName ( Item Name / Item Code ) to item search.
        /// </summary>       
        public DataSet getListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {            
            // Search order is name prefix, then code prefix, then the whole item list. The out
            // value says which one produced the rows: "ITNAME", "CITCODE" or empty for the
            // fallback.
            citCodeORitName = string.Empty;

            DataSet ds = new DataSet();
            // A null input is not equal to string.Empty, so it takes this branch. EscapeSqlValue
            // returns null, which concatenates as nothing, giving LIKE '%' and a match on every
            // name.
            if (itCodeOrName != string.Empty)
            {
                citCodeORitName = "ITNAME";
                ds = getItemListByName(itCodeOrName);

                // if not itname starts with the itcodeorname
                if (ds.Tables[0].Rows.Count == 0)
                {                   
                    // Reached only when no name starts with the input. The code search applies the
                    // same type, R, T and product filters as the name search.
                    ds = getItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }               
            }

            // The short-circuit matters here. With empty input, ds is still the new DataSet with
            // no tables, so ds.Tables[0] would throw; it is read only after a search has run.
            // Falling back also clears the out value, so an empty out value means the whole T = 0
            // list came back rather than a match.
            if ((itCodeOrName == string.Empty) || (ds.Tables[0].Rows.Count == 0))
            {
                // Unlike the two searches, this list ignores the product reference filter.
                ds = getItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;

        }
        
        /// <summary>
        /// Method to gets the itname only from the itmast masters
        /// </summary>
        private DataSet getItemListByName(string paraName)
        {
           
            DataBase dBase = new DataBase();

            // The trailing % makes this a prefix match, so "PIP" matches "PIPE 2IN". Quotes are
            // escaped, but % and _ in the input still act as LIKE wildcards.
            string itmQry = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,"
                + " ItMast.ItParentId,ItMast.SaleRate FROM ItMast " + Settings.dbNoLockString +  " "
                    + " where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 and ItMast.ItName like '" + EscapeSqlValue(paraName) + "%'";

            // If a product reference is set then filter by it
            if (Settings.locationInfo.itemProductRef != string.Empty)
            {
                // Applies only when a product reference is configured. getItemListByCode adds the
                // same filter, so both searches narrow the same way.
                itmQry = itmQry + " And itmast.PipeProductID = '" + Settings.locationInfo.itemProductRef + "'";
            }
            

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);
            }            
        }


        /// <summary>
        /// To Get Itmast Filtered By Condition
        /// </summary>
        /// <param name="strCondi">Condition String</param>
        /// <returns>Item Master</returns>
        public DataSet getByCondi(string strCondi)
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            // strCondi is appended after AND as SQL text, so it must be a complete boolean
            // expression over ItMast columns. An empty string leaves a dangling AND and the query
            // fails.
            string itmQry = "SELECT ItMast.ItMastID,ItMast.ItName,ItMast.CitCode,Itmast.UnitId, Itmast.hasItSub"
           + " FROM ItMast " + Common.Settings.dbNoLockString + " WHERE (ItMast.R = 0) AND (ItMast.T = 0) AND " + strCondi;

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);
            }            

        }

        /// <summary>
        /// To Get the item name by the item master id
        /// </summary>
        /// <param name="itMastID">The item master id</param>
        /// <returns>Item name</returns>
        public string getItNameByItmastId(string itMastID )
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = " SELECT ItMast.ItName FROM ItMast " + Common.Settings.dbNoLockString 
                                + " WHERE (Itmast.R = 0) and Itmast.ItMastId = '" + EscapeSqlValue(itMastID) + "'";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                // ExecuteScalar reads only the first column of the first row; with no matching row
                // it yields null and an empty name is returned. This lookup filters on R only, so
                // rows with any T value are still found.
                object objretVal = dBase.ExecuteScalar(dbConn, CommandType.Text, itmQry);

                // If return value not null then return as nema
                if (objretVal != null)
                {
                    // A DBNull name also converts to an empty string here.
                    return objretVal.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }

        }

        /// <summary>
        /// To Get the product list
        /// </summary>
        /// <returns>Product list</returns>
        public DataSet getProductList()
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = "SELECT PipeProductId,Name FROM PipeProduct " + Common.Settings.dbNoLockString 
            + " WHERE R = 0 and T = 0 AND Type = 2";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);
            }

        }

        /// <summary>
        /// Method to gets the ItAll only from the itall masters
        /// </summary>
        public DataSet getByItMastID( string itMastID)
        {            
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = "SELECT Itall.* FROM itall " + Common.Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND "
                             + " ItMastID = '" + EscapeSqlValue(itMastID) + "'";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                 return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);            
            }

        }

        /// <summary>
        /// Method to gets the C0ITCODE, ITNAME  and Id to item search.
        /// </summary>
        /// <Param name="itCodeORName">The item code or item name</param>
        public DataSet getIdItemNameByCodeORItname(string itCodeORName)
        {            
           // Create an instance of the Database
            DataBase dBase = new DataBase();
            
            DataSet ds = new DataSet();

            string itmQry = "SELECT ItMastID, ItName, CitCode FROM ItMast " + Common.Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND "
                            + " (Type = 2) ";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {            
                // Empty input runs no query and returns a DataSet with no tables, so callers must
                // check Tables.Count before reading Tables[0]. Null input is not caught here and
                // searches for an empty code.
                if (itCodeORName != string.Empty)
                {
                    // Exact code match first; both queries share the one open connection.
                    ds = dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry  + " AND ItMast.CitCode ='" + EscapeSqlValue(itCodeORName) + "'");

                    // If not citcode exitst then check for itName
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        // Exact name match, tried only when no code matched. Unlike
                        // getListByCodeOrItName there is no prefix or full-list fallback.
                        ds = dBase.ExecuteDataset(dbConn, CommandType.Text , itmQry + " AND ItMast.ItName = '" + EscapeSqlValue(itCodeORName) + "'");
                    }
                }                
            }

            return ds;
        }

        /// <summary>
        /// Method to gets the ItraceId And itemName by Barcode
        /// </summary>
        /// <param name="barcode">The barcode</param>
        public DataSet getItemListByBarCode(string barcode)
        {
            
                // Create an instance of the Database
                DataBase dBase = new DataBase();

                // Returns one row per live ItRefMast row carrying the barcode, so a barcode shared
                // by several batches returns several rows.
                string itmQry = "SELECT Itmast.ItmastId, ItMast.ItName, ItRefMast.itRefMastId,ItRefMast.TrackNo " +
                            " FROM ItMast INNER JOIN " +
                            " ItRefMast ON ItMast.ItMastID = ItRefMast.Itmastid " +
                            " WHERE Itmast.R = 0 AND Itmast.T = 0 AND ItRefMast.R = 0 " +
                            " AND ItRefMast.Barcode = '"+ EscapeSqlValue(barcode) +"'";

                // Fill the dataset 
                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                    
                }
            
        }
        
        /// <summary>
        /// Method to gets the ITNAME and Id to item search.
        /// </summary>
        /// <Param name="T">Whether to gets Permenant data or Temporary data</param>
        private DataSet getItemList(int T)
        {  
               // Create an instance of the Database
                DataBase dBase = new DataBase();

                // T is an int, so concatenating it cannot break the literal; the only caller here
                // passes 0.
                string itmQry = "SELECT ItMast.ItMastId,ItMast.CitCode,ItMast.ItName,ItMast.ItParentId,itmast.SaleRate FROM ItMast "
                    + Common.Settings.dbNoLockString +  " WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= " + T + "";

                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);                    
                }           
        }


        /// <summary>
        /// Function to Get Itcitcode or Itname
        /// </summary>
        /// <param name="paraCode">The Itcode or itName</param>
        /// <returns>Item code or itname masters</returns>
        private DataSet getItemListByCode(string paraCode)
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            string itmQry = string.Empty;

            itmQry = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId,ItMast.saleRate FROM ItMast " + Common.Settings.dbNoLockString
                + " where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 " +
                 " and ItMast.CitCode like '" + EscapeSqlValue(paraCode) + "%'";

            // If a product reference is set then filter by it
            if (Settings.locationInfo.itemProductRef != string.Empty)
            {
                itmQry = itmQry + " And itmast.PipeProductID = '" + Settings.locationInfo.itemProductRef + "'";
            }
            

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                 return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);            
            }
            
        }


        /// <summary>
        /// Method to gets the ItAll only from the itall masters
        /// </summary>   
        /// <param name="condi">The Condi</param>
        public DataSet getItAllListByCondi(string condi)
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            // condi is appended as SQL text after the R filter. Only R is filtered, so rows with
            // any T value come back.
            string itmQry= "SELECT ItName, ItParentId, CitCode, ItVatGrpId, ItMastID, UnitId, UnitName, "
                + " pipemtr,pipekg,StockCount FROM ItAll " + Common.Settings.dbNoLockString
                + " WHERE  ItAll.r= 0 and " + condi + "";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }            
        }

        /// <summary>
        /// Method to gets the ItemAll only by condition
        /// </summary>       
        /// <param name="strCondi">The Condition</param>
        public DataSet GetAllByCondi(string strCondi)
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();

            // The left join keeps items without a batch row. An item with several live ItRefMast
            // rows appears once per row. strCondi follows AND and must be a complete expression.
            string itmQry = "SELECT ItAll.ItMastID,ItAll.ItName,ItAll.CitCode,itall.unitid, itall.unitname,itrefmast.itrefmastid, itrefmast.TrackNo " +
                    " FROM Itall " + Common.Settings.dbNoLockString + " left join itrefmast " + Common.Settings.dbNoLockString + " on itall.itmastid = itRefMast.itmastid AND ItRefMast.R = 0 and ItRefMast.T = 0 WHERE (Itall.R = 0) AND (Itall.T = 0) AND " 
                     + " " + strCondi + "";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }
        }

        /// <summary>
        /// To check Itmast has. mutilunit = 1, single unit = 0
        /// </summary>
        public int getHasMultiUnit(string itmastID)
        {
            string itmQry = "SELECT HasMultiUnit FROM Itmast WHERE ITMASTID ='" + EscapeSqlValue(itmastID) + "'";
            int retVal = 0;
            DataBase dBase = new DataBase();
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                // Convert.ToInt32 turns a null scalar (no such item) into 0, so an unknown id
                // reads as single unit. A NULL HasMultiUnit value raises InvalidCastException
                // instead. No R or T filter is applied.
                retVal = Convert.ToInt32(dBase.ExecuteScalar(dbConn, CommandType.Text ,itmQry));                
            }
            
            return retVal;
        }
        

        /// <summary>
        /// Function to Get Single UNit
        /// </summary>
        public DataSet getSingleUnit(string itmastID)
        {
            DataBase dBase = new DataBase();

            // Takes the unit from ItMast.UnitId. The inner join drops the item when its unit row
            // is missing or has R or T other than 0.
            string itmQry = "SELECT ItMast.UnitId , Unit.UnitName, ItMast.HasMultiUnit " +
                    " FROM ItMast " + Common.Settings.dbNoLockString + " INNER JOIN Unit " + Common.Settings.dbNoLockString + " " +
                    " ON ItMast.UnitId = Unit.UnitId " +
                    " WHERE ItMast.R = 0 AND ItMast.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND "
                    + " ItMast.ItMastID = '" + EscapeSqlValue(itmastID) + "'";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }
            
        }


        /// <summary>
        /// To Get MultiUnits 
        /// </summary>
        /// <param name="itMastID"></param>
        public DataSet getMultiUnit(string itMastID)
        {
            DataBase dBase = new DataBase();

            // Takes the units from ItUnit rows. HasMultiUnit repeats on every row, so callers can
            // confirm which path applies.
            string itmQry = "SELECT ItUnit.UnitId, Unit.UnitName ,ItMast.HasMultiUnit " +
                    " FROM ItMast " + Common.Settings.dbNoLockString + " INNER JOIN ItUnit " + Common.Settings.dbNoLockString + " " +
                    " ON ItMast.ItMastID = ItUnit.ItMastId INNER JOIN " +
                    " Unit " + Common.Settings.dbNoLockString + " ON itunit.UnitId = Unit.UnitId " +
                    " WHERE ItMast.R = 0 AND ItMast.T = 0 AND ItUnit.R = 0 "
                    + " AND ItUnit.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND ItMast.ItMastID = '" + EscapeSqlValue(itMastID) + "'";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);                
            }
        }

        /// <summary>
        /// To Get The Itemmaster
        /// </summary>
        public DataSet getItems()
        {
            // Includes rows whatever their R and T values, sorted by name.
            string itmQry = "SELECT ITMASTID,ITNAME FROM ITMAST WHERE TYPE = 2 ORDER BY ITNAME";

            DataBase dBase = new DataBase();

            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text, itmQry);                
            }            

        }


        /// <summary>
        /// Gets the itemMaster from the database
        /// </summary>
        /// <param name="ds">The dataset in whcih to fill</param>
        /// <param name="itmastId">The itmast Id</param>
        public void fillItemMaster (DataSet ds, string itmastId)
        {
            DataBase dBase = new DataBase();

            // The ordering added below uses pname, so the selected ItMast columns must include it.
            string itmQry = "SELECT * from ItMast " + Common.Settings.dbNoLockString + " where Itmast.R=0 and Itmast.T=0 and (Itmast.Type=1 "
                            + " or Itmast.Type=2) ";

            // A null or empty id loads every type 1 and type 2 item with R and T at 0, instead of
            // one item.
            if ((itmastId != null) && (itmastId != string.Empty))
            {
                itmQry = itmQry + " AND ItMast.itmastId ='" + EscapeSqlValue(itmastId) + "'";                
            }

            // Order By
            itmQry += " Order By pname,ItName";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                // Results are mapped to a table named "ItMast" in the caller's dataset.
                dBase.FillDataset(dbConn, CommandType.Text ,itmQry, ds, new string[] {"ItMast"});
            }

        }
        
       
        /// <summary>
        /// Method to post the Dataset.
        /// </summary>        
        /// <param name="ds">The dataset to be updated</param>
        /// <param name="entry">Entry enum</param>
        public bool postOrder(DataSet ds, EntryEnum entry)
        {
            try
            {
                DataBase dBase = new DataBase();
                // Runs before the connection opens, so a failure here is also reported as
                // DALException.
                dBase.prepareDsForUpdationWithoutEDT(ds);

                using (IDbConnection dbConn = dBase.GetConnection())
                {
                    IDbTransaction dbTrans = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Only Add writes anything. For any other entry the empty transaction is
                    // committed and true is still returned.
                    if (entry == EntryEnum.Add)
                    {
                        dBase.UpdateDataset(ds, entry, dbTrans);
                    }

                    // Commit the Transaction
                    dbTrans.Commit();
                    // The method never returns false: it either returns true or throws.
                    return true;

                }
            
            }
            catch (Exception e)
            {
                // Every failure, including connection and commit errors, is rethrown as
                // DALException carrying the dataset.
                throw new DALException("Updataion failure", e, ds);
            }
        }        
        
        /// <summary>
        /// To Get The VatItClassList
        /// </summary>
        public DataSet getVatItClassList()
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();
            
            string itmQry =  " SELECT VatITclass.VatItClassId,VatITclass.Name,VatITclass.TaxRate "+
                                "FROM VatITclass WHERE VatITclass.R = 0 AND VatITclass.T = 0 ";

            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text ,itmQry);
                
            }
        }
        

        /// <summary>
        /// To Get The VatClasslist By VatParentID
        /// </summary>
        public DataSet getVatClassByParentID(string vatParentID)
        {
            string itmQry = "SELECT VatClassId, Name FROM VatClass " + Common.Settings.dbNoLockString 
                    + " WHERE TYPE =3 AND R = 0 AND T = 0 AND "
                    + " VATparentid ='"+ EscapeSqlValue(vatParentID) +"' ORDER BY Name";

            DataBase dBase = new DataBase();

            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text , itmQry);                
            }            

        }

        /// <summary>
        /// To Get The VatClasslist By TYPE =2
        /// </summary>
        public DataSet getVatClassHeads()
        {
            string itmQry = "SELECT VatClassId, Name FROM VatClass " + Common.Settings.dbNoLockString 
                            + "WHERE TYPE =2 AND R = 0 AND T = 0 ORDER BY Name";

            DataBase dBase = new DataBase();
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text , itmQry);                
            }            

        }
        
        /// <summary>
        /// Method gets the Itclassid from the tax rate
        /// </summary>
        public string getVatItClassId(double taxRate, string vcType)
        {
            DataBase dBase = new DataBase();

            string strCondi;           
            string retVal = string.Empty;

            strCondi = "SELECT VatITclass.* FROM VatITclass WHERE VatITclass.R = 0 AND VatITclass.T = 0 AND VatITclass.TaxRate = " + taxRate + "";

            // Fill the dataset
            DataSet ds = new DataSet();

            using (IDbConnection dbConn = dBase.GetConnection())
            {
                ds = dBase.ExecuteDataset(dbConn, CommandType.Text, strCondi);
            }

            // Only the first row is read when several classes share the rate. No row, or a vcType
            // not listed below, returns an empty string.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // "#3" and "#123" take the sale class; "#4", "#124" and "#41" take the purchase
                // class.
                switch (vcType)
                {
                    case "#3":
                    case "#123":
                        retVal = ds.Tables[0].Rows[0]["SaleClassId"].ToString();
                        break;
                    case "#4":
                    case "#124":
                        retVal = ds.Tables[0].Rows[0]["PurchaseClassId"].ToString();
                        break;
                    case "#41":
                        retVal = ds.Tables[0].Rows[0]["PurchaseClassId"].ToString();
                        break;
                }
            }

            return retVal;
        }

        #region Reports And Enquiry

        /// <summary>
        /// Method to gets the Voucher Wise Daily Transaction Report.
        /// </summary>
        /// <param name="fromDate">The from date</param>
        /// <param name="toDate">The to date</param>
        /// <param name="strLocation">The Location</param>
        /// <param name="strSubLocation">The Sub Location</param>
        /// <param name="condiString">The Condition string</param>
        /// <param name="orderString">The Order string</param>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation
            , string condiString, string orderString)
        {
            // Create an instance of the Database
            DataBase dBase = new DataBase();           
            

            // Format Condition String
            string locConString = "1=1";
            // "#ALL" means no location filter; the sub-location check below uses the same value.
            if (strLocation != "#ALL")
            {
                locConString = locConString + " AND Goodsmast.LOCID ='" + EscapeSqlValue(strLocation) + "'";
            }

            if (strSubLocation != "#ALL")
            {
                locConString = locConString + " AND Goodsmast.SECID ='" + EscapeSqlValue(strSubLocation) + "'";
            }

            // Upper-casing first lets the case-sensitive Replace catch BillMast in any casing.
            // Callers can then write conditions against BillMast names and have them run on
            // GoodsMast. Quoted values inside the condition are upper-cased too, and a null
            // condition string throws here.
            condiString = condiString.ToUpper();
            condiString = condiString.Replace("BILLMAST","goodsmast");

            // Must be non-null and non-empty, since it is placed straight after ORDER BY.
            orderString = orderString.ToUpper();
            orderString = orderString.Replace("BILLMAST", "GOODSMAST");
                                 
            
            // Both date bounds are inclusive and compared as escaped text. Inner joins drop
            // vouchers lacking a GoodsAdd, Nomast, voucher type, location or section row; account
            // and sub-account are optional.
            string itmqrw = "SELECT GoodsMast.GoodsMastId,GoodsMast.DT,GoodsMast.Totamt AS CR,GoodsMast.BILLNO, GoodsMast.RefNo, GoodsMast.LocId, GoodsMast.SecId, " +
                              " GoodsMast.REMARK As Narration,GoodsMast.mid, GoodsAdd.NAME, GoodsMast.AcsubId, GoodsMast.AcheadId, GoodsMast.Pfix,GoodsMast.Vcno,GoodsMast.Sfix, " +
                              " ISNULL(ACCOUNT.PFIX,' ') AS ACPFIX,ISNULL(ACSUB.ACCOUNT,' ') AS SUBNO, " +
                              " ISNULL(ACCOUNT.PFIX,'') + '-' + ISNULL(GoodsAdd.Name,'') AS PARTICULARS, " +
                              " Nomast.Abrv,VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix, " +
                              " LocSec.Name AS LOCNAME,LocSec_A.NAME AS SecName " +
                              " FROM " +
                              " GoodsMast  INNER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId " + 
                              " AND GoodsAdd.R = 0 " +
                              " LEFT OUTER JOIN Account ON GoodsMast.AcmastId = Account.AcMastId " +
                              " LEFT OUTER JOIN Acsub ON  GoodsMast.AcsubId = Acsub.acmastid " +
                              " INNER JOIN Nomast ON GoodsMast.NomastId = Nomast.NomastId AND Nomast.R = 0 " +
                              " INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillTypeID " +
                              " INNER JOIN LOCSEC ON GoodsMast.LocId = LOCSEC.locsecId AND LocSec.R = 0 " +
                              " INNER JOIN LOCSEC LOCSEC_A ON GoodsMast.SecId = LocSec_A.LocSecID AND LocSec_A.R = 0 " +
                              " WHERE GoodsMast.T = 0 AND GoodsMast.R = 0 AND " + locConString + " AND "
                              + condiString + " AND GoodsMast.Dt >='" + EscapeSqlValue(fromDate) + "' AND GoodsMast.Dt <='"
                              + EscapeSqlValue(toDate) + "' ORDER BY " + orderString + "";
                   
            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                return dBase.ExecuteDataset(dbConn, CommandType.Text, itmqrw);                
            }           
        }

        #endregion

        #region Barcode

        /// <summary>
        /// Gets the barcode details from itelement
        /// </summary>
        /// <param name="barcode">The bar code</param>
        /// <param name="locId">The location Id</param>
        public DataSet getItBarCodeTrackNoList(string barcode, string locId)
        {
            // Null or empty location means all locations, using the same "#ALL" value checked
            // below.
            locId = (locId == null || locId == string.Empty) ? "#ALL" : locId;

            // Batch Wise Balance
            string batchbal = "(SELECT Trig_CurItem.ItRefmastId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty " +
                  " FROM Trig_CurItem INNER JOIN " +
                  " ItRefMast ON  Trig_CurItem.ItRefmastId = ItRefMast.ItRefmastId " +
                  " WHERE ItRefMast.BarCode = '" + EscapeSqlValue(barcode) + "'";

            // The location filter goes into both the balance subquery and the outer query, so
            // balances and batches come from the same location.
            if (locId != "#ALL")
            {
                batchbal = batchbal + " AND Trig_CurItem.LocId = '" + EscapeSqlValue(locId) + "'";
            }
            
            // Summing per ItRefmastId gives one balance row per batch, so the left join below
            // cannot duplicate batches.
            batchbal = batchbal + " AND ItRefMast.R = 0 GROUP BY Trig_CurItem.ItRefmastId "
                                    + " ) AS BatchBalance";

            // The left join keeps batches with no balance rows, reported as 0 through ISNULL.
            string itrefQry = "SELECT ItRefmast.ItmastId,ItMast.ItName,ItRefmast.TrackNo, ItRefMast.Barcode,"
            + " ISNULL(BatchBalance.PhyBalQty,0) AS PhyBalQty,ItRefmast.ItRefmastId, ItRefmast.SaleRate,ItRefmast.PurchRate,ItRefmast.ExpDt " +
            " FROM ItRefmast INNER JOIN Itmast ON ItRefmast.ItMastId = Itmast.ItMastId " +
            " LEFT OUTER JOIN " + batchbal + " ON ItRefmast.ItRefmastId = BatchBalance.ItRefmastId " +
            " WHERE ItRefmast.BarCode ='" + EscapeSqlValue(barcode) + "' " +
            " AND ItRefMast.R = 0 AND ItRefMast.T = 0 AND Itmast.R = 0 AND Itmast.T = 0";

            if (locId != "#ALL")
            {
                itrefQry = itrefQry + " AND ItRefMast.LocId ='" + EscapeSqlValue(locId) + "'";
            }

            DataSet retds = null;
            DataBase dBase = new DataBase();

            using (IDbConnection dbConn = dBase.GetConnection())
            {               
                      
                    // Batches with stock sort first and zero balances last, each group oldest Dt
                    // first.
                    retds = dBase.ExecuteDataset(dbConn, CommandType.Text ,itrefQry + " ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");                    
                    
            }
            return retds;
        }
        

        #endregion

        #region VatClassGroup
        
        /// <summary>
        /// Method to gets the VatClassGrp only from the VatClassGrp masters.
        /// </summary>
        public DataSet getItVatGrp()
        {
            DataBase dBase = new DataBase();
            string itmQry = "SELECT ItVatGrpId, Name FROM ItvatGrp " + Common.Settings.dbNoLockString 
                + " WHERE R = 0 AND T = 0 ORDER BY NAME";
            DataSet ds = new DataSet();
            // Fill the dataset 
            using (IDbConnection dbConn = dBase.GetConnection())
            {
                ds = dBase.ExecuteDataset(dbConn, CommandType.Text , itmQry);
                                    
            }
            return ds;
        }        

        #endregion

        #region GST

        /// <summary>
        /// To get the gst data
        /// </summary>        
        /// <param name="tradeType">The tradeType</param>
        /// <param name="wefDt">The Date </param>        
        public DataSet getGSTData(string taxActID ,string tradeType , string wefDt , string statecode)
        {
            wefDt = Common.Utility.CleanDate(wefDt);

            // For each VatClass under tradeType, CROSS APPLY picks one ItVatGrpDet row for the tax
            // act and state. It takes the latest WefDt not after wefDt, and the highest Tno when
            // dates tie. Heads with no such row are dropped from the result, not returned with
            // nulls.
            string itQry = "select v.Name,taxds.* from VatClass as v " 
                            + " cross apply " 
                            + " (SELECT TOP 1 VatClass.TaxRate, VatClass.inputTaxAcmastid, VatClass.inputTaxAcSubid, "
                            + " VatClass.outputTaxAcmastid, VatClass.outputTaxAcsubid, ITVatGrpDet.VatClassID,ItVatGrpDet.TaxActId,ITVatGrpDet.VatclassHeadId "
                            + " , ItVatGrpDet.ItVatGrpDetId "
                            + " FROM ItVatGrp INNER JOIN "  
                            + " ItVatGrpDet ON ItVatGrp.ItVatGrpId = ItVatGrpDet.ItVatGrpId " 
                            + " INNER JOIN VatClass ON ITVATGRPDET.VatClassId = VatClass.VatClassId " 
                            + " AND VatClass.R = 0 AND VatClass.T = 0 "
                            + " WHERE ItVatGrpDet.VatClassHeadId = v.VatClassId and "
                            + " ITVATGRP.R = 0 and ITVATGRP.t = 0 and ITVATGRPDET.R = 0 AND ITVATGRPDET.T = 0 AND "
                            + " ItVatGrpDet.TaxActId ='" + EscapeSqlValue(taxActID) + "' AND ItVatGrpDet.WefDt <='" + EscapeSqlValue(wefDt) + "' and ITVatGrp.StateCode ='"+ EscapeSqlValue(statecode) +"' " 
                            + " ORDER BY ItVatGrpDet.WefDt desc,ItVatGrpDet.Tno DESC) as taxds "
                            + " where v.VATparentid  ='"+ EscapeSqlValue(tradeType) +"'";

            DataBase dBase = new DataBase();
            DataSet ds = new DataSet();

            using (IDbConnection dbConn = dBase.GetConnection())
            {
                ds = dBase.ExecuteDataset(dbConn, CommandType.Text, itQry);

            }

            return ds;
        }
        #endregion

        /// <summary>
        /// Escapes single quotes in a value placed inside a quoted sql literal
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so the value cannot end the literal early, e.g. 5' PIPE
            // becomes 5'' PIPE. Null passes through as null, and concatenating null into the query
            // yields an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

    }

    
}
