using System.Collections.Specialized;
using DotNetNuke.Common;

namespace GalmeZa.BLL
{
    /// <summary>
    /// The admin area's place: which screen (pageid) of which module (mid) on which page (tabid).
    /// </summary>
    public class NavigationWrapper
    {
        public NavigationWrapper()
        {
        }

        /// <summary>
        /// Reads pageid, tabid and mid from a query string; a missing or non-numeric id stays 0.
        /// </summary>
        public NavigationWrapper(NameValueCollection queryString)
        {
            int id;
            this.PageId = queryString["pageid"];
            if (int.TryParse(queryString["tabid"], out id)) this.TabId = id;
            if (int.TryParse(queryString["mid"], out id)) this.Mid = id;
        }

        public string PageId { get; set; }

        public int TabId { get; set; }

        public int Mid { get; set; }

        /// <summary>
        /// The URL of the control key on the tab, with mid and pageid.
        /// </summary>
        public string GetNavigationUrl(string controlKey)
        {
            return Globals.NavigateURL(this.TabId, controlKey, "mid=" + this.Mid, "pageid=" + this.PageId);
        }
    }
}
