/*
 * The four SQL statement kinds a query can be, numbered 0 to 3.
 */
namespace GalmeZa.External.SubSonic.Query
{
    public enum QueryType
    {
        Select,
        Update,
        Insert,
        Delete
    }
}
