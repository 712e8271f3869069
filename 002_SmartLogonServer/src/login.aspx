<%@ Page Language="C#" Inherits="SmartLogonServer.login" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>智能卡登录管理 - 登录</title></head>
<body>
  <h2>智能卡登录管理</h2>
  <form method="post" action="login.aspx">
    <p>用户名或卡号 <input name="user" /></p>
    <p>密码 <input name="pwd" type="password" /></p>
    <p><button type="submit">登录</button> <span class="msg"><%= Message %></span></p>
  </form>
</body>
</html>
