/*
 * Decides whether a portal may use the module by checking its stored license record, then caching
 * the true or false answer per portal. IsLicensed finds the portal's non-add-on license through
 * GetLicense and creates a trial when none exists. It then runs the record's own key,
 * authenticator and version checks and applies type-specific rules for expiry or localhost use.
 * InstallXmlLicense verifies an uploaded XML file's RSA signature against a public key embedded in
 * the assembly and stores one record per licensed seat. AttachLicenseToModule and
 * DetachLicenseFromStore link or unlink a record and a portal's instance, and both clear the
 * cached statuses so the next IsLicensed call recomputes them.
 */
using GalmeZa.Data;
using GalmeZa.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;
using DotNetNuke.Common.Utilities;
using System.Linq.Expressions;

namespace GalmeZa.BLL.License
{
    public class LicenseManager
    {
        /// <summary>
        /// Manifest resource name of the XML public key read by ValidateLicense; if no embedded
        /// resource has exactly this name, every uploaded license is rejected.
        /// </summary>
        static readonly string licenseKeyResource = "GalmeZa.BLL.License.GDPRCookieConsentViperPublicKey.xml";
        const int CACHE_TIME_IN_SECONDS = 14400; //the cached license status will expire every 4hours without explicit calling of "ClearLicenseCache"
        /// <summary>
        /// The {0} slot takes the portal id, so each portal caches its own status;
        /// ClearLicenseCache rebuilds the same keys from the instance records.
        /// </summary>
        const string MAIN_LICENSE_CACHE_KEY = "GDPRCookie_LICENSE_PORTALID_{0}";
        /// <summary>
        /// Must equal the productName element of an uploaded license exactly, case included, or
        /// InstallXmlLicense rejects the file.
        /// </summary>
        const string PRODUCT_NAME = "GDPRCookieConsentViper";

        /// <summary>
        /// Stored as ints on license records, which the code compares by casting these members.
        /// </summary>
        public enum LicenseType
        {
            Portal = 0,
            DeveloperTimeLimited = 1,
            DeveloperLocalhost = 2,
            /// <summary>
            /// IsLicensed generates this type when a portal has no license; it stays valid only
            /// until its expiry date.
            /// </summary>
            TrialLicense = 1000,
            /// <summary>
            /// Add-on licenses are skipped by GetLicense and exempt from the
            /// one-main-license-per-instance rule in AttachLicenseToModule.
            /// </summary>
            AddOnLicense = 9999,
        }

        /// <summary>
        /// Returns the cached status when one exists; otherwise it computes the status, caches it
        /// for four hours and returns it. Portal-type licenses need only pass the three record
        /// checks, while a missing license or any failed check ends as false.
        /// </summary>
        public static bool IsLicensed(int portalId)
        {
            // A null result means there is no cached entry, which forces the full check below.
            bool? licenseStatus = DataCache.GetCache<bool?>(String.Format(MAIN_LICENSE_CACHE_KEY, portalId));
            if (licenseStatus == null)
            {
                GDPRCookieConsentLicense license = null;
                license = GetLicense(portalId);
                if (license == null)
                {
                    // The lookup is repeated after generating a trial; if it still finds nothing,
                    // licenseStatus stays null and is later set to false.
                    GDPRCookieConsentLicense.GenerateTrialLicense(portalId);
                    license = GetLicense(portalId);
                }
                if (license != null)
                {
                    // The && operators short-circuit, so a later check runs only if every earlier
                    // one passed.
                    licenseStatus = license.ValidateAssignmentKey() && license.ValidateLicenseAuthenticator() && license.ValidateLicenseVersion();
                }

                //check license type
                if (licenseStatus.HasValue && licenseStatus.Value)
                {
                    // Time-limited developer and trial licenses must carry an expiry date, because
                    // .Value is read directly and compared with local server time.
                    if (license.LicenseType == (int)LicenseType.DeveloperTimeLimited)
                    {
                        licenseStatus = license.LicenseExpiry.Value > DateTime.Now;
                    }
                    else if (license.LicenseType == (int)LicenseType.DeveloperLocalhost)
                    {
                        //only allow for localhost
                        var absoluteUri = HttpContext.Current.Request.Url.AbsoluteUri.ToLower();
                        licenseStatus = absoluteUri.StartsWith("http://localhost") ||
                            absoluteUri.StartsWith("https://localhost") ||
                            absoluteUri.StartsWith("http://127.0.0.1") ||
                            absoluteUri.StartsWith("https://127.0.0.1");
                    }
                    else if (license.LicenseType == (int)LicenseType.TrialLicense)
                    {
                        licenseStatus = license.LicenseExpiry.Value > DateTime.Now;
                    }
                }
                // Null here means no license could be found or generated.
                if (licenseStatus == null)
                    licenseStatus = false;
                // The entry expires four hours from now, unless ClearLicenseCache removes it
                // sooner.
                DataCache.SetCache(String.Format(MAIN_LICENSE_CACHE_KEY, portalId), licenseStatus, DateTime.Now.AddSeconds(CACHE_TIME_IN_SECONDS));
            }
            // Converts the nullable value through its "True" or "False" text to return a plain
            // bool.
            return bool.Parse(licenseStatus.ToString());
        }

