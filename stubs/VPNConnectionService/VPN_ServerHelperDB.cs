// Plain stand-in for the head office's service (which these machines don't have), not the service.
// A call that names a class (with namespace), a method and its parameters runs that method by
// reflection in this process, so the head office's database is the same SQL Server stand-in.
// A class not in this process, such as the head office's business class BusinessRules.VPN_Helper,
// hands on to the DataAccess class of its name with the suffix DB (DataAccess.VPN_HelperDB), as the
// head office's business classes do.
// The other members answer plainly from what they are given: data sent is accepted when its first
// table has rows and kept for as long as the process runs, so that getUpdateDSDataForHoByID answers
// the DataSet that a sent row carried; the service is reachable, the server's time is the local time.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace VPNConnectionService
{
    /// <summary>
    /// Client of the head office's service, answering in this process.
    /// </summary>
    public class VPN_ServerHelperDB
    {
        /// <summary>
        /// Form of the server time that getHOServerDt hands back (the form the files write into SQL).
        /// </summary>
        private const string serverDtFormat = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// The rows of DataForHo and DataPForHo received, by their id.
        /// </summary>
        private static readonly Dictionary<string, DataRow> sentRows = new Dictionary<string, DataRow>();

        /// <summary>
        /// Sends a row of DataForHo; accepted when the first table has a row.
        /// </summary>
        public bool sendDataForHO(DataSet dataForHoDS)
        {
            return keep(dataForHoDS, "DataForHoId");
        }

        /// <summary>
        /// Sends a row of DataPForHo; accepted when the first table has a row.
        /// </summary>
        public bool sendDataPForHO(DataSet dataPForHoDS)
        {
            return keep(dataPForHoDS, "DataPForHoId");
        }

        /// <summary>
        /// Runs the named method and hands back its DataSet.
        /// </summary>
        public DataSet getDataSetFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            bool returnsVoid;
            return toDataSet(run(classWithNamespace, methodName, copyOf(objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named method; its ref and out values come back in objParameters.
        /// </summary>
        public void fillServerData(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
        }

        /// <summary>
        /// Runs the named method; true when it returns nothing, else its result as a bool.
        /// </summary>
        public bool fillServerDataWithStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return toBool(result, returnsVoid);
        }

        /// <summary>
        /// Runs the named method; true when it returns nothing, else its result as a bool.
        /// </summary>
        public bool getBranchDataSyncStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return toBool(result, returnsVoid);
        }

        /// <summary>
        /// Runs the named method and hands back its DataSet.
        /// </summary>
        public DataSet getServerDataByNotifyID(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            return toDataSet(run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named method and hands back its result as an int.
        /// </summary>
        public int getServerIntValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return isEmpty(result) ? 0 : Convert.ToInt32(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the named method and hands back its result as a string.
        /// </summary>
        public string getServerStringValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            return toText(run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named method and hands back its result as a decimal.
        /// </summary>
        public decimal getServerDecimalValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return isEmpty(result) ? 0m : Convert.ToDecimal(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the named method and hands back its result as a double.
        /// </summary>
        public double getServerDoubleValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return isEmpty(result) ? 0d : Convert.ToDouble(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The server's time: the named method's result, or the local time when no class is named.
        /// </summary>
        public DateTime getServerDateTime(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            if (string.IsNullOrEmpty(classWithNamespace))
            {
                return DateTime.Now;
            }
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return isEmpty(result) ? default(DateTime) : Convert.ToDateTime(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the named method and hands back its DataSet.
        /// </summary>
        public DataSet getServerDataSet(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            return toDataSet(run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named parameterless method and hands back its DataSet.
        /// </summary>
        public DataSet getServerDataSet(string classWithNamespace, string methodName)
        {
            bool returnsVoid;
            return toDataSet(run(classWithNamespace, methodName, new object[0], out returnsVoid));
        }

        /// <summary>
        /// Runs the named method; true when it returns nothing, else its result as a bool.
        /// </summary>
        public bool getServerBoolValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, argumentsOf(ref objParameters), out returnsVoid);
            return toBool(result, returnsVoid);
        }

        /// <summary>
        /// Sends data to the head office's business layer: runs the named method and hands back its result as a string.
        /// </summary>
        public string saveToBusiness(string classWithNamespace, string methodName, object[] objParameters)
        {
            bool returnsVoid;
            return toText(run(classWithNamespace, methodName, copyOf(objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named method and hands back its result as a string.
        /// </summary>
        public string getStringFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            bool returnsVoid;
            return toText(run(classWithNamespace, methodName, copyOf(objParameters), out returnsVoid));
        }

        /// <summary>
        /// Runs the named method and hands back its result as an int.
        /// </summary>
        public int getIntegerFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            bool returnsVoid;
            object result = run(classWithNamespace, methodName, copyOf(objParameters), out returnsVoid);
            return isEmpty(result) ? 0 : Convert.ToInt32(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Checks the branch with the head office: always "True" here.
        /// </summary>
        public string checkBranch(DateTime dtEntryDt)
        {
            return bool.TrueString;
        }

        /// <summary>
        /// Whether the head office's service can be reached: always here.
        /// </summary>
        public bool isVpnAvailable()
        {
            return true;
        }

        /// <summary>
        /// The head office's time (the local time) as "yyyy/MM/dd HH:mm:ss".
        /// </summary>
        public string getHOServerDt()
        {
            return DateTime.Now.ToString(serverDtFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The DataSet that the DataForHo row of that id carried in ByteData; an empty DataSet for an id never sent.
        /// </summary>
        public DataSet getUpdateDSDataForHoByID(string strDataForHoId)
        {
            DataSet updateDS = new DataSet();
            DataRow sent;
            lock (sentRows)
            {
                sentRows.TryGetValue(strDataForHoId ?? string.Empty, out sent);
            }
            if (sent != null && sent.Table.Columns.Contains("ByteData") && !sent.IsNull("ByteData"))
            {
                updateDS.ReadXml(new MemoryStream((byte[])sent["ByteData"]), XmlReadMode.ReadSchema);
            }
            return updateDS;
        }

        private static bool hasRows(DataSet ds)
        {
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Accepts the data sent when its first table has rows, and keeps each row by its id.
        /// </summary>
        private static bool keep(DataSet ds, string idColumn)
        {
            if (!hasRows(ds))
            {
                return false;
            }
            lock (sentRows)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    sentRows[row[idColumn].ToString()] = row;
                }
            }
            return true;
        }

        /// <summary>
        /// Arguments for a call by value: a copy, so the caller's array is left as it was.
        /// </summary>
        private static object[] copyOf(object[] objParameters)
        {
            return objParameters == null ? new object[0] : (object[])objParameters.Clone();
        }

        /// <summary>
        /// Arguments for a call by ref: the caller's array itself, so ref and out values land in it.
        /// </summary>
        private static object[] argumentsOf(ref object[] objParameters)
        {
            if (objParameters == null)
            {
                objParameters = new object[0];
            }
            return objParameters;
        }

        /// <summary>
        /// Runs classWithNamespace.methodName(args) in this process; ref and out values are written back into args.
        /// </summary>
        private static object run(string classWithNamespace, string methodName, object[] args, out bool returnsVoid)
        {
            Type type = findType(classWithNamespace);
            MethodInfo method = findMethod(type, methodName, args);
            returnsVoid = method.ReturnType == typeof(void);
            try
            {
                object target = method.IsStatic ? null : Activator.CreateInstance(type);
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static Type findType(string classWithNamespace)
        {
            if (string.IsNullOrEmpty(classWithNamespace))
            {
                throw new ArgumentException("No class named.", "classWithNamespace");
            }
            string dataClass = "DataAccess." + classWithNamespace.Substring(classWithNamespace.LastIndexOf('.') + 1) + "DB";
            foreach (string name in new[] { classWithNamespace, dataClass })
            {
                Type type = Type.GetType(name, false);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = type ?? assembly.GetType(name, false);
                }
                if (type != null)
                {
                    return type;
                }
            }
            throw new TypeLoadException("No loaded assembly has the class '" + classWithNamespace + "' or '" + dataClass + "'.");
        }

        /// <summary>
        /// The public method of that name and parameter count; among several, the one the arguments fit.
        /// </summary>
        private static MethodInfo findMethod(Type type, string methodName, object[] args)
        {
            List<MethodInfo> candidates = new List<MethodInfo>();
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name == methodName && !method.IsGenericMethodDefinition
                    && method.GetParameters().Length == args.Length)
                {
                    candidates.Add(method);
                }
            }
            if (candidates.Count > 1)
            {
                candidates = candidates.FindAll(method => fits(method, args));
            }
            if (candidates.Count == 1)
            {
                return candidates[0];
            }
            if (candidates.Count > 1)
            {
                throw new AmbiguousMatchException("Several methods " + type.FullName + "." + methodName + " fit the "
                    + args.Length + " arguments given.");
            }
            throw new MissingMethodException(type.FullName, methodName + " (with " + args.Length + " parameters)");
        }

        /// <summary>
        /// Whether each argument fits its parameter's type (null fits reference types, Nullable and out parameters).
        /// </summary>
        private static bool fits(MethodInfo method, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                if (parameterType.IsByRef)
                {
                    parameterType = parameterType.GetElementType();
                }
                if (args[i] == null)
                {
                    if (parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null && !parameters[i].IsOut)
                    {
                        return false;
                    }
                }
                else if (!parameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool isEmpty(object result)
        {
            return result == null || result is DBNull;
        }

        private static bool toBool(object result, bool returnsVoid)
        {
            if (returnsVoid)
            {
                return true;
            }
            return !isEmpty(result) && Convert.ToBoolean(result, CultureInfo.InvariantCulture);
        }

        private static string toText(object result)
        {
            return isEmpty(result) ? null : Convert.ToString(result, CultureInfo.InvariantCulture);
        }

        private static DataSet toDataSet(object result)
        {
            return isEmpty(result) ? null : (DataSet)result;
        }
    }
}
