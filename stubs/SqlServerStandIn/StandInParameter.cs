// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>A parameter with plain properties.</summary>
    public class StandInParameter : DbParameter
    {
        private string parameterName = "";
        private string sourceColumn = "";

        public StandInParameter()
        {
            DbType = DbType.String;
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public StandInParameter(string parameterName, object value) : this()
        {
            ParameterName = parameterName;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override int Size { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        /// <summary>
        /// Setting Value leaves DbType as it was. SqlParameter infers DbType from the value when no
        /// type was set explicitly.
        /// </summary>
        public override object Value { get; set; }
        public override byte Precision { get; set; }
        public override byte Scale { get; set; }

        public override string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value ?? ""; }
        }

        public override string SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value ?? ""; }
        }

        /// <summary>
        /// Always goes back to String. SqlParameter's ResetDbType instead infers the type again
        /// from Value.
        /// </summary>
        public override void ResetDbType() => DbType = DbType.String;

        public override string ToString() => ParameterName;
    }

    /// <summary>The parameters of a command; names match case-insensitively, with or without the leading @.</summary>
    public class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<StandInParameter> items = new List<StandInParameter>();

        public override int Count => items.Count;

        public override object SyncRoot => ((ICollection)items).SyncRoot;

        public new StandInParameter this[int index]
        {
            get { return items[index]; }
            set { items[index] = Check(value); }
        }

        public new StandInParameter this[string parameterName]
        {
            get { return (StandInParameter)GetParameter(parameterName); }
            set { SetParameter(parameterName, value); }
        }

        /// <summary>
        /// One parameter may be added twice or to several collections. SqlParameterCollection
        /// throws ArgumentException when the parameter already belongs to this or another
        /// collection.
        /// </summary>
        public override int Add(object value)
        {
            items.Add(Check(value));
            return items.Count - 1;
        }

        public StandInParameter Add(StandInParameter value)
        {
            items.Add(Check(value));
            return value;
        }

        public StandInParameter AddWithValue(string parameterName, object value) => Add(new StandInParameter(parameterName, value));

        public override void AddRange(Array values)
        {
            if (values == null) throw new ArgumentNullException("values");
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear() => items.Clear();

        public override bool Contains(object value) => IndexOf(value) >= 0;

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => items.GetEnumerator();

        public override int IndexOf(object value)
        {
            var parameter = value as StandInParameter;
            return parameter == null ? -1 : items.IndexOf(parameter);
        }

        public override int IndexOf(string parameterName)
        {
            string name = Bare(parameterName);
            return items.FindIndex(p => string.Equals(Bare(p.ParameterName), name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) => items.Insert(index, Check(value));

        public override void Remove(object value)
        {
            int index = IndexOf(value);
            if (index < 0) throw new ArgumentException("The parameter is not in this collection.", "value");
            items.RemoveAt(index);
        }

        public override void RemoveAt(int index) => items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => items.RemoveAt(Find(parameterName));

        protected override DbParameter GetParameter(int index) => items[index];

        protected override DbParameter GetParameter(string parameterName) => items[Find(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => items[index] = Check(value);

        protected override void SetParameter(string parameterName, DbParameter value) => items[Find(parameterName)] = Check(value);

        /// <summary>A parameter name without its leading @.</summary>
        internal static string Bare(string parameterName) => (parameterName ?? "").TrimStart('@');

        private int Find(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0) throw new IndexOutOfRangeException("No parameter named '" + parameterName + "' in this collection.");
            return index;
        }

        private static StandInParameter Check(object value)
        {
            if (value == null) throw new ArgumentNullException("value");
            var parameter = value as StandInParameter;
            if (parameter == null) throw new InvalidCastException("The stand-in takes only StandInParameter objects, not " + value.GetType().Name + ".");
            return parameter;
        }
    }
}
