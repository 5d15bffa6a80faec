<%@ WebHandler Language="C#" Class="GalmeZa.LicenseUpload" %>
