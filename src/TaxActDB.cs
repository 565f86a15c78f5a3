/*
 * Reads and writes TaxAct records. post saves a TaxActDS in one transaction: it tracks the change,
 * copies the TaxAct name into the LogMast row as its description, then writes TaxAct and its HO
 * copy. The other methods each run a single query on their own connection. They provide lists
 * filtered on the R and T flags, lookups of a tax code, a tax act name or an item's TaxActId, and
 * the rate history of a tax act joined to its VAT classes and accounts.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for TaxActDB.
    /// </summary>
    public class TaxActDB
    {
        /// <summary>
        /// Any exception is rethrown as is, and the finally block disposes the transaction whether
        /// or not Commit was reached.
        /// </summary>
        public bool post(TaxActDS taxActDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction dbTran = null;
            try
            {
                db.prepareDsForUpdation(taxActDS, "TaxAct", entry);
                using (System.Data.IDbConnection dbCon = db.GetConnection())
                {
                    dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    db.TrackUpdate(taxActDS, entry, dbTran, "TaxAct", "TaxActId");
                    // LogMast and TaxAct must each have a row at index 0, or this line throws and
                    // nothing commits. The log description is always the Name of the tax act being
                    // saved.
                    taxActDS.Tables["LogMast"].Rows[0]["LogDesc"] = taxActDS.Tables["TaxAct"].Rows[0]["Name"];
                    db.UpdateDataset(taxActDS, entry, dbTran, "TaxAct", "TaxActId");
                    db.UpdateDataForHO(taxActDS, entry, dbTran, "TaxAct", "TaxActId");
                    dbTran.Commit();
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (dbTran != null)
                    dbTran.Dispose();
            }
        }

        public void fillByID(TaxActDS taxActDS, string taxActID)
        {
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                db.FillDatasetByID(taxActDS, dbCon, "TaxActId", taxActID);
            }
        }

        /// <summary>
        /// An empty id returns every row with R = 0, whatever its T value. A null id is not equal
        /// to string.Empty, so it takes the filter branch and matches TaxActID = ''.
        /// </summary>
        public DataSet getEntityProperty(string taxActID)
        {
            string strCmd = " SELECT TaxAct.* FROM TaxAct " + Settings.dbNoLockString + " WHERE TaxAct.R = 0";

            if (taxActID != string.Empty)
            {
                strCmd = strCmd + " AND TaxAct.TaxActID = '" + (taxActID ?? string.Empty).Replace("'", "''") + "'";
            }
            DataSet tDs;

            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }

            return tDs;
        }

        /// <summary>
        /// Returns live rows only. A non-empty filter is appended after AND as raw SQL, and the
        /// result is sorted by name.
        /// </summary>
        public DataSet getTaxAcActList(string filtercondistring)
        {
            DataBase db = new DataBase();
            string strSQL = "SELECT TaxAct.TaxActID,TaxAct.TaxCode,TaxAct.Name" +
                            " FROM  TaxAct " + Settings.dbNoLockString + " WHERE " +
                            " TaxAct.T = 0 AND TaxAct.R = 0 ";
            if (!string.IsNullOrEmpty(filtercondistring))
            {
                strSQL = strSQL + " AND " + filtercondistring;
            }
            strSQL = strSQL + " ORDER BY TaxAct.name";
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strSQL);
            }
            return tDs;

        }

        /// <summary>
        /// Filters only on R = 0, so rows with any T value are returned. The T column is included
        /// so the caller can tell them apart.
        /// </summary>
        public DataSet getTaxAcActListByCondi(string filtercondistring)
        {
            DataBase db = new DataBase();
            string strSQL = "SELECT TaxActId, TaxCode, Name, T, Remarks" +
                            " FROM  TaxAct " + Settings.dbNoLockString + " WHERE  R = 0 ";
            if (!string.IsNullOrEmpty(filtercondistring))
            {
                strSQL = strSQL + " AND " + filtercondistring;
            }
            strSQL = strSQL + " ORDER BY TaxAct.Name";
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strSQL);
            }
            return tDs;

        }

        /// <summary>
        /// Returns rows with R = 0 and GS = 'G', sorted by name.
        /// </summary>
        public DataSet getHSNCodeList()
        {
            string strCmd = " SELECT TaxAct.* FROM TaxAct " + Settings.dbNoLockString + " WHERE TaxAct.R = 0 and TaxAct.GS='G'  ORDER BY TaxAct.name";
            DataSet tDs;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }

        /// <summary>
        /// Returns the TaxCode of the live tax act as text. When the scalar is null, the result is
        /// string.Empty; a DBNull code also becomes an empty string through ToString.
        /// </summary>
        public string getTaxCodeByTaxActId(string strTaxActId)
        {
            string strCmd = " SELECT TaxCode FROM TaxAct " + Settings.dbNoLockString + " WHERE R=0 AND T=0 AND TaxActID ='" + (strTaxActId ?? string.Empty).Replace("'", "''") + "'";
            object strTAxCode;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                strTAxCode = db.ExecuteScalar(dbCon, CommandType.Text, strCmd);
            }
            if (strTAxCode != null)
            {
                return strTAxCode.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public DataSet getTaxAcAct()
        {
            DataBase db = new DataBase();
            string strSQL = " SELECT TaxActID,Name,TaxCode FROM  TaxAct " + Settings.dbNoLockString + " WHERE " +
                            " T = 0 AND R = 0 ORDER BY TaxAct.name";
            DataSet tDs;
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strSQL);
            }
            return tDs;

        }

        /// <summary>
        /// No R or T filter here, so any row with this id supplies the name. A null scalar gives
        /// string.Empty.
        /// </summary>
        public string getTaxActName(string taxactid)
        {
            string strCmd = "select name from TaxAct " + Settings.dbNoLockString + " where TaxActID ='" + (taxactid ?? string.Empty).Replace("'", "''") + "'";
            object strTaxname;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                strTaxname = db.ExecuteScalar(dbCon, CommandType.Text, strCmd);
            }
            if (strTaxname != null)
            {
                return strTaxname.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Rates are listed newest WefDt first. VatClass_1, joined on VatClassHeadId, supplies the
        /// TAxName column. The inner joins drop detail rows whose class, head class or tax act is
        /// missing. The left joins keep classes without input or output accounts, leaving those
        /// account columns null.
        /// </summary>
        public DataSet getGstTaxSettingList(string taxActID)
        {
            string strCmd = "SELECT ItVatGrpDet.ItVatGrpDetID, ItVatGrpDet.MID, ItVatGrpDet.ItVatGrpId, ItVatGrpDet.TaxRate, ItVatGrpDet.WefDt, ItVatGrpDet.TaxActId, VatClass_1.Name As TAxName, Account.Account As InputAccount,  Account.AcMastId, VatClass.outputTaxAcmastid, VatClass.inputTaxAcmastid, Account_1.Account AS  OutPutAccount,  TAxAct.TAxCode FROM ItVatGrpDet INNER JOIN  VatClass AS VatClass_1 ON ItVatGrpDet.VatClassHeadId = VatClass_1.VatClassId INNER JOIN  VatClass ON ItVatGrpDet.VatClassId = VatClass.VatClassId INNER JOIN  TaxAct ON ItVatGrpDet.TaxActId = TaxAct.TaxActId LEFT OUTER JOIN  Account ON VatClass.inputTaxAcmastid = Account.AcMastId LEFT OUTER JOIN  Account AS Account_1 ON VatClass.outputTaxAcmastid = Account_1.AcMastId  where " +
                            " itvatgrpdet.r=0 AND itvatgrpdet.T= 0 AND itvatgrpdet.taxactid ='" + (taxActID ?? string.Empty).Replace("'", "''") + "' order by itvatgrpdet.wefdt desc";

            DataSet tDs;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }

            return tDs;
        }

        /// <summary>
        /// Returns the item's TaxActId as text, or string.Empty when the scalar is null.
        /// </summary>
        public string getItemTaxActId(string itmastid)
        {
            string strCmd = "Select TaxActId FROM ItMast " + Settings.dbNoLockString + " WHERE ItMastId ='" + (itmastid ?? string.Empty).Replace("'", "''") + "'";
            object taxActId;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                taxActId = db.ExecuteScalar(dbCon, CommandType.Text, strCmd);
            }
            if (taxActId != null)
            {
                return taxActId.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
