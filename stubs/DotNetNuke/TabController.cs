// Stand-in for the DotNetNuke host: the portal's pages and users, read from the host's
// web.config appSettings: "DotNetNuke.Tabs" = "1=Home;2=Cookie policy" and
// "DotNetNuke.Users" = "admin=Administrators,Registered Users;visitor=Registered Users",
// read once, as a web.config change restarts the application.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace DotNetNuke.Entities.Tabs
{
    /// <summary>The host's "name=value;name=value" appSettings, read and split once.</summary>
    internal static class HostSettings
    {
        public static KeyValuePair<string, string>[] Pairs(string key)
        {
            return (ConfigurationManager.AppSettings[key] ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Select(pair => new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim()))
                .ToArray();
        }
    }

    public class TabInfo
    {
        public int TabID { get; set; }
        public int PortalID { get; set; }
        public string TabName { get; set; }
        /// <summary>
        /// Gives the name unchanged, unlike DotNetNuke, which puts dots before it for the page's
        /// level.
        /// </summary>
        public string IndentedTabName { get { return TabName; } }
        public bool IsDeleted { get; set; }
        public bool IsSuperTab { get; set; }
    }

    public class TabController
    {
        private static readonly KeyValuePair<string, string>[] Tabs = HostSettings.Pairs("DotNetNuke.Tabs");

        /// <summary>
        /// Ignores includeNoneSpecified and includeHidden and gives every configured page the
        /// passed portalId, unlike DotNetNuke, where includeNoneSpecified adds a leading "None
        /// Specified" entry.
        /// </summary>
        public static List<TabInfo> GetPortalTabs(int portalId, int excludeTabId, bool includeNoneSpecified, bool includeHidden)
        {
            return Tabs
                .Select(pair => new TabInfo { TabID = int.Parse(pair.Key), TabName = pair.Value, PortalID = portalId })
                .Where(tab => tab.TabID != excludeTabId)
                .ToList();
        }
    }
}

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        public int PortalID { get; set; }
        public string Username { get; set; }
        public string[] Roles { get; set; }

        public bool IsInRole(string role)
        {
            return Roles.Contains(role, StringComparer.OrdinalIgnoreCase);
        }
    }

    public class UserController
    {
        private static readonly KeyValuePair<string, string>[] Users = DotNetNuke.Entities.Tabs.HostSettings.Pairs("DotNetNuke.Users");

        /// <summary>The configured user of that name, or null.</summary>
        public static UserInfo GetUserByName(int portalId, string username)
        {
            return Users
                .Where(pair => string.Equals(pair.Key, username, StringComparison.OrdinalIgnoreCase))
                .Select(pair => new UserInfo
                {
                    PortalID = portalId,
                    Username = pair.Key,
                    Roles = pair.Value.Split(',').Select(r => r.Trim()).ToArray()
                })
                .FirstOrDefault();
        }
    }
}
