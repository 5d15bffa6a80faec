/*
 * Three query condition connectives, numbered 0 to 2: Where, And and Or.
 */
using System.Data.Common;

namespace GalmeZa.External.SubSonic.Query
{
    public enum ConstraintType
    {
        Where,
        And,
        Or

    }

}
