<%@ Page Language="C#" Inherits="SmartLogonServer.SystemParam" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("SystemParam") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("SystemParam") %></h2>
<form data-post="getsysparam.ashx"><input type="hidden" name="get" value="1" />
<p><button type="button" onclick="formPost(this.form)">读取</button> <span class="msg"></span></p></form>
<form data-post="savesysparam.ashx">
<p>参数 <select name="key"><option>advalue</option><option>line1</option><option>line2</option><option>uipwd</option><option>outoftime</option><option>outofcard</option><option>img</option></select>
值（img 为 data URL） <input name="value" /> <button type="button" onclick="formPost(this.form)">保存</button> <span class="msg"></span></p>
</form>
</body>
</html>
