<%@ Page Language="C#" Inherits="SmartLogonServer.Myusermsg" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>我的信息</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>我的信息</h2>
<p>卡号 <%= UserName %> 持卡人 <%= HolderName %></p>
<form data-post="changemyuserpwd.ashx">
<p>旧密码 <input name="useroldpwd" type="password" /> 新密码 <input name="userpwd1" type="password" />
<button type="button" onclick="formPost(this.form)">修改密码</button> <span class="msg"></span></p>
</form>
</body>
</html>
