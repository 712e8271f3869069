<%@ Page Language="C#" Inherits="SmartLogonServer.MyBookingRecord" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>我的预约</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>我的预约</h2>
<table id="records" border="1" data-list="bookingrecord.ashx" data-limit="50" data-edit="cancelform" data-cols="ID,ComputerID,ComputerName,StartTime,EndTime,Status,BookingCode">
<thead><tr><th>编号</th><th>计算机</th><th>名称</th><th>开始</th><th>结束</th><th>状态（0 待审核，1 已预约，2 已取消，3 未通过）</th><th>预约码</th></tr></thead><tbody></tbody></table>
<form id="cancelform" data-post="bookingcancel.ashx">
<p>编号 <input name="ID" size="4" /> <button type="button" onclick="formPost(this.form)">取消预约</button> <span class="msg"></span></p>
</form>
</body>
</html>
