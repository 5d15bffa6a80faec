// Replaces SubSonic's repositories (missing from the embedded copy). SubSonicRepository reads and
// writes the table of T through the data provider, values as parameters; TestRepository keeps
// the items in memory, for connection string "test".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Extensions;
using GalmeZa.External.SubSonic.Linq.Structure;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Schema;

namespace GalmeZa.External.SubSonic.Repository
{
    /// <summary>What both repositories share: the overloads, paging, search and deletes by key.</summary>
    public abstract class RepositoryBase<T> : IRepository<T> where T : class, new()
    {
        protected readonly IDataProvider _provider;

        protected RepositoryBase(IQuerySurface db)
        {
            _provider = db.Provider;
        }

        public ITable GetTable()
        {
            return _provider.FindTable(typeof(T).Name);
        }

        protected object KeyOf(T item)
        {
            return typeof(T).GetProperty(GetTable().PrimaryKey.Name).GetValue(item, null);
        }

        public abstract IQueryable<T> GetAll();
        public abstract object Add(T item, IDataProvider provider);
        public abstract int Update(T item, IDataProvider provider);
        public abstract int Delete(object key, IDataProvider provider);
        public abstract T GetByKey(object key);
        public abstract bool Load<T2>(T2 item, Expression<Func<T2, bool>> expression) where T2 : class, new();
        public abstract bool Load<T2>(T2 item, string column, object value) where T2 : class, new();

        public PagedList<T> GetPaged<TKey>(Func<T, TKey> orderBy, int pageIndex, int pageSize)
        {
            return new PagedList<T>(GetAll().AsEnumerable().OrderBy(orderBy).AsQueryable(), pageIndex, pageSize);
        }

        public PagedList<T> GetPaged(int pageIndex, int pageSize)
        {
            return GetPaged(GetTable().PrimaryKey.Name, pageIndex, pageSize);
        }

        public PagedList<T> GetPaged(string sortBy, int pageIndex, int pageSize)
        {
            var property = typeof(T).GetProperty(sortBy);
            return GetPaged(x => property.GetValue(x, null), pageIndex, pageSize);
        }

        /// <summary>The items whose column contains the value, ignoring case.</summary>
        public IList<T> Search(string column, string value)
        {
            var property = typeof(T).GetProperty(column);
            return GetAll().AsEnumerable().Where(x =>
            {
                var v = property.GetValue(x, null);
                return v != null && v.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            }).ToList();
        }

        public IQueryable<T> Find(Expression<Func<T, bool>> expression)
        {
            return GetAll().Where(expression);
        }

        public object Add(T item)
        {
            return Add(item, _provider);
        }

        public void Add(IEnumerable<T> items)
        {
            Add(items, _provider);
        }

        public void Add(IEnumerable<T> items, IDataProvider provider)
        {
            foreach (var item in items) Add(item, provider);
        }

        public int Update(T item)
        {
            return Update(item, _provider);
        }

        public int Update(IEnumerable<T> items)
        {
            return Update(items, _provider);
        }

        public int Update(IEnumerable<T> items, IDataProvider provider)
        {
            return items.Sum(item => Update(item, provider));
        }

        public int Delete(T item)
        {
            return Delete(KeyOf(item), _provider);
        }

        public int Delete(T item, IDataProvider provider)
        {
            return Delete(KeyOf(item), provider);
        }

        public int Delete(object key)
        {
            return Delete(key, _provider);
        }

        public int DeleteMany(Expression<Func<T, bool>> expression)
        {
            return DeleteMany(expression, _provider);
        }

        public int DeleteMany(Expression<Func<T, bool>> expression, IDataProvider provider)
        {
            return Delete(Find(expression).ToList(), provider);
        }

        public int Delete(IEnumerable<T> items)
        {
            return Delete(items, _provider);
        }

        public int Delete(IEnumerable<T> items, IDataProvider provider)
        {
            return items.ToList().Sum(item => Delete(KeyOf(item), provider));
        }
    }

    public class SubSonicRepository<T> : RepositoryBase<T> where T : class, new()
    {
        public SubSonicRepository(IQuerySurface db) : base(db)
        {
        }

        public override IQueryable<T> GetAll()
        {
            return new Query<T>(new DbQueryProvider(_provider));
        }

