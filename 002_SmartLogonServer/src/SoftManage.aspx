<%@ Page Language="C#" Inherits="SmartLogonServer.SoftManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>软件授权</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>软件授权</h2>
<p id="resttips"><%= RestTips %></p>
<table border="1">
<tr><th>软件</th><td><%= softid %></td></tr><tr><th>pid</th><td><%= pid %></td></tr><tr><th>key</th><td><%= key %></td></tr>
<tr><th>注册码</th><td><%= des %></td></tr><tr><th>开始</th><td><%= begin %></td></tr><tr><th>到期</th><td><%= end %></td></tr>
<tr><th>试用</th><td><%= eva %></td></tr><tr><th>安装日期</th><td><%= datesetup %></td></tr><tr><th>费用</th><td><%= sottpriceDes %></td></tr>
</table>
<form data-post="setdescode.ashx">
<p>注册码 <input name="descode" size="60" /> <button type="button" onclick="formPost(this.form)">注册</button> <span class="msg"></span></p>
</form>
</body>
</html>
