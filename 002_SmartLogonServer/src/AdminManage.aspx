<%@ Page Language="C#" Inherits="SmartLogonServer.AdminManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("AdminManage") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("AdminManage") %></h2>
<p><%= GetDateNow() %></p>
<table id="admins" border="1" data-list="adminmanage.ashx" data-edit="adminform" data-cols="UserName,GroupName">
<thead><tr><th>管理员</th><th>组</th></tr></thead><tbody></tbody></table>
<table id="groups" border="1" data-list="AdminGroup.ashx" data-cols="GroupName"><thead><tr><th>管理员组</th></tr></thead><tbody></tbody></table>
<% if (ShowButton()) { %>
<form id="adminform" data-post="adminEdit.ashx">
<input type="hidden" name="Edit" value="False" />
<p>管理员 <input name="admin" /> 密码 <input name="pwd" type="password" />
<button type="button" onclick="formPost(this.form, 'False')">新增</button> <button type="button" onclick="formPost(this.form, 'True')">改密码</button>
<button type="button" onclick="formPost(this.form, 'Delete')">删除</button> <span class="msg"></span></p>
</form>
<% } %>
<form data-post="Changeuserpwd.aspx">
<p>我的旧密码 <input name="useroldpwd" type="password" /> 新密码 <input name="userpwd1" type="password" />
<button type="button" onclick="formPost(this.form)">修改我的密码</button> <span class="msg"></span></p>
</form>
</body>
</html>
