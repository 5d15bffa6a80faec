// Replaces SubSonic's LINQ provider (missing from the embedded copy): a query reads the rows of
// each table it names (SELECT * through the data provider) and LINQ to Objects runs the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Extensions;
using GalmeZa.External.SubSonic.Query;

namespace GalmeZa.External.SubSonic.Linq.Structure
{
    public class Query<T> : IOrderedQueryable<T>
    {
        private readonly DbQueryProvider _provider;

        public Query(DbQueryProvider provider)
        {
            _provider = provider;
            Expression = System.Linq.Expressions.Expression.Constant(this);
        }

        public Query(DbQueryProvider provider, Expression expression)
        {
            _provider = provider;
            Expression = expression;
        }

        public Expression Expression { get; private set; }
        public Type ElementType { get { return typeof(T); } }
        public IQueryProvider Provider { get { return _provider; } }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_provider.Execute(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DbQueryProvider : IQueryProvider
    {
        public DbQueryProvider(IDataProvider provider)
        {
            DataProvider = provider;
        }

        public IDataProvider DataProvider { get; private set; }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new Query<TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(ElementType(expression.Type)), this, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Execute(expression);
        }

        /// <summary>
        /// Unlike SubSonic, which turns the expression into SQL, each table's Query is swapped for
        /// all of that table's rows. Filters, ordering and paging then run in memory, and every
        /// enumeration reads the whole table again.
        /// </summary>
        public object Execute(Expression expression)
        {
            var rewritten = new TableLoader().Visit(expression);
            if (typeof(IQueryable).IsAssignableFrom(rewritten.Type))
                return Activator.CreateInstance(typeof(EnumerableQuery<>).MakeGenericType(ElementType(rewritten.Type)), rewritten);
            return ((IQueryProvider)new EnumerableQuery<object>(Enumerable.Empty<object>())).Execute(rewritten);
        }

        /// <summary>T of a sequence type: IQueryable&lt;T&gt;, Query&lt;T&gt; and the like.</summary>
        private static Type ElementType(Type sequenceType)
        {
            return sequenceType.GetInterfaces().Concat(new[] { sequenceType })
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
        }

        /// <summary>All rows of the table of type T, each loaded into a new T.</summary>
        public List<T> LoadAll<T>() where T : new()
        {
            var items = new List<T>();
            using (IDataReader rdr = new Select(DataProvider).From<T>().ExecuteReader())
            {
                while (rdr.Read())
                {
                    var item = new T();
                    rdr.Load(item);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>Puts the rows of each table in place of the query that names it.</summary>
        private class TableLoader : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
            {
                var query = node.Value as IQueryable;
                if (query == null || !node.Value.GetType().IsGenericType
                    || node.Value.GetType().GetGenericTypeDefinition() != typeof(Query<>) || query.Expression != node)
                    return node;
                var provider = (DbQueryProvider)query.Provider;
                var rows = (IEnumerable)typeof(DbQueryProvider).GetMethod("LoadAll").MakeGenericMethod(query.ElementType).Invoke(provider, null);
                var queryableType = typeof(IQueryable<>).MakeGenericType(query.ElementType);
                return Expression.Constant(Queryable.AsQueryable(rows), queryableType);
            }
        }
    }
}
