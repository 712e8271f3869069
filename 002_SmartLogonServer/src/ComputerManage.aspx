<%@ Page Language="C#" Inherits="SmartLogonServer.BasewebMIREVIK" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= GetString("ComputerManage") %></title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2><%= GetString("ComputerManage") %></h2>
<form data-search="pcs">编号 <input name="pccode" /> 名称 <input name="name" /> 说明 <input name="memo" /> 计算机组 <input name="pcgroup" /> <button>查询</button></form>
<table id="pcs" border="1" data-list="Computer.aspx" data-limit="50" data-edit="pcform" data-cols="ComputerID,ComputerName,PCDomain,ComputerUserName,ComputerDomain,ComputerMemo,PCGroupName,OutOfTime,OutOfCard,LogonUIImage,LogonUIText1,LogonUIText2,RuleID,RuleDays,BookStatus">
<thead><tr><th>编号</th><th>名称</th><th>设备号</th><th>用户名</th><th>域</th><th>说明</th><th>计算机组</th><th>超时锁</th><th>无卡锁</th><th>登录图片</th><th>文字1</th><th>文字2</th><th>规则</th><th>天数</th><th>状态</th></tr></thead><tbody></tbody></table>
<p>共 <span id="pcs-total"></span> 台</p>
<form id="pcform" data-post="ComputerEdit.aspx">
<input type="hidden" name="Edit" value="False" /><input type="hidden" name="ComputerGroup" value="<%= Session["GroupName"] %>" />
<p>编号 <input name="ComputerID" /> 名称 <input name="ComputerName" /> 设备号 <input name="PCDomain" /> 说明 <input name="ComputerMemo" />
计算机组 <select name="PCGroupID" data-list="PCGroup.ashx" data-value="ID" data-text="PCGroupName"></select></p>
<p>用户名 <input name="ComputerUserName" /> 密码 <input name="ComputerUserPwd" type="password" /> 域 <input name="ComputerDomain" /></p>
<p><button type="button" onclick="formPost(this.form, 'False')">新增</button> <button type="button" onclick="formPost(this.form, 'True')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
<form data-post="ComputerLockEdit.ashx"><p>编号 <input name="ComputerID" /> 超时锁 <input name="outoftime" value="0" /> 无卡锁 <input name="outofcard" value="0" />
<button type="button" onclick="formPost(this.form)">锁定设置</button> <span class="msg"></span></p></form>
<form data-post="ComputerUIEdit.ashx"><p>编号 <input name="ComputerID" /> 登录图片（.bmp 路径或 data URL） <input name="LogonUIImage" /> 文字1 <input name="LogonUIText1" /> 文字2 <input name="LogonUIText2" />
显示编辑框 <input name="LogonUIShowEdit" value="0" /> <button type="button" onclick="formPost(this.form)">登录界面</button> <span class="msg"></span></p></form>
<form data-post="ComputerRuleEdit.ashx"><p>编号 <input name="ComputerID" /> 规则 <input name="RuleID" value="1" /> 天数 <input name="RuleDays" value="7" /> 需审核 <input name="needcheck" value="0" /> 密码登录 <input name="codelogon" value="1" />
<button type="button" onclick="formPost(this.form)">预约规则</button> <span class="msg"></span></p></form>
<form data-post="computereditstatus.ashx"><p>编号 <input name="ComputerID" /> 状态 <input name="BookStatus" value="0" />
<button type="button" onclick="formPost(this.form)">预约状态</button> <span class="msg"></span></p></form>
<h3>复制卡到其它计算机</h3>
<form data-search="others">源计算机 <input name="srcid" /> 关键字 <input name="keystr" /> <button>查询</button></form>
<table id="others" border="1" data-list="computerselect.ashx" data-cols="ComputerID,ComputerName,ComputerMemo"><thead><tr><th>编号</th><th>名称</th><th>说明</th></tr></thead><tbody></tbody></table>
<form data-post="ComputerCopyToEdit.ashx"><p>源计算机 <input name="computerid" /> 目标（逗号分隔） <input name="others" />
<button type="button" onclick="formPost(this.form)">复制</button> <span class="msg"></span></p></form>
</body>
</html>