        /// <summary>Inserts the item, sets its new key on it and returns the key.</summary>
        public override object Add(T item, IDataProvider provider)
        {
            var table = GetTable();
            var cmd = item.ToInsertQuery(provider).GetCommand();
            if (!table.PrimaryKey.AutoIncrement)
            {
                provider.ExecuteQuery(cmd);
                return KeyOf(item);
            }
            cmd.CommandSql += provider.Client == DataClient.SQLite ? "; SELECT last_insert_rowid()" : "; SELECT SCOPE_IDENTITY()";
            var key = provider.ExecuteScalar(cmd);
            var property = typeof(T).GetProperty(table.PrimaryKey.Name);
            property.SetValue(item, key.ChangeTypeTo(property.PropertyType), null);
            return key;
        }

        public override int Update(T item, IDataProvider provider)
        {
            return item.ToUpdateQuery(provider).Execute();
        }

        public override int Delete(object key, IDataProvider provider)
        {
            return new Delete<T>(provider).From<T>().Where(GetTable().PrimaryKey.Name, key).Execute();
        }

        public override T GetByKey(object key)
        {
            var item = new T();
            return Load(item, GetTable().PrimaryKey.Name, key) ? item : null;
        }

        /// <summary>Loads the first row that matches into the item; false when none does.</summary>
        public override bool Load<T2>(T2 item, Expression<Func<T2, bool>> expression)
        {
            // This stub compiles the expression and tests every row of the table in memory.
            // SubSonic's own Load puts the expression into the SELECT's WHERE clause.
            var match = expression.Compile();
            using (var rdr = new Select(_provider).From<T2>().ExecuteReader())
            {
                while (rdr.Read())
                {
                    var candidate = new T2();
                    rdr.Load(candidate);
                    if (!match(candidate)) continue;
                    rdr.Load(item);
                    return true;
                }
            }
            return false;
        }

        public override bool Load<T2>(T2 item, string column, object value)
        {
            using (var rdr = new Select(_provider).From<T2>().Where(column, value).ExecuteReader())
            {
                if (!rdr.Read()) return false;
                rdr.Load(item);
                return true;
            }
        }
    }

    public class TestRepository<T> : RepositoryBase<T> where T : class, new()
    {
        public List<T> _items = new List<T>();

        public TestRepository(IQuerySurface db) : base(db)
        {
        }

        private static void Copy(object from, object to)
        {
            foreach (var p in to.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                p.SetValue(to, p.GetValue(from, null), null);
        }

        private bool HasKey(T item, object key)
        {
            var itemKey = KeyOf(item);
            return Equals(itemKey, key.ChangeTypeTo(itemKey.GetType()));
        }

        public override IQueryable<T> GetAll()
        {
            return _items.AsQueryable();
        }

        /// <summary>Adds the item; an auto-increment key of 0 becomes the highest key plus one.</summary>
        public override object Add(T item, IDataProvider provider)
        {
            var pk = GetTable().PrimaryKey;
            var property = typeof(T).GetProperty(pk.Name);
            if (pk.AutoIncrement && Convert.ToInt64(property.GetValue(item, null)) == 0)
            {
                var next = _items.Select(x => Convert.ToInt64(property.GetValue(x, null))).DefaultIfEmpty(0).Max() + 1;
                property.SetValue(item, next.ChangeTypeTo(property.PropertyType), null);
            }
            _items.Add(item);
            return KeyOf(item);
        }

        /// <summary>Replaces the values of the stored item with the same key.</summary>
        public override int Update(T item, IDataProvider provider)
        {
            var stored = GetByKey(KeyOf(item));
            if (stored == null) return 0;
            if (!ReferenceEquals(stored, item)) Copy(item, stored);
            return 1;
        }

        public override int Delete(object key, IDataProvider provider)
        {
            return _items.RemoveAll(x => HasKey(x, key));
        }

        public override T GetByKey(object key)
        {
            return _items.FirstOrDefault(x => HasKey(x, key));
        }

        public override bool Load<T2>(T2 item, Expression<Func<T2, bool>> expression)
        {
            var found = _items.OfType<T2>().FirstOrDefault(expression.Compile());
            if (found == null) return false;
            Copy(found, item);
            return true;
        }

        public override bool Load<T2>(T2 item, string column, object value)
        {
            var property = typeof(T2).GetProperty(column);
            var found = _items.OfType<T2>().FirstOrDefault(x => Equals(property.GetValue(x, null), value.ChangeTypeTo(property.PropertyType)));
            if (found == null) return false;
            Copy(found, item);
            return true;
        }
    }
}
