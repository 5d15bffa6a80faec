// Replaces SubSonic's schema types (missing from the embedded copy): tables and columns as the
// generated table classes describe them, and a page of results.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalmeZa.External.SubSonic.DataProviders;

namespace GalmeZa.External.SubSonic.Schema
{
    public interface IColumn
    {
        string Name { get; }
        ITable Table { get; }
        DbType DataType { get; }
        bool IsPrimaryKey { get; }
        bool IsNullable { get; }
        bool AutoIncrement { get; }
        bool IsForeignKey { get; }
        int MaxLength { get; }
        string QualifiedName { get; }
    }

    public interface ITable
    {
        string Name { get; }
        string ClassName { get; }
        string SchemaName { get; }
        IList<IColumn> Columns { get; }
        IColumn PrimaryKey { get; }
        IDataProvider Provider { get; }
        string QualifiedName { get; }
        IColumn GetColumn(string columnName);
    }

    /// <summary>Hands the data provider of a database class to a repository.</summary>
    public interface IQuerySurface
    {
        IDataProvider Provider { get; }
    }

    public class DatabaseSchema
    {
        public IList<ITable> Tables { get; } = new List<ITable>();
    }

    public class DatabaseColumn : IColumn
    {
        public DatabaseColumn(string columnName, ITable table)
        {
            Name = columnName;
            Table = table;
        }

        public string Name { get; set; }
        public ITable Table { get; set; }
        public DbType DataType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsNullable { get; set; }
        public bool AutoIncrement { get; set; }
        public bool IsForeignKey { get; set; }
        public int MaxLength { get; set; }
        public string QualifiedName { get { return "[" + Name + "]"; } }
    }

    public class DatabaseTable : ITable
    {
        public DatabaseTable(string tableName, IDataProvider provider)
        {
            Name = tableName;
            Provider = provider;
            Columns = new List<IColumn>();
        }

        public string Name { get; set; }
        public string ClassName { get; set; }
        /// <summary>The owner prefix including its dot ("dbo."), or null for none.</summary>
        public string SchemaName { get; set; }
        public IList<IColumn> Columns { get; set; }
        public IDataProvider Provider { get; set; }

        public IColumn PrimaryKey { get { return Columns.FirstOrDefault(c => c.IsPrimaryKey); } }

        public string QualifiedName { get { return SchemaName + "[" + Name + "]"; } }

        public IColumn GetColumn(string columnName)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>One page (0-based) of a sequence, with the size of the whole sequence.</summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IQueryable<T> source, int index, int pageSize)
        {
            TotalCount = source.Count();
            PageIndex = index;
            PageSize = pageSize;
            AddRange(source.Skip(index * pageSize).Take(pageSize).ToList());
        }

        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }
        /// <summary>
        /// A page size of 0 gives 0 pages in this stub. SubSonic's PagedList divides by the page
        /// size in its constructor, so there the same call throws.
        /// </summary>
        public int TotalPages { get { return PageSize == 0 ? 0 : (TotalCount + PageSize - 1) / PageSize; } }
        public bool HasPreviousPage { get { return PageIndex > 0; } }
        public bool HasNextPage { get { return PageIndex + 1 < TotalPages; } }
    }
}