        /// <summary>Gets the license for specified portal</summary>
        /// <param name="portalId">The portal id.</param>
        /// <returns>The license for specified portal, or null if there is none</returns>
        internal static GDPRCookieConsentLicense GetLicense(int portalId)
        {
            // Joining on InstanceId means licenses not attached to an instance never match; the
            // first non-add-on license of the portal is taken, with no ordering applied.
            return (from l in GDPRCookieConsentLicense.All()
                    join i in GDPRCookieConsentInstance.All() on l.InstanceId equals i.Id
                    where (i.PortalId == portalId &&
                        l.LicenseType != (int)LicenseType.AddOnLicense)
                    select l).FirstOrDefault();
        }

        /// <summary>
        /// Only portals with an instance record are cleared; a portal without one keeps any cached
        /// entry until it expires.
        /// </summary>
        public static void ClearLicenseCache()
        {
            foreach (var p in GDPRCookieConsentInstance.All())
            {
                DotNetNuke.Common.Utilities.DataCache.ClearCache(String.Format(MAIN_LICENSE_CACHE_KEY, p.PortalId));
            }
        }

        /// <summary>Installs the user uploaded license</summary>
        /// <param name="xmlLicense">The XML license.</param>
        /// <param name="errorMessage">Error message if license is not valid</param>
        /// <returns>Whether license is valid</returns>
        public static bool InstallXmlLicense(string xmlLicense, out string errorMessage)
        {
            // Set on entry so every return path leaves a defined message; success leaves it empty.
            errorMessage = string.Empty;
            // Only a file whose signature verifies is parsed further; any other input, including
            // malformed XML, gets the generic "not valid" message.
            if (ValidateLicense(xmlLicense))
            {
                // These defaults apply when an element is absent: a Portal license with no expiry,
                // no version, one seat and no serial number. addOnName is never read from the
                // file.
                int licenseType = (int)LicenseType.Portal;
                DateTime? licenseExpiry = null;
                int? addOnName = null;
                int? version = null;
                int noOfLicense = 1;
                string serialNumber = null;
                //load license
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlLicense);
                // Each element is found anywhere in the document with an XPath of the form //name,
                // and the first match is taken.
                XmlNode licenseTypeInfo = doc.SelectSingleNode("//licenseType");
                if (licenseTypeInfo != null)
                {
                    licenseType = (int)licenseTypeInfo.InnerText.ToEnum<LicenseType>();
                }
                XmlNode expiryDateNode = doc.SelectSingleNode("//expiryDate");
                if (expiryDateNode != null && !string.IsNullOrEmpty(expiryDateNode.InnerText))
                {
                    // US culture puts the month first, so 03/04/2030 is read as March 4 on any
                    // server.
                    licenseExpiry = DateTime.Parse(expiryDateNode.InnerText, new CultureInfo("en-US"));
                }
                XmlNode versionNode = doc.SelectSingleNode("//versionUpgrade");
                if (versionNode != null && !string.IsNullOrEmpty(versionNode.InnerText))
                {
                    version = int.Parse(versionNode.InnerText);
                }

                XmlNode numOfLicenseNode = doc.SelectSingleNode("//numberOfLicenses");
                if (numOfLicenseNode != null && !string.IsNullOrEmpty(numOfLicenseNode.InnerText))
                {
                    // A count of 3 with serial S creates records S, S-1 and S-2 below; non-numeric
                    // text makes int.Parse throw out of this method.
                    noOfLicense = int.Parse(numOfLicenseNode.InnerText);
                }
                XmlNode serialNumNode = doc.SelectSingleNode("//serialNumber");
                if (serialNumNode != null && !string.IsNullOrEmpty(serialNumNode.InnerText))
                {
                    serialNumber = serialNumNode.InnerText;
                }
                // Rejects a serial number already stored on any license record, so the same signed
                // file cannot be installed twice.
                if (GDPRCookieConsentLicense.All().Where(l => l.SerialNumber == serialNumber).Count() != 0)
                {
                    errorMessage = "License has been used already";
                    return false;
                }
                XmlNode productName = doc.SelectSingleNode("//productName");
                if (productName == null || string.IsNullOrEmpty(productName.InnerText))
                {
                    errorMessage = "The license is not for this product";
                    return false;
                }

                if (productName.InnerText != PRODUCT_NAME)
                {
                    errorMessage = "The license is not for this product";
                    return false;
                }

                // Creates one record per seat; none is linked to an instance here, because
                // AttachLicenseToModule does that later.
                for (int i = 0; i < noOfLicense; i++)
                {
                    var license = new GDPRCookieConsentLicense()
                    {
                        LicenseType = licenseType,
                        SerialNumber = serialNumber,
                        LicenseExpiry = licenseExpiry,
                        AddOnName = addOnName,
                        Version = version,
                    };
                    if (i > 0)
                    {
                        // Seat 0 keeps the plain serial and later seats get a suffix, such as S-2
                        // for seat 2, so the serials stay distinct.
                        license.SerialNumber += "-" + i;
                    }
                    // Called only after every field, including the suffixed serial, has been set.
                    license.GenerateLicenseAuthenticator();
                }
                return true;
            }
            errorMessage = "The license is not valid";
            return false;
        }

