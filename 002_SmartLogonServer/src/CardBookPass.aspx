<%@ Page Language="C#" Inherits="SmartLogonServer.CardBookPass" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>预约审核</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>预约审核</h2>
<form data-search="waiting">计算机 <input name="pccode" /> 名称 <input name="pcname" /> 卡号 <input name="cardno" /> 持卡人 <input name="cardholder" /> <button>查询</button></form>
<table id="waiting" border="1" data-list="bookingforpass.ashx" data-limit="50" data-edit="passform" data-cols="ID,ComputerID,ComputerName,CardNo,CardHolderName,StartTime,EndTime">
<thead><tr><th>编号</th><th>计算机</th><th>名称</th><th>卡号</th><th>持卡人</th><th>开始</th><th>结束</th></tr></thead><tbody></tbody></table>
<form id="passform" data-post="bookingpass.ashx">
<input type="hidden" name="pass" value="1" />
<p>编号 <input name="ID" size="4" /> <button type="button" onclick="this.form.pass.value='1'; formPost(this.form)">通过</button>
<button type="button" onclick="this.form.pass.value='0'; formPost(this.form)">不通过</button> <span class="msg"></span></p>
</form>
</body>
</html>
