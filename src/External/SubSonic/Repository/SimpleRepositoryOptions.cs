/*
 * Bit flags for repository setup, where None and Default both equal 0 and RunMigrations sets bit
 * 1.
 */
using System;
using System.Data.Common;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Query;
using GalmeZa.External.SubSonic.Schema;
using System.Linq.Expressions;

namespace GalmeZa.External.SubSonic.Repository
{
    [Flags]
    public enum SimpleRepositoryOptions
    {
        None = 0,
        Default = 0,
        /// <summary>
        /// Flags may be combined, so check this one with a bitwise AND or HasFlag rather than with
        /// equality.
        /// </summary>
        RunMigrations = 1
    }


}
