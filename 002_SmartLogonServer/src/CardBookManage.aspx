<%@ Page Language="C#" Inherits="SmartLogonServer.CardBookManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>预约记录</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>预约记录</h2>
<form data-search="bookings">计算机 <input name="pccode" /> 名称 <input name="pcname" /> 卡号 <input name="cardno" /> 持卡人 <input name="cardholder" />
从 <input name="startdate" value="<%= DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") %>" /> 到 <input name="enddate" value="<%= DateTime.Now.AddDays(30).ToString("yyyy-MM-dd") %>" /> <button>查询</button></form>
<table id="bookings" border="1" data-list="bookingforadmin.ashx" data-limit="50" data-cols="ID,ComputerID,ComputerName,CardNo,CardHolderName,StartTime,EndTime,Status,BookingCode,CheckUser">
<thead><tr><th>编号</th><th>计算机</th><th>名称</th><th>卡号</th><th>持卡人</th><th>开始</th><th>结束</th><th>状态（0 待审核，1 已预约，2 已取消，3 未通过）</th><th>预约码</th><th>审核人</th></tr></thead><tbody></tbody></table>
<p>共 <span id="bookings-total"></span> 条</p>
</body>
</html>
