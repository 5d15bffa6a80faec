using System.Linq;
using System.Threading;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using GalmeZa.Data;

namespace GalmeZa.BLL
{
    /// <summary>
    /// Base of the module's controls: the portal's consent settings and the current user's rights.
    /// </summary>
    public class CookieConsentModuleBase : PortalModuleBase
    {
        private GDPRCookieConsentPortalSetting _cookieModuleSettings;

        /// <summary>
        /// The portal's settings, or null until they are first saved. Read once per control; while
        /// there are none, each call looks again, so settings saved during the request are seen.
        /// </summary>
        public GDPRCookieConsentPortalSetting CookieModuleSettings
        {
            get
            {
                return _cookieModuleSettings ?? (_cookieModuleSettings = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == this.PortalId));
            }
        }

        public bool HasCompletedModuleSettings
        {
            get
            {
                return this.CookieModuleSettings != null;
            }
        }

        /// <summary>
        /// The URL of the module's web service, e.g. "/DesktopModules/GalmeZa/Service.asmx".
        /// </summary>
        public string ServicePath
        {
            get
            {
                return this.ControlPath + "Service.asmx";
            }
        }

        /// <summary>
        /// True when the signed-in user is in the "Administrators" role, as the web service checks it.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                if (!Thread.CurrentPrincipal.Identity.IsAuthenticated)
                    return false;
                UserInfo dnnUserInfo = UserController.GetUserByName(this.PortalId, Thread.CurrentPrincipal.Identity.Name);
                return dnnUserInfo != null && dnnUserInfo.IsInRole("Administrators");
            }
        }
    }
}
