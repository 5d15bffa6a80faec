// Replaces SubSonic's query builders (missing from the embedded copy): SELECT, INSERT, UPDATE and
// DELETE statements over one table, every value passed as a parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Schema;

namespace GalmeZa.External.SubSonic.Query
{
    public class QueryParameter
    {
        public string ParameterName { get; set; }
        public object ParameterValue { get; set; }
        public DbType? DataType { get; set; }
    }

    public class QueryCommand
    {
        public QueryCommand(string sql, IDataProvider provider)
        {
            CommandSql = sql;
            Provider = provider;
            Parameters = new List<QueryParameter>();
        }

        public string CommandSql { get; set; }
        public IDataProvider Provider { get; private set; }
        public List<QueryParameter> Parameters { get; private set; }

        public void AddParameter(string name, object value, DbType? dataType)
        {
            Parameters.Add(new QueryParameter { ParameterName = name, ParameterValue = value, DataType = dataType });
        }
    }

    /// <summary>One condition: [column] comparison @value, joined to the one before by its type.</summary>
    public class Constraint
    {
        public Constraint(ConstraintType condition, string columnName, string comparison, object value)
        {
            Condition = condition;
            ColumnName = columnName;
            Comparison = comparison;
            ParameterValue = value;
        }

        public ConstraintType Condition { get; set; }
        public string ColumnName { get; set; }
        public string Comparison { get; set; }
        public object ParameterValue { get; set; }
    }

    public class Aggregate
    {
        public Aggregate(string columnName, AggregateFunction function)
        {
            ColumnName = columnName;
            Function = function;
        }

        public string ColumnName { get; private set; }
        public AggregateFunction Function { get; private set; }

        /// <summary>
        /// A GroupBy aggregate gives only the bracketed column, and GetCommand writes no GROUP BY
        /// clause, unlike SubSonic, which adds one for GroupBy aggregates.
        /// </summary>
        public override string ToString()
        {
            var column = "[" + ColumnName + "]";
            switch (Function)
            {
                case AggregateFunction.GroupBy: return column;
                case AggregateFunction.StDev: return "STDEV(" + column + ")";
                case AggregateFunction.Var: return "VAR(" + column + ")";
                default: return Function.ToString().ToUpperInvariant() + "(" + column + ")";
            }
        }
    }

    public class SqlQuery : ISqlQuery
    {
        protected readonly IDataProvider _provider;
        protected readonly List<KeyValuePair<IColumn, object>> _values = new List<KeyValuePair<IColumn, object>>();

        public SqlQuery(IDataProvider provider, QueryType queryType)
        {
            _provider = provider;
            QueryType = queryType;
            Constraints = new List<Constraint>();
        }

        public QueryType QueryType { get; private set; }
        public ITable FromTable { get; set; }
        public List<Constraint> Constraints { get; set; }

        public SqlQuery From(string tableName)
        {
            FromTable = _provider.FindTable(tableName);
            if (FromTable == null)
                throw new InvalidOperationException("Unknown table " + tableName);
            return this;
        }

        public SqlQuery From<T>()
        {
            return From(typeof(T).Name);
        }

        public SqlQuery Where(string columnName, object value)
        {
            Constraints.Add(new Constraint(Constraints.Count == 0 ? ConstraintType.Where : ConstraintType.And, columnName, "=", value));
            return this;
        }

        protected virtual string SelectList { get { return "*"; } }

        private string Parameter(QueryCommand cmd, object value, IColumn column)
        {
            var name = "@p" + cmd.Parameters.Count;
            cmd.AddParameter(name, value, column == null ? (DbType?)null : column.DataType);
            return name;
        }

        public QueryCommand GetCommand()
        {
            var cmd = new QueryCommand(null, _provider);
            var sql = new StringBuilder();
            var table = FromTable.QualifiedName;
            switch (QueryType)
            {
                case QueryType.Select:
                    sql.Append("SELECT ").Append(SelectList).Append(" FROM ").Append(table);
                    break;
                case QueryType.Delete:
                    sql.Append("DELETE FROM ").Append(table);
                    break;
                case QueryType.Insert:
                    sql.Append("INSERT INTO ").Append(table).Append(" (")
                        .Append(string.Join(", ", _values.Select(v => v.Key.QualifiedName))).Append(") VALUES (")
                        .Append(string.Join(", ", _values.Select(v => Parameter(cmd, v.Value, v.Key)))).Append(")");
                    break;
                case QueryType.Update:
                    sql.Append("UPDATE ").Append(table).Append(" SET ")
                        .Append(string.Join(", ", _values.Select(v => v.Key.QualifiedName + " = " + Parameter(cmd, v.Value, v.Key))));
                    break;
            }
            foreach (var c in Constraints)
            {
                sql.Append(c == Constraints[0] ? " WHERE " : c.Condition == ConstraintType.Or ? " OR " : " AND ");
                var column = FromTable.GetColumn(c.ColumnName);
                var columnSql = column == null ? "[" + c.ColumnName + "]" : column.QualifiedName;
                if (c.ParameterValue == null && (c.Comparison == "=" || c.Comparison == "<>"))
                    sql.Append(columnSql).Append(c.Comparison == "=" ? " IS NULL" : " IS NOT NULL");
                else
                    sql.Append(columnSql).Append(" ").Append(c.Comparison).Append(" ").Append(Parameter(cmd, c.ParameterValue, column));
            }
            cmd.CommandSql = sql.ToString();
            return cmd;
        }

        public string BuildSqlStatement()
        {
            return GetCommand().CommandSql;
        }

        public int Execute()
        {
            return _provider.ExecuteQuery(GetCommand());
        }

        public IDataReader ExecuteReader()
        {
            return _provider.ExecuteReader(GetCommand());
        }
    }

    /// <summary>
    /// Builds only a SELECT from one table with WHERE conditions, unlike SubSonic's Select, which
    /// also offers joins, ordering, TOP and paging.
    /// </summary>
    public class Select : SqlQuery
    {
        private readonly string _selectList;

        public Select(IDataProvider provider) : base(provider, QueryType.Select)
        {
            _selectList = "*";
        }

        public Select(IDataProvider provider, params string[] columns) : base(provider, QueryType.Select)
        {
            _selectList = columns.Length == 0 ? "*" : string.Join(", ", columns.Select(c => "[" + c + "]"));
        }

        public Select(IDataProvider provider, params Aggregate[] aggregates) : base(provider, QueryType.Select)
        {
            _selectList = string.Join(", ", aggregates.Select(a => a.ToString()));
        }

        protected override string SelectList { get { return _selectList; } }
    }

    public class Insert : SqlQuery
    {
        public Insert(IDataProvider provider) : base(provider, QueryType.Insert) { }

        public Insert Into(ITable table)
        {
            FromTable = table;
            return this;
        }

        public Insert Value(string columnName, object value)
        {
            _values.Add(new KeyValuePair<IColumn, object>(FromTable.GetColumn(columnName), value));
            return this;
        }
    }

    public class Update<T> : SqlQuery where T : new()
    {
        public Update(IDataProvider provider) : base(provider, QueryType.Update)
        {
            From<T>();
        }

        public Update<T> Set(string columnName, object value)
        {
            _values.Add(new KeyValuePair<IColumn, object>(FromTable.GetColumn(columnName), value));
            return this;
        }
    }

    public class Delete<T> : SqlQuery where T : new()
    {
        public Delete(IDataProvider provider) : base(provider, QueryType.Delete) { }
    }
}
