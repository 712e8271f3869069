<%@ Page Language="C#" Inherits="SmartLogonServer.CardManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("CardManage") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("CardManage") %></h2>
<form data-search="cards">卡号 <input name="cardno" /> 持卡人 <input name="holdername" /> 电话 <input name="phone" /> 卡组 <input name="cardgroup" /> <button>查询</button></form>
<table id="cards" border="1" data-list="Card.aspx" data-limit="50" data-edit="cardform" data-cols="CardNo,CardHolderName,CardHolderPhone,CardHolderID,CardHolderAddr,CardGroupName,OtherName">
<thead><tr><th>卡号</th><th>持卡人</th><th>电话</th><th>证件</th><th>地址</th><th>卡组</th><th>域用户名</th></tr></thead><tbody></tbody></table>
<p>共 <span id="cards-total"></span> 张</p>
<form id="cardform" data-post="CardEdit.aspx">
<input type="hidden" name="Edit" value="False" />
<p>卡号 <input name="CardNo" /> <button type="button" onclick="readCard(this.form.CardNo)">读卡</button>
持卡人 <input name="CardHolderName" /> 电话 <input name="CardHolderPhone" /> 证件 <input name="CardHolderID" /> 地址 <input name="CardHolderAddr" /></p>
<p>卡组 <select name="CardGroupID" data-list="CardGroup.ashx" data-value="ID" data-text="CardGroupName"></select>
域用户名 <input name="OtherName" /> 域密码 <input name="OtherPwd" type="password" /></p>
<p><button type="button" onclick="formPost(this.form, 'False')">新增</button> <button type="button" onclick="formPost(this.form, 'True')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
<form action="getupfile.ashx" method="post" enctype="multipart/form-data" target="importresult">
<p>从 Excel 导入 <input type="file" name="file_data" accept=".xls" /> 卡号格式 <select name="cardformat"><option value="1">十进制</option><option value="2">十进制（字节反序）</option>
<option value="3">十六进制</option><option value="4">十六进制（字节反序）</option></select> <button>导入</button></p>
</form>
<iframe name="importresult" width="800" height="60"></iframe>
</body>
</html>
