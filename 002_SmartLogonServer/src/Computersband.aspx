<%@ Page Language="C#" Inherits="SmartLogonServer.Computersband" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("Computersband") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("Computersband") %></h2>
<table id="mains" border="1" data-list="computerband.ashx" data-cols="ComputerID,ComputerName,ComputerMemo,SubCount">
<thead><tr><th>主机</th><th>名称</th><th>说明</th><th>副机数</th></tr></thead><tbody></tbody></table>
<form method="get" action="computerbandsub.ashx" target="subs">主机 <input name="mainpccode" /> <button>看副机</button></form>
<iframe name="subs" width="600" height="80"></iframe>
<h3>未绑定的计算机</h3>
<form data-search="free">关键字 <input name="keystr" /> <button>查询</button></form>
<table id="free" border="1" data-list="computerbandmainselect.ashx" data-cols="ComputerID,ComputerName,ComputerMemo"><thead><tr><th>编号</th><th>名称</th><th>说明</th></tr></thead><tbody></tbody></table>
<form data-post="computerbandedit.ashx">
<p>计算机 <input name="computerid" /> 方式 <select name="mode"><option value="addmain">设为主机</option><option value="deletemain">取消主机</option><option value="addsub">加副机</option><option value="deleteband">移除副机</option></select>
副机（逗号分隔） <input name="subids" /> 所属主机 <input name="mainid" />
<button type="button" onclick="formPost(this.form)">确定</button> <span class="msg"></span></p>
</form>
</body>
</html>
