<%@ Page Language="C#" Inherits="SmartLogonServer.clientNews" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>客户端新闻</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>客户端新闻</h2>
<form data-search="news"><input type="hidden" name="tab" value="client" /></form>
<table id="news" border="1" data-list="webnews1.ashx" data-limit="50" data-edit="newsform" data-cols="ID,Title,UserName,CreateTime">
<thead><tr><th>编号</th><th>标题</th><th>发布人</th><th>时间</th></tr></thead><tbody></tbody></table>
<form id="newsform" data-post="webNewsEdit.ashx">
<input type="hidden" name="Edit" value="new" /><input type="hidden" name="tab" value="client" />
<p>编号 <input name="ID" readonly="readonly" /> 标题 <input name="Title" /></p>
<p><textarea name="Content" rows="8" cols="80"></textarea></p>
<p><button type="button" onclick="formPost(this.form, 'new')">新增</button> <button type="button" onclick="formPost(this.form, 'edit')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
<h3>发往的计算机</h3>
<form action="NewsComputer.ashx">新闻编号 <input name="newsid" /> <button>查看已发往的计算机</button></form>
<form data-search="pcs">新闻编号 <input name="newsid" /> <button>查询可选的计算机</button></form>
<table id="pcs" border="1" data-list="NewsPCSelect.ashx" data-limit="50" data-cols="ComputerID,ComputerName,PCGroupName">
<thead><tr><th>计算机编号</th><th>计算机名</th><th>计算机组</th></tr></thead><tbody></tbody></table>
<form data-post="NewsComputerEdit.ashx">
<p>新闻编号 <input name="newsid" /> 计算机编号（以 # 分隔）<input name="computers" /> <button type="button" onclick="formPost(this.form)">发送</button> <span class="msg"></span></p>
</form>
<form data-post="NewsComputerEditDel.ashx">
<p>新闻编号 <input name="newsid" /> 计算机编号 <input name="computerid" /> <button type="button" onclick="formPost(this.form)">取消发送</button> <span class="msg"></span></p>
</form>
</body>
</html>
