/*
 * Contract for an object whose contents load on demand and which reports whether it has loaded.
 */
namespace GalmeZa.External.SubSonic.Linq.Structure
{
    public interface IDeferLoadable
    {
        bool IsLoaded { get; }

        void Load();
    }
}
