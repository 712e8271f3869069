<%@ Page Language="C#" Inherits="SmartLogonServer.exportdata" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>登录记录</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>登录记录 <%= GroupName %></h2>
<form id="form1" runat="server" data-search="records" data-post="exportrecord.ashx">
<p>开始 <input name="start" value="<%= DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd") %>" /> 结束 <input name="end" value="<%= DateTime.Now.ToString("yyyy-MM-dd") %>" />
计算机编号 <input name="pccode" /> 计算机名 <input name="name" /> 持卡人 <input name="holdername" /> 卡号 <input name="cardno" /></p>
<p>类型（0 为全部）<input name="type" value="0" /> 计算机组 <input name="pcgroup" value="全部" /> 卡组 <input name="cardgroup" value="全部" />
<button>查询</button> <button type="button" onclick="formPost(this.form)">导出</button> <a href="recorddown.csv">下载导出的文件</a> <span class="msg"></span></p>
</form>
<table id="records" border="1" data-list="LogonList.ashx" data-limit="50" data-cols="CardNo,CardHolderName,ComputerID,ComputerName,ComputerWinUser,LogonTime,LogoutTime,TotalTime,LogonResult,ActionType,PCGroupName,CardGroupName">
<thead><tr><th>卡号</th><th>持卡人</th><th>计算机编号</th><th>计算机名</th><th>Windows 用户</th><th>登录时间</th><th>退出时间</th><th>时长</th><th>结果</th><th>类型</th><th>计算机组</th><th>卡组</th></tr></thead><tbody></tbody></table>
<p>共 <span id="records-total"></span> 条</p>
</body>
</html>
