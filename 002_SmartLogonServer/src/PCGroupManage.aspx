<%@ Page Language="C#" Inherits="SmartLogonServer.PCGroupManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("PCGroupManage") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("PCGroupManage") %></h2>
<table id="groups" border="1" data-list="PCGroup.ashx" data-limit="50" data-edit="groupform" data-cols="ID,PCGroupName,GroupMemo,GroupOrder,PCCount">
<thead><tr><th>编号</th><th>计算机组</th><th>说明</th><th>排序</th><th>计算机数</th></tr></thead><tbody></tbody></table>
<form id="groupform" data-post="PCGroupEdit.ashx">
<input type="hidden" name="Edit" value="false" />
<p>编号 <input name="ID" /> 计算机组 <input name="PCGroupName" /> 说明 <input name="GroupMemo" /> 排序 <input name="GroupOrder" value="100" /></p>
<p><button type="button" onclick="formPost(this.form, 'false')">新增</button> <button type="button" onclick="formPost(this.form, 'true')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
</body>
</html>
