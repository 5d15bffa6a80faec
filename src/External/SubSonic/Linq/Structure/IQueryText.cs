/*
 * Contract for producing the query text that a given LINQ expression tree translates to.
 */
using System.Data.Common;
using System.Linq.Expressions;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Repository;


namespace GalmeZa.External.SubSonic.Linq.Structure
{
    public interface IQueryText
    {
        string GetQueryText(Expression expression);
    }
}
