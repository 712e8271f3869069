<%@ Page Language="C#" Inherits="SmartLogonServer.MyNewBooking" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>我要预约</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>我要预约</h2>
<p>今天 <%= GetDateNow() %> <%= GetWeekName(0) %></p>
<form data-post="getspan.ashx">
<p>计算机 <input name="deviceid" /> 日期 <input name="date" value="<%= GetDateNow() %>" /> <button type="button" onclick="formPost(this.form)">查看时段</button></p>
<p>时段（status 0 可预约，1 已被预约，2 独占，3 不可预约）：<span class="msg"></span></p>
</form>
<form data-post="bookingsave.ashx">
<p>计算机 <input name="deviceid" /> 日期 <input name="date" value="<%= GetDateNow() %>" />
规则 <input name="timeid" size="4" /> 序号 <input name="timeindex" size="4" /> 开始 <input name="timestart" size="5" /> 结束 <input name="timeend" size="5" />
<button type="button" onclick="formPost(this.form)">按时段预约</button> <span class="msg"></span></p>
</form>
<h3>自由时间预约</h3>
<form data-post="getselfspan.ashx">
<p>计算机 <input name="deviceid" /> 日期 <input name="date" value="<%= GetDateNow() %>" /> <button type="button" onclick="formPost(this.form)">查看已预约和空闲时间</button></p>
<p><span class="msg"></span></p>
</form>
<form data-post="bookingselfsave.ashx">
<p>计算机 <input name="deviceid" /> 从 <input name="starttime" value="<%= GetDateNow() %> 08:00" /> 到 <input name="endtime" value="<%= GetDateNow() %> 08:30" />（yyyy-MM-dd HH:mm）
<button type="button" onclick="formPost(this.form)">预约</button> <span class="msg"></span></p>
</form>
</body>
</html>
