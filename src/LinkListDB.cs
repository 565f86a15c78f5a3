/*
 * Computes opening, period and closing balances, per account, from Voucher rows for one AcSubID,
 * location and section, in a single SQL query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	public class LinkListDB
	{
	
		/// <summary>
		/// For each AcMastId, ClBal is Cr minus Dr up to strTDt, and Cr and Dr are the totals from
		/// strFDt to strTDt, excluding rows where AcMastId equals AcHeadId. OpBal = ClBal - Cr +
		/// Dr, so ClBal 500 with Cr 200 and Dr 50 gives 350. Only accounts with an Account row
		/// where linksub = 1 pass the HAVING test on 'xxx'.
		/// </summary>
		public DataSet getLinkedListByAcMastID(string strAcMastId, string strFDt, string strTDt, string strYrStartDt, string strLocID, string strSecID)
		{
			

			DataBase dataBase = new DataBase();

			string strQuery = " Select isnull(account.Account,'xxx') as Account ,Outersql.*,ISNULL(ClBal,0)-ISNULL(Cr,0)+ISNULL(Dr,0) as OpBal from"
							+ "  (select Distinct(Voucher.AcMAstID)as AcMastId,   sum(voucher.Cr)-sum(voucher.Dr) as ClBal"
							+ "  ,innerquery.Cr,InnerQuery.Dr from Voucher Left Join" 
							+ "  (  select acmast.AcMAstID, sum(voucher.Cr) as Cr, Sum(Voucher.Dr) as DR"
							+ " from acmast "
							+ " inner join Voucher on Voucher.AcMastId= AcMast.AcMastId " 
							+ "   where voucher.AcMastId <> Voucher.AcHeadId and voucher.r = 0 and voucher.t = 0 and  "
							+ " voucher.acsubid ='"  + sqlSafe(strAcMastId) + "' and Voucher.Dt >='"+ sqlSafe(strFDt) + "' and Voucher.Dt <= '"+ sqlSafe(strTDt) 
							+ "'  and voucher.LocID = '"+ sqlSafe(strLocID) + "' and Voucher.SecId ='"+ sqlSafe(strSecID) +"' "
							+ " group by acmast.AcMastId ) as InnerQuery " 
							+ " on Voucher.Acmastid = innerquery.acMastId"
							+ " Where Voucher.AcSubID = '" + sqlSafe(strAcMastId) + "' and voucher.Dt<='" + sqlSafe(strTDt) + "' and Voucher.T= 0 and Voucher.R = 0"
							+ " and Voucher.LocID = '" + sqlSafe(strLocID) + "' and Voucher.SecId = '" + sqlSafe(strSecID) + "'"
							+ " group by voucher.AcMastID,innerquery.Cr,InnerQuery.Dr"
							+ " ) as OuterSql "
							+ " left join Account on Outersql.AcMastId = account.AcmastId and Account.linksub = 1 "
							+ "group by account,Outersql.acmastid,clbal,Outersql.Cr,Outersql.DR "
							+ " having Account <>'xxx'";

			using (IDbConnection cn = dataBase.GetConnection())
			{
				 return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}

		private static string sqlSafe(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

	}
}
