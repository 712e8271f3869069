<%@ Page Language="C#" Inherits="SmartLogonServer.ADAuth" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("ADAuth") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("ADAuth") %></h2>
<form data-post="ADAuthEdit.ashx">
<p>AD 用户名 <input name="userold" /> 密码 <input name="userpwd1" type="password" />
<button type="button" onclick="formPost(this.form)">保存</button> <span class="msg"></span></p>
</form>
</body>
</html>
