// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// A command: every Execute* is first logged, then answered from the loaded tables (see StandInServer).
    /// Writes change nothing and report 1 row.
    /// </summary>
    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();
        private StandInConnection connection;
        private string commandText = "";

        public StandInCommand()
        {
            CommandType = CommandType.Text;
            CommandTimeout = 30;
            UpdatedRowSource = UpdateRowSource.Both;
            DesignTimeVisible = true;
        }

        public StandInCommand(string commandText, StandInConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? ""; }
        }

        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public override bool DesignTimeVisible { get; set; }

        public new StandInParameterCollection Parameters => parameters;

        protected override DbParameterCollection DbParameterCollection => parameters;

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                if (value != null && !(value is StandInConnection))
                {
                    throw new InvalidCastException("The stand-in takes only a StandInConnection, not " + value.GetType().Name + ".");
                }
                connection = (StandInConnection)value;
            }
        }

        /// <summary>
        /// Any transaction is accepted, including one from another connection. SqlCommand throws
        /// InvalidOperationException when the transaction does not belong to the command's
        /// connection.
        /// </summary>
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Does nothing in this stub, whereas SqlCommand prepares the command on the server. Cancel
        /// below is likewise empty.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
        }

        protected override DbParameter CreateDbParameter() => new StandInParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new DataTableReader(Run("Reader"));

        public override object ExecuteScalar()
        {
            DataTable answer = Run("Scalar");
            return answer.Rows.Count == 0 ? null : answer.Rows[0][0];
        }

        /// <summary>1 for a write or a stored procedure, -1 for anything else (a SELECT).</summary>
        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                Run("NonQuery");
                return 1;
            }
            Log("NonQuery");
            return CommandType == CommandType.Text && StandInServer.IsWrite(CommandText) ? 1 : -1;
        }

        /// <summary>Logs the command, then answers it; a stored procedure's answer fills its output parameters.</summary>
        private DataTable Run(string method)
        {
            Log(method);
            DataTable answer = StandInServer.Answer(connection.Database, CommandText, CommandType);
            if (CommandType == CommandType.StoredProcedure && answer.Rows.Count > 0)
            {
                // Output parameters take their values from the first row of the loaded table,
                // matched by column name. In SQL Server the procedure itself sets them, so the
                // loaded table must carry one column per output parameter.
                DataRow row = answer.Rows[0];
                foreach (StandInParameter parameter in parameters)
                {
                    string column = StandInParameterCollection.Bare(parameter.ParameterName);
                    if (parameter.Direction != ParameterDirection.Input && answer.Columns.Contains(column))
                    {
                        parameter.Value = row[column];
                    }
                }
            }
            return answer;
        }

        private void Log(string method)
        {
            if (connection == null) throw new InvalidOperationException(method + ": the Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException(method + " requires an open connection.");
            var values = new List<KeyValuePair<string, object>>();
            foreach (StandInParameter parameter in parameters)
            {
                values.Add(new KeyValuePair<string, object>(parameter.ParameterName, parameter.Value));
            }
            StandInServer.Record(new LoggedCommand(connection.Database, CommandText, CommandType, method, values));
        }
    }
}