        /// <summary>
        /// Attaches the license to module.
        /// </summary>
        /// <param name="portalId">The portal id.</param>
        /// <param name="licenseId">The license id.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public static bool AttachLicenseToModule(int portalId, int licenseId, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Only a license not yet linked to an instance can be attached; an unknown id or an
            // already attached license falls through to the generic reload error.
            GDPRCookieConsentLicense license = GDPRCookieConsentLicense.SingleOrDefault(l => l.Id == licenseId);
            if (license != null)
            {
                if (license.InstanceId == null)
                {
                    // The portal's instance record supplies the GUID passed to
                    // GenerateAssignmentKey below.
                    GDPRCookieConsentInstance instance = GDPRCookieConsentInstance.SingleOrDefault(s => s.PortalId == portalId);
                    //if instance guid not yet generated, create a new one
                    if (instance == null)
                    {
                        instance = new GDPRCookieConsentInstance()
                        {
                            PortalId = portalId,
                            StoreInstanceGuid = Guid.NewGuid().ToString(),
                        };
                        // Saved here so the instance record exists before a license references its
                        // Id.
                        instance.Save();
                    }

                    // Collects the instance's current main licenses; add-ons are left out because
                    // they may coexist with a main license.
                    var existLicense = GDPRCookieConsentLicense.All().Where(l => l.InstanceId == instance.Id && l.LicenseType != (int)LicenseType.AddOnLicense).ToList();
                    // A sole trial license is detached, deleted and dropped from the list so the
                    // new license can replace it. Any other existing main license blocks
                    // attachment unless the new license is an add-on.
                    if (existLicense.Count() == 1)
                    {
                        var trialLicense = existLicense.Where(l => l.LicenseType == (int)LicenseType.TrialLicense).FirstOrDefault();
                        if (trialLicense != null)
                        {
                            trialLicense = existLicense.Where(l => l.LicenseType == (int)LicenseType.TrialLicense).FirstOrDefault();
                            DetachLicenseFromStore(trialLicense.Id);
                            GDPRCookieConsentLicense.Delete(l => l.Id == trialLicense.Id);
                            existLicense = new List<GDPRCookieConsentLicense>();
                        }
                    }
                    // Add-on licenses attach even when a main license already exists.
                    if (existLicense.Count() == 0 || license.LicenseType == (int)LicenseType.AddOnLicense)
                    {
                        license.InstanceId = instance.Id;
                        // The assignment key ties the license to this instance's GUID;
                        // DetachLicenseFromStore clears it again.
                        license.AssignmentKey = license.GenerateAssignmentKey(instance.StoreInstanceGuid);
                        license.Save();
                        // Clears all portals' cached statuses so IsLicensed recomputes with the
                        // new link.
                        ClearLicenseCache();
                        return true;
                    }
                    else
                    {
                        errorMessage = "Store already has a license, please unassign the existing license first";
                        return false;
                    }
                }
            }
            errorMessage = "Unable to assign license to the store, please reload the page and try again";
            return false;
        }

        /// <summary>
        /// Detaches the license from store.
        /// </summary>
        /// <param name="licenseId">The license id.</param>
        /// <returns></returns>
        public static bool DetachLicenseFromStore(int licenseId)
        {
            // Unlinks by clearing InstanceId and AssignmentKey; the record stays and can be
            // attached again. Returns false only when the id is unknown.
            GDPRCookieConsentLicense license = GDPRCookieConsentLicense.SingleOrDefault(l => l.Id == licenseId);
            if (license != null)
            {
                license.InstanceId = null;
                license.AssignmentKey = null;
                license.Save();
                ClearLicenseCache();
                return true;
            }
            return false;
        }

        #region Private Methods

        /// <summary>
        /// Validates the license.
        /// </summary>
        /// <param name="xmlLicenseFile">The XML license file.</param>
        /// <returns></returns>
        private static bool ValidateLicense(string xmlLicenseFile)
        {
            // Any failure to read the embedded key returns false; for example, a missing resource
            // gives a null stream, which makes the StreamReader constructor throw.
            string xmlKey = null;
            try
            {
                Stream manifestResourceStream = typeof(LicenseManager).Assembly.GetManifestResourceStream(licenseKeyResource);
                StreamReader streamReader = new StreamReader(manifestResourceStream);
                xmlKey = streamReader.ReadToEnd();
                streamReader.Close();
                manifestResourceStream.Close();
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                // Loads the public key and then checks the first Signature element against it; a
                // file with no Signature element, or with signed content that was changed, yields
                // false.
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlKey);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlLicenseFile);
                SignedXml signedXml = new SignedXml(doc);
                // With a null resolver, the signature check does not fetch external resources that
                // the document references.
                signedXml.Resolver = null;

                XmlElement xmlDigitalSignature = (XmlElement)doc.GetElementsByTagName("Signature")[0];
                signedXml.LoadXml(xmlDigitalSignature);
                return signedXml.CheckSignature(rsa);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
