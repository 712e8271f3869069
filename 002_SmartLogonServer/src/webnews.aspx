<%@ Page Language="C#" Inherits="SmartLogonServer.webnews" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>网页新闻</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>网页新闻</h2>
<form data-search="news"><input type="hidden" name="tab" value="web" /></form>
<table id="news" border="1" data-list="webnews1.ashx" data-limit="50" data-edit="newsform" data-cols="ID,Title,UserName,CreateTime,PushTop">
<thead><tr><th>编号</th><th>标题</th><th>发布人</th><th>时间</th><th>置顶</th></tr></thead><tbody></tbody></table>
<form id="newsform" data-post="webNewsEdit.ashx">
<input type="hidden" name="Edit" value="new" /><input type="hidden" name="tab" value="web" />
<p>编号 <input name="ID" readonly="readonly" /> 标题 <input name="Title" /></p>
<p><textarea name="Content" rows="8" cols="80"></textarea></p>
<p><button type="button" onclick="formPost(this.form, 'new')">新增</button> <button type="button" onclick="formPost(this.form, 'edit')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
<form data-post="webnewspushtop.ashx">
<p>编号 <input name="id" /> <select name="PushTop"><option value="true">置顶</option><option value="false">取消置顶</option></select>
<button type="button" onclick="formPost(this.form)">确定</button> <span class="msg"></span></p>
</form>
<form method="post" enctype="multipart/form-data" action="webimageupload.ashx">
<p>图片 <input type="file" name="wangeditor-uploaded-image" /> <button>上传</button></p>
</form>
</body>
</html>
