/*
 * Returns lookup lists over the PipeProduct, PipeDim, PipeSize, PipeGauge, MakeMast and ItMast
 * tables. Each ...ByCondi method selects from one table where R=0 and T=0, then appends the
 * caller's condition and ORDER BY text verbatim. Both arguments must therefore be valid SQL
 * fragments for that table. Each ...Tree method takes no arguments and pairs every entry of one
 * table with the ItMast id combinations that reference it. getLengthTree and getItemProducts
 * return fixed lists. Every call opens its own connection through DataBase and returns the DataSet
 * from ExecuteDataset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;

namespace DataAccess
{
	public class ItemClassDB
	{
		public ItemClassDB()
		{
		}

        /// <summary>
        /// Returns product rows with StockCount, Mcolumn, Tcolumn, Type and ParentId. An empty
        /// commonCondiString or commonOrderString leaves a bare AND or ORDER BY, and the statement
        /// will not run.
        /// </summary>
        public DataSet getProductByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT PipeProductId,Name,Code,StockCount,Mcolumn,Tcolumn,Type,ParentId FROM PipeProduct WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        public DataSet getDimByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT PipeDimId,Name,Code,Type,ParentId FROM PipeDim WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// PipeDimId is returned under the alias dimId, the same alias the tree queries give
        /// ItMast.pipeDimId.
        /// </summary>
        public DataSet getSizeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT PipeSizeId,Name,Code,SizePara,Type,ParentId,PipeDimId as dimId FROM PipeSize WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Unlike the other lookups, gauges also carry gaugePara.
        /// </summary>
        public DataSet getGaugeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT PipeGaugeId,Name,Code,gaugePara,Type,ParentId FROM PipeGauge WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        public DataSet getMakeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT MakeMastId,Name,Code,Type,ParentId FROM MakeMast WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Returns distinct pipemtr values from ItMast. With SELECT DISTINCT, SQL Server accepts
        /// ORDER BY items only if they appear in the select list, so commonOrderString must order
        /// by pipemtr.
        /// </summary>
        public DataSet getLengthByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT  distinct pipemtr FROM ItMast WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

       
        /// <summary>
        /// Pairs each PipeDim entry with every distinct combination of make, product, gauge, size
        /// and dim ids found on the ItMast rows that use it. The GROUP BY covers every selected
        /// column and so acts as DISTINCT: two ItMast rows sharing all five ids give one row.
        /// </summary>
        public DataSet getDimTree()
        {
            DataBase dataBase = new DataBase();
            // PipeDim is the outer side of the RIGHT OUTER JOIN, but the WHERE test on ItMast.R
            // and ItMast.T rejects the NULLs of unmatched rows. As a result, only PipeDim rows
            // with R=0 and T=0 that are referenced by an ItMast row with R=0 and T=0 appear.
            string strQuery = "SELECT     PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN PipeDim ON ItMast.pipedimid = PipeDim.PipeDimId AND PipeDim.R = 0 AND  PipeDim.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0)  GROUP BY PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on PipeSize through ItMast.pipesizeid. The same join and
        /// filter rules decide which sizes appear.
        /// </summary>
        public DataSet getSizeTree()
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT     PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN PipeSize ON ItMast.pipesizeid = PipeSize.PipeSizeId AND PipeSize.R = 0 AND  PipeSize.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0)  GROUP BY PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on PipeGauge through ItMast.pipegaugeid.
        /// </summary>
        public DataSet getGaugeTree()
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT     Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN Pipegauge ON ItMast.pipegaugeid = Pipegauge.PipeGaugeId AND Pipegauge.R = 0 AND  Pipegauge.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0)  GROUP BY Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on MakeMast. MakeMastId appears twice, once from
        /// MakeMast and once from ItMast as makeId, and the join condition makes the two equal.
        /// </summary>
        public DataSet getMakeTree()
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT     MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId AND MakeMast.R = 0 AND  MakeMast.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0)  GROUP BY MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

        /// <summary>
        /// Returns distinct pipemtr values over all ItMast rows with R=0 and T=0. There is no ORDER
        /// BY, so the row order is not fixed.
        /// </summary>
        public DataSet getLengthTree()
        {
            DataBase dataBase = new DataBase();
            string strQuery = "SELECT    distinct pipemtr  from ItMast WHERE  (ItMast.R = 0) AND (ItMast.T = 0) ";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
            }
        }

		/// <summary>
		/// Returns products by id and name, sorted by Name, with Settings.dbNoLockString after the
		/// table name as in the stock queries.
		/// </summary>
		public DataSet getItemProducts()
		{
			string strQuery = "SELECT PipeProductid, Name FROM PipeProduct " + Settings.dbNoLockString
				+ " WHERE PipeProduct.R = 0 AND PipeProduct.T = 0 ORDER BY Name";
			DataBase dataBase = new DataBase();
			using (IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn, CommandType.Text, strQuery);
			}
		}
	}
}
