<%@ Page Language="C#" Inherits="SmartLogonServer.Logout" %>
