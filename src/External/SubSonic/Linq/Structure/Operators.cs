/*
 * Three small enums for building query structures: sort direction, join kind and aggregate kind,
 * each numbered from 0.
 */
using System.Linq.Expressions;
namespace GalmeZa.External.SubSonic.Linq.Structure
{
    public enum OrderType
    {
        Ascending,
        Descending
    }

    public enum JoinType
    {
        CrossJoin,
        InnerJoin,
        CrossApply,
        OuterApply,
        LeftOuter
    }

    public enum AggregateType
    {
        Count,
        Min,
        Max,
        Sum,
        Average
    }
}
