<%@ Application Inherits="SmartLogonServer.Global" Language="C#" %>
