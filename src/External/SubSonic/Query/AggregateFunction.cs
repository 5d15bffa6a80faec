using System.Data.Common;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
namespace GalmeZa.External.SubSonic.Query
{
    /// <summary>
    /// Aggregate functions
    /// </summary>
    public enum AggregateFunction
    {
        /// <summary>
        /// Count
        /// </summary>
        Count,
        /// <summary>
        /// Sum
        /// </summary>
        Sum,
        /// <summary>
        /// AVerage
        /// </summary>
        Avg,
        /// <summary>
        /// Min
        /// </summary>
        Min,
        /// <summary>
        /// Max
        /// </summary>
        Max,
        /// <summary>
        /// Standard deviation
        /// </summary>
        StDev,
        /// <summary>
        /// Variance
        /// </summary>
        Var,
        /// <summary>
        /// GroupBy
        /// </summary>
        GroupBy
    }
}
