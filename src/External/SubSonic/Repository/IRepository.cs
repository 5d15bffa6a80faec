using System;
using System.Collections.Generic;
using System.Linq;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
using System.Linq.Expressions;

namespace GalmeZa.External.SubSonic.Repository
{
    /// <summary>
    /// IRepository lays the foundation for the set of methods any respository AND SimpleRepository will need. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IRepository<T>
    {
        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        IQueryable<T> GetAll();

        /// <summary>
        /// Gets the paged.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="orderBy">The order by.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        PagedList<T> GetPaged<TKey>(Func<T, TKey> orderBy, int pageIndex, int pageSize);

        /// <summary>
        /// Gets the paged.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        PagedList<T> GetPaged(int pageIndex, int pageSize);

        /// <summary>
        /// Gets the paged.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        PagedList<T> GetPaged(string sortBy, int pageIndex, int pageSize);

        /// <summary>
        /// Searches the table with the where clause, where the value (string comparison) appears anywhere in the specified column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        IList<T> Search(string column, string value);

        /// <summary>
        /// Finds the specified criteria.
        /// </summary>
        /// <param name="expression">The criteria.</param>
        /// <returns></returns>
        IQueryable<T> Find(Expression<Func<T, bool>> expression);

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        object Add(T item);

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        object Add(T item, IDataProvider provider);

        /// <summary>
        /// Adds the items enumerable.
        /// </summary>
        /// <param name="items">The items.</param>
        void Add(IEnumerable<T> items);

        /// <summary>
        /// Adds the specified items.
        /// </summary>
        /// <param name="items">The list.</param>
        /// <param name="provider">The provider.</param>
        void Add(IEnumerable<T> items, IDataProvider provider);

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        int Update(T item);

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        int Update(T item, IDataProvider provider);

        /// <summary>
        /// Updates the items enumerable.
        /// </summary>
        /// <param name="items">The items.</param>
        int Update(IEnumerable<T> items);

        /// <summary>
        /// Updates the list.
        /// </summary>
        /// <param name="items">The list.</param>
        /// <param name="provider">The provider.</param>
        int Update(IEnumerable<T> items, IDataProvider provider);

        /// <summary>
        /// Deletes the specified T.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        int Delete(T item);

        /// <summary>
        /// Deletes the specified T.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        int Delete(T item, IDataProvider provider);

        /// <summary>
        /// Deletes the specified item by the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        int Delete(object key);

        /// <summary>
        /// Deletes the specified item by the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        int Delete(object key, IDataProvider provider);

        /// <summary>
        /// Deletes the many the specified criteria.
        /// </summary>
        /// <param name="expression">The criteria.</param>
        /// <returns></returns>
        int DeleteMany(Expression<Func<T, bool>> expression);

        /// <summary>
        /// Deletes the many.
        /// </summary>
        /// <param name="expression">The criteria.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        int DeleteMany(Expression<Func<T, bool>> expression, IDataProvider provider);
        
        /// <summary>
        /// Deletes the many.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        int Delete(IEnumerable<T> items);

        /// <summary>
        /// Deletes the items enumerable.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        int Delete(IEnumerable<T> items, IDataProvider provider);

        /// <summary>
        /// Gets the by primary key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        T GetByKey(object key);

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <returns></returns>
        ITable GetTable();

        /// <summary>
        /// Loads the specified item from the database.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        bool Load<T2>(T2 item, Expression<Func<T2, bool>> expression) where T2 : class, new();

        /// <summary>
        /// Loads the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="column">The column.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        bool Load<T2>(T2 item, string column, object value) where T2 : class, new();
    }
}
