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
    public class TabInfo
    {
        public int TabID { get; set; }
        public int PortalID { get; set; }
        public string TabName { get; set; }
        public string IndentedTabName { get { return TabName; } }
        public bool IsDeleted { get; set; }
        public bool IsSuperTab { get; set; }
    }

    public class TabController
    {
        private static readonly string Tabs = ConfigurationManager.AppSettings["DotNetNuke.Tabs"] ?? "";

        public static List<TabInfo> GetPortalTabs(int portalId, int excludeTabId, bool includeNoneSpecified, bool includeHidden)
        {
            return Tabs
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Select(pair => new TabInfo { TabID = int.Parse(pair[0].Trim()), TabName = pair[1].Trim(), PortalID = portalId })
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
        private static readonly string Users = ConfigurationManager.AppSettings["DotNetNuke.Users"] ?? "";

        /// <summary>The configured user of that name, or null.</summary>
        public static UserInfo GetUserByName(int portalId, string username)
        {
            return Users
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Where(pair => string.Equals(pair[0].Trim(), username, StringComparison.OrdinalIgnoreCase))
                .Select(pair => new UserInfo
                {
                    PortalID = portalId,
                    Username = pair[0].Trim(),
                    Roles = pair[1].Split(',').Select(r => r.Trim()).ToArray()
                })
                .FirstOrDefault();
        }
    }
}
