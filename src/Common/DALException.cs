using System;
using System.Data;

namespace Common
{
    /// <summary>
    /// A failure of the data layer, with the DataSet that was being worked on.
    /// </summary>
    [Serializable]
    public class DALException : Exception
    {
        private DataSet dataSet;

        public DALException(string message, Exception inner, DataSet ds)
            : base(message, inner)
        {
            dataSet = ds;
        }

        public DataSet DataSet
        {
            get { return dataSet; }
        }
    }
}
