/*
 * Reads the objectQualifier and databaseOwner attributes of the default DNN "data" provider and
 * returns them as prefixes for building database object names. Each value is looked up on the
 * first call to its method, given a trailing separator unless empty, and kept in a static field
 * for later calls.
 */
namespace GalmeZa.Data
{
    public static class DnnHelper
    {
        /// <summary>
        /// Cached qualifier; null means not yet read, so the provider configuration lookup runs on
        /// the first call.
        /// </summary>
        private static string _objectQualifier;
        private static string _schemaName;

        public static string ObjectQualifier()
        {
            if (_objectQualifier == null)
            {
                var objConfiguration = DotNetNuke.Framework.Providers.ProviderConfiguration.GetProviderConfiguration("data");
                _objectQualifier = ((DotNetNuke.Framework.Providers.Provider)(objConfiguration.Providers[objConfiguration.DefaultProvider])).Attributes["objectQualifier"];

                // Appends the separator so the prefix joins table names directly, e.g. "dnn"
                // becomes "dnn_" and gives "dnn_GalmeZaInstance"; an empty qualifier stays empty.
                if (_objectQualifier != "" & _objectQualifier.EndsWith("_") == false)
                {
                    _objectQualifier += "_";
                }
            }

            return _objectQualifier;
        }

        public static string SchemaName()
        {
            if (_schemaName == null)
            {
                var objConfiguration = DotNetNuke.Framework.Providers.ProviderConfiguration.GetProviderConfiguration("data");
                string ownerName = ((DotNetNuke.Framework.Providers.Provider)(objConfiguration.Providers[objConfiguration.DefaultProvider])).Attributes["databaseOwner"];
                // Adds the dot so the owner prefixes object names directly, e.g. "dbo" becomes
                // "dbo."; an empty owner stays empty.
                if (ownerName != string.Empty & ownerName.EndsWith(".") == false)
                {
                    ownerName += ".";
                }
                _schemaName = ownerName;
            }
            return _schemaName;
        }
    }
}
