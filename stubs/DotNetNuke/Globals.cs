// Stand-in for the DotNetNuke host: page URLs, script registration and the provider
// configuration. URLs lead to the host page, Default.aspx, in the application's root.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Xml;

namespace DotNetNuke.Common
{
    public static class Globals
    {
        public static string NavigateURL(int tabId)
        {
            return NavigateURL(tabId, "");
        }

        /// <summary>
        /// "Default.aspx?tabid=1&amp;ctl=Edit&amp;mid=2" for tab 1, key "Edit" and "mid=2"; an empty key
        /// gives the tab's own page.
        /// </summary>
        public static string NavigateURL(int tabId, string controlKey, params string[] additionalParameters)
        {
            var url = (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/') + "/Default.aspx?tabid=" + tabId;
            if (!string.IsNullOrEmpty(controlKey))
                url += "&ctl=" + controlKey;
            foreach (var parameter in additionalParameters)
                url += "&" + parameter;
            return url;
        }
    }
}

namespace DotNetNuke.Framework.JavaScriptLibraries
{
    public static class CommonJs
    {
        public const string jQuery = "jQuery";
        public const string jQueryUI = "jQuery-UI";
    }

    public static class JavaScript
    {
        /// <summary>
        /// Records the library for the current request (HttpContext.Items["JavaScriptLibraries"]);
        /// no copy of a library is served.
        /// </summary>
        public static void RequestRegistration(string libraryName)
        {
            var context = HttpContext.Current;
            if (context == null) return;
            var libraries = context.Items["JavaScriptLibraries"] as List<string>;
            if (libraries == null)
                context.Items["JavaScriptLibraries"] = libraries = new List<string>();
            if (!libraries.Contains(libraryName))
                libraries.Add(libraryName);
        }
    }
}

namespace DotNetNuke.Framework.Providers
{
    public class Provider
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public NameValueCollection Attributes { get; } = new NameValueCollection();
    }

    public class ProviderConfiguration
    {
        public string DefaultProvider { get; set; }
        public Hashtable Providers { get; } = new Hashtable();

        /// <summary>Reads the section "dotnetnuke/{name}" of the configuration, e.g. "dotnetnuke/data".</summary>
        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            return (ProviderConfiguration)ConfigurationManager.GetSection("dotnetnuke/" + strProvider);
        }
    }

    /// <summary>
    /// Reads &lt;data defaultProvider="..."&gt;&lt;providers&gt;&lt;add name="..." .../&gt;&lt;/providers&gt;&lt;/data&gt;.
    /// </summary>
    public class ProviderConfigurationHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var configuration = new ProviderConfiguration();
            configuration.DefaultProvider = section.Attributes["defaultProvider"].Value;
            foreach (XmlNode node in section.SelectNodes("providers/add"))
            {
                var provider = new Provider { Name = node.Attributes["name"].Value };
                provider.Type = node.Attributes["type"] == null ? null : node.Attributes["type"].Value;
                foreach (XmlAttribute attribute in node.Attributes)
                    provider.Attributes.Add(attribute.Name, attribute.Value);
                configuration.Providers.Add(provider.Name, provider);
            }
            return configuration;
        }
    }
}
