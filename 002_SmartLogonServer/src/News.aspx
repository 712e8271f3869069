<%@ Page Language="C#" Inherits="SmartLogonServer.News" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= Title %></title></head>
<body>
<h2><%= Title %></h2>
<div><%= LastNews %></div>
</body>
</html>
