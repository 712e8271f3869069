<%@ Page Language="C#" Inherits="SmartLogonServer.mywebnews" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>新闻</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>新闻</h2>
<form data-search="news"><input type="hidden" name="tab" value="web" /></form>
<table id="news" border="1" data-list="webnews1.ashx" data-limit="50" data-edit="infoform" data-cols="Title,CreateTime">
<thead><tr><th>标题</th><th>时间</th></tr></thead><tbody></tbody></table>
<form id="infoform" data-post="webnewsinfo.ashx">
<input type="hidden" name="tab" value="web" />
<p>编号 <input name="ID" /> <button type="button" onclick="formPost(this.form)">查看</button></p>
<div class="msg"></div>
</form>
</body>
</html>
