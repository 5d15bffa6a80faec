/*
 * Node kinds for translated query expressions, each one above the last starting at 1000, so
 * ClientJoin is 1001 and Limit is 1017.
 */
namespace GalmeZa.External.SubSonic.Linq.Structure
{
    public enum DbExpressionType
    {
        Table = 1000,   // make sure these don't overlap with ExpressionType
        ClientJoin,
        Column,
        Select,
        Projection,
        Join,
        Aggregate,
        Scalar,
        Exists,
        In,
        Grouping,
        AggregateSubquery,
        IsNull,
        Between,
        RowCount,
        NamedValue,
        OuterJoined,
        Limit
    }
}
