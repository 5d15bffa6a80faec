// Replaces SubSonic's extension methods (missing from the embedded copy): type conversion,
// INSERT/UPDATE/DELETE queries for a record, loading a reader's row into an object, and
// conditions read from lambda expressions.
using System;
using System.Collections.Generic;
using System.Data;
using Constraint = GalmeZa.External.SubSonic.Query.Constraint;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Schema;

namespace GalmeZa.External.SubSonic.Extensions
{
    public static class Objects
    {
        public static T ChangeTypeTo<T>(this object value)
        {
            return (T)value.ChangeTypeTo(typeof(T));
        }

        /// <summary>Null and DBNull give null (or the type's default); Nullable types take their underlying type.</summary>
        public static object ChangeTypeTo(this object value, Type conversionType)
        {
            if (value == null || value == DBNull.Value)
                return conversionType.IsValueType && Nullable.GetUnderlyingType(conversionType) == null ? Activator.CreateInstance(conversionType) : null;
            var type = Nullable.GetUnderlyingType(conversionType) ?? conversionType;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            if (type == typeof(Guid)) return new Guid(value.ToString());
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Sets each property named like a column of the reader's current row.</summary>
        public static void Load<T>(this IDataReader rdr, T item)
        {
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                var property = item.GetType().GetProperty(rdr.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                    property.SetValue(item, rdr.GetValue(i).ChangeTypeTo(property.PropertyType), null);
            }
        }

        private static ITable TableOf<T>(IDataProvider provider)
        {
            return provider.FindTable(typeof(T).Name);
        }

        private static object ValueOf(object item, IColumn column)
        {
            return item.GetType().GetProperty(column.Name).GetValue(item, null);
        }

        /// <summary>Every column but the auto-increment key.</summary>
        public static ISqlQuery ToInsertQuery<T>(this T item, IDataProvider provider) where T : class, new()
        {
            var table = TableOf<T>(provider);
            var insert = new Insert(provider).Into(table);
            foreach (var column in table.Columns.Where(c => !c.AutoIncrement))
                insert.Value(column.Name, ValueOf(item, column));
            return insert;
        }

        /// <summary>Every column but the key, for the row with the item's key.</summary>
        public static ISqlQuery ToUpdateQuery<T>(this T item, IDataProvider provider) where T : class, new()
        {
            var table = TableOf<T>(provider);
            var update = new Update<T>(provider);
            foreach (var column in table.Columns.Where(c => !c.IsPrimaryKey))
                update.Set(column.Name, ValueOf(item, column));
            update.Where(table.PrimaryKey.Name, ValueOf(item, table.PrimaryKey));
            return update;
        }

        public static ISqlQuery ToDeleteQuery<T>(this T item, IDataProvider provider) where T : class, new()
        {
            var table = TableOf<T>(provider);
            return new Delete<T>(provider).From<T>().Where(table.PrimaryKey.Name, ValueOf(item, table.PrimaryKey));
        }

        /// <summary>A command with its own connection, for the provider the query was built for.</summary>
        public static DbCommand ToDbCommand(this QueryCommand qry)
        {
            return ((DbDataProvider)qry.Provider).ToDbCommand(qry);
        }
    }

    public static class Lambdas
    {
        private static readonly Dictionary<ExpressionType, string> Comparisons = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, "=" }, { ExpressionType.NotEqual, "<>" },
            { ExpressionType.LessThan, "<" }, { ExpressionType.LessThanOrEqual, "<=" },
            { ExpressionType.GreaterThan, ">" }, { ExpressionType.GreaterThanOrEqual, ">=" }
        };

        /// <summary>The comparison with its sides swapped: 1 &lt; x.A is x.A &gt; 1.</summary>
        private static readonly Dictionary<string, string> Mirrored = new Dictionary<string, string>
        {
            { "<", ">" }, { "<=", ">=" }, { ">", "<" }, { ">=", "<=" }
        };

        /// <summary>
        /// The conditions of x => x.A == 1 &amp;&amp; x.B != c (or a chain of ||): one Constraint each,
        /// the value side evaluated now.
        /// </summary>
        public static IEnumerable<Constraint> ParseConstraints(this LambdaExpression expression)
        {
            var constraints = new List<Constraint>();
            Parse(expression.Body, ConstraintType.Where, constraints);
            return constraints;
        }

        private static void Parse(Expression body, ConstraintType condition, List<Constraint> constraints)
        {
            var binary = body as BinaryExpression;
            if (binary != null && (body.NodeType == ExpressionType.AndAlso || body.NodeType == ExpressionType.OrElse))
            {
                Parse(binary.Left, condition, constraints);
                Parse(binary.Right, body.NodeType == ExpressionType.AndAlso ? ConstraintType.And : ConstraintType.Or, constraints);
                return;
            }
            if (binary != null && Comparisons.ContainsKey(body.NodeType))
            {
                var column = MemberName(binary.Left);
                var valueSide = binary.Right;
                var comparison = Comparisons[body.NodeType];
                if (column == null)
                {
                    column = MemberName(binary.Right);
                    valueSide = binary.Left;
                    comparison = Mirrored.ContainsKey(comparison) ? Mirrored[comparison] : comparison;
                }
                var value = Expression.Lambda(valueSide).Compile().DynamicInvoke();
                constraints.Add(new Constraint(condition, column, comparison, value));
                return;
            }
            // Conditions other than comparisons and bare or negated boolean members, such as
            // x.Name.StartsWith(s), throw here, whereas SubSonic's own parser turns string
            // StartsWith, EndsWith and Contains calls into LIKE conditions.
            var member = MemberName(body);
            if (member == null)
                throw new NotSupportedException("Unsupported condition: " + body);
            constraints.Add(new Constraint(condition, member, "=", body.NodeType != ExpressionType.Not));
        }

        private static string MemberName(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.Not)
                expression = ((UnaryExpression)expression).Operand;
            var member = expression as MemberExpression;
            return member != null && member.Expression != null && member.Expression.NodeType == ExpressionType.Parameter ? member.Member.Name : null;
        }

        /// <summary>The member named by x => x.Column.</summary>
        public static string ParseObjectValue<T>(this Expression<Func<T, object>> expression)
        {
            return MemberName(expression.Body);
        }
    }
}
