<%@ WebService Language="C#" Class="GalmeZa.Service" %>
