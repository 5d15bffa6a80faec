/*
 * Checks LicenseManager against the emptied test database. The first check of a portal creates a
 * trial. An expired or altered licence is refused, as is an unsigned XML licence. A bought licence
 * replaces a lone trial, a second licence is refused, and detaching returns a licence to the pool.
 * The licence rows are read back through GDPRCookieConsentLicense, and the status seen by the site
 * is read through Service.LicenseStatus.
 */
using System;
using System.Linq;
using GalmeZa.BLL.License;
using GalmeZa.Data;
using Xunit;

namespace GalmeZa.Tests
{
    public class LicenseManagerTests : DatabaseTest
    {
        /// <summary>
        /// Builds an unassigned portal licence with a valid authenticator. The tests then look the
        /// licence up by Id and attach it, so they rely on GenerateLicenseAuthenticator storing the
        /// row.
        /// </summary>
        private static GDPRCookieConsentLicense NewPortalLicense(string serial)
        {
            var license = new GDPRCookieConsentLicense { LicenseType = (int)LicenseManager.LicenseType.Portal, SerialNumber = serial };
            license.GenerateLicenseAuthenticator();
            return license;
        }

        [Fact]
        public void FirstCheckOfAPortalStartsAFourteenDayTrial()
        {
            // The first check of portal 0 creates and stores a trial linked to an instance of that
            // portal, and counts as licensed.
            Assert.True(LicenseManager.IsLicensed(0));

            var trial = GDPRCookieConsentLicense.All().ToList().Single();
            Assert.Equal((int)LicenseManager.LicenseType.TrialLicense, trial.LicenseType);
            Assert.Equal(0, GDPRCookieConsentInstance.SingleOrDefault(i => i.Id == trial.InstanceId.Value).PortalId);
            var status = new Service().LicenseStatus(0);
            Assert.Equal("trial", status.Status);
            // A trial started moments ago already reports 13 remaining days.
            Assert.Equal(13, status.RemainingTrial);

            // Later checks reuse the trial instead of creating another.
            Assert.True(LicenseManager.IsLicensed(0));
            Assert.Single(GDPRCookieConsentLicense.All().ToList());
        }

        [Fact]
        public void ExpiredTrialIsUnlicensed()
        {
            LicenseManager.IsLicensed(1);
            var trial = GDPRCookieConsentLicense.SingleOrDefault(l => l.LicenseType == (int)LicenseManager.LicenseType.TrialLicense);
            trial.LicenseExpiry = DateTime.Now.AddDays(-1);
            trial.GenerateLicenseAuthenticator();
            // The earlier result is cached, so the cache must be cleared for the backdated expiry
            // to be seen.
            LicenseManager.ClearLicenseCache();

            Assert.False(LicenseManager.IsLicensed(1));
            Assert.Equal("unlicensed", new Service().LicenseStatus(1).Status);
        }

        [Fact]
        public void TamperedLicenseIsUnlicensed()
        {
            LicenseManager.IsLicensed(1);
            var trial = GDPRCookieConsentLicense.SingleOrDefault(l => l.LicenseType == (int)LicenseManager.LicenseType.TrialLicense);
            trial.LicenseExpiry = DateTime.Now.AddDays(100);
            // Saving a changed expiry without regenerating the authenticator leaves the stored
            // authenticator stale. The row is then refused even though its expiry is in the
            // future.
            trial.Save();
            LicenseManager.ClearLicenseCache();

            Assert.False(LicenseManager.IsLicensed(1));
        }

        [Fact]
        public void UnsignedLicenseIsRefused()
        {
            string error;
            var xml = "<license><productName>GDPRCookieConsentViper</productName><licenseType>Portal</licenseType><serialNumber>X1</serialNumber></license>";

            // A licence without a signature is refused with this message, and nothing is stored.
            Assert.False(LicenseManager.InstallXmlLicense(xml, out error));
            Assert.Equal("The license is not valid", error);
            Assert.Empty(GDPRCookieConsentLicense.All().ToList());
        }

        [Fact]
        public void AttachReplacesALoneTrialAndRefusesASecondLicense()
        {
            LicenseManager.IsLicensed(0);
            var bought = NewPortalLicense("S-1");
            string error;

            // Attaching to a portal that holds only its trial removes the trial, leaves the bought
            // licence as the only assigned one, and turns the status to licensed.
            Assert.True(LicenseManager.AttachLicenseToModule(0, bought.Id, out error));
            Assert.Equal(bought.Id, GDPRCookieConsentLicense.All().ToList().Single(l => l.InstanceId != null).Id);
            Assert.DoesNotContain(GDPRCookieConsentLicense.All().ToList(), l => l.LicenseType == (int)LicenseManager.LicenseType.TrialLicense);
            Assert.Equal("licensed", new Service().LicenseStatus(0).Status);

            var second = NewPortalLicense("S-2");
            // A second licence is refused while one is assigned, and it stays unassigned.
            // Re-attaching the licence already in place fails with a different message.
            Assert.False(LicenseManager.AttachLicenseToModule(0, second.Id, out error));
            Assert.Equal("Store already has a license, please unassign the existing license first", error);
            Assert.Null(GDPRCookieConsentLicense.SingleOrDefault(l => l.Id == second.Id).InstanceId);

            Assert.False(LicenseManager.AttachLicenseToModule(0, bought.Id, out error));
            Assert.Equal("Unable to assign license to the store, please reload the page and try again", error);
        }

        [Fact]
        public void DetachFreesALicense()
        {
            var bought = NewPortalLicense("S-3");
            string error;
            // Portal 2 has no trial, so the attach simply assigns the licence.
            LicenseManager.AttachLicenseToModule(2, bought.Id, out error);

            // Detaching clears both the instance link and the assignment key, which makes the
            // licence the first available one again. An unknown Id returns false.
            Assert.True(LicenseManager.DetachLicenseFromStore(bought.Id));
            var freed = GDPRCookieConsentLicense.SingleOrDefault(l => l.Id == bought.Id);
            Assert.Null(freed.InstanceId);
            Assert.Null(freed.AssignmentKey);
            Assert.Equal(bought.Id, GDPRCookieConsentLicense.GetFirstAvailableLicense().Id);
            Assert.False(LicenseManager.DetachLicenseFromStore(-5));
        }
    }
}
