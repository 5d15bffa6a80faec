-- The module's four tables for SQLite, as the table classes in Data/ describe them
-- (objectQualifier empty). The host runs this once, as DNN's installer would run the module's
-- SqlDataProvider script.
CREATE TABLE IF NOT EXISTS [GalmeZaInstance] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [PortalId] INTEGER NOT NULL,
    [StoreInstanceGuid] NVARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS [GalmeZaLicense] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [LicenseType] INTEGER NOT NULL,
    [SerialNumber] NVARCHAR(55) NULL,
    [AddOnName] INTEGER NULL,
    [LicenseExpiry] DATETIME NULL,
    [Version] INTEGER NULL,
    [LicenseAuthenicator] NVARCHAR(100) NOT NULL,
    [IV] NVARCHAR(100) NOT NULL,
    [InstanceId] INTEGER NULL REFERENCES [GalmeZaInstance] ([Id]),
    [AssignmentKey] NVARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS [GalmeZaPortalSetting] (
    [PortalSettingId] INTEGER PRIMARY KEY AUTOINCREMENT,
    [PortalId] INTEGER NOT NULL,
    [NoticePositionId] INTEGER NOT NULL,
    [Message] NVARCHAR(4000) NOT NULL,
    [ContinueButtonText] NVARCHAR(255) NOT NULL,
    [CookieTypeId] INTEGER NOT NULL,
    [CookiePolicyTabId] INTEGER NULL,
    [CookiePolicyButtonText] NVARCHAR(255) NOT NULL,
    [LoadBootstrapCss] BIT NOT NULL,
    [Template] NVARCHAR(255) NOT NULL,
    [SettingsButtonText] NVARCHAR(255) NOT NULL,
    [CookiePolicyHelpText] NVARCHAR(4000) NOT NULL,
    [StrictlyNeccessaryCookieText] NVARCHAR(4000) NOT NULL,
    [PerformanceCookieText] NVARCHAR(4000) NOT NULL,
    [FunctionalCookieText] NVARCHAR(4000) NOT NULL,
    [TargetingCookieText] NVARCHAR(4000) NOT NULL,
    [GoogleAnalyticCode] NVARCHAR(4000) NULL,
    [AutoAcceptCookiesByDefault] BIT NOT NULL
);

CREATE TABLE IF NOT EXISTS [GalmeZaPortalCookie] (
    [CookieId] INTEGER PRIMARY KEY AUTOINCREMENT,
    [PortalSettingId] INTEGER NOT NULL REFERENCES [GalmeZaPortalSetting] ([PortalSettingId]),
    [CookieTypeId] INTEGER NOT NULL,
    [CookieName] NVARCHAR(1000) NOT NULL
);
