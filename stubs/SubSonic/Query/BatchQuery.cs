// Replaces SubSonic's batch query (missing from the embedded copy): queued queries run in turn
// and their results come back as one reader with a result set per query.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Linq.Structure;

namespace GalmeZa.External.SubSonic.Query
{
    public class BatchQuery
    {
        private readonly IDataProvider _provider;
        private readonly List<object> _queue = new List<object>();

        public BatchQuery(IDataProvider provider, DbQueryProvider queryProvider)
        {
            _provider = provider;
        }

        public void Queue(ISqlQuery query)
        {
            _queue.Add(query);
        }

        public void Queue<T>(IQueryable<T> query)
        {
            _queue.Add(query);
        }

        /// <summary>
        /// Each queued query runs on its own connection and is read fully into memory before the
        /// next one starts, unlike SubSonic's batch, which joins the statements into one command.
        /// </summary>
        public IDataReader ExecuteReader()
        {
            var tables = new List<DataTable>();
            foreach (var item in _queue)
            {
                var table = new DataTable();
                var sqlQuery = item as ISqlQuery;
                if (sqlQuery != null)
                {
                    using (var rdr = sqlQuery.ExecuteReader())
                        table.Load(rdr);
                }
                else
                {
                    var query = (IQueryable)item;
                    var properties = _provider.FindTable(query.ElementType.Name).Columns
                        .Select(c => query.ElementType.GetProperty(c.Name)).Where(p => p != null).ToList();
                    foreach (var p in properties)
                        table.Columns.Add(p.Name, typeof(object));
                    foreach (var row in query)
                        table.Rows.Add(properties.Select(p => p.GetValue(row, null)).ToArray());
                }
                tables.Add(table);
            }
            return new DataTableReader(tables.ToArray());
        }
    }
}
