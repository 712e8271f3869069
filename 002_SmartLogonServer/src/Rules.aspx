<%@ Page Language="C#" Inherits="SmartLogonServer.Rules" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>预约规则</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>预约规则</h2>
<table id="rules" border="1" data-list="BookingRules.ashx" data-limit="50" data-edit="ruleform" data-cols="ID,RuleName,SelectMode,Span,StartTime,EndTime">
<thead><tr><th>编号</th><th>规则</th><th>预约方式</th><th>时段长（分钟）</th><th>开始</th><th>结束</th></tr></thead><tbody></tbody></table>
<form id="ruleform" data-post="RulesEdit.ashx">
<input type="hidden" name="Edit" value="false" />
<p>编号 <input name="ID" size="4" /> 规则 <input name="RuleName" /> 预约方式 <select name="SelectMode"><option value="0">按时段</option><option value="1">自由时间</option></select>
时段长（分钟） <input name="Span" value="60" size="4" /> 开始 <input name="StartTime" value="08:00" size="5" /> 结束 <input name="EndTime" value="18:00" size="5" /></p>
<p><button type="button" onclick="formPost(this.form, 'false')">新增</button> <button type="button" onclick="formPost(this.form, 'true')">修改</button>
<button type="button" onclick="formPost(this.form, 'delete')">删除</button> <span class="msg"></span></p>
</form>
<h3>规则的时段（独占：只由管理员预约）</h3>
<form data-search="spans">规则编号 <input name="id" size="4" /> <button>查询</button></form>
<table id="spans" border="1" data-list="RuleMonopolize.ashx" data-edit="spanform" data-cols="RuleIndex,RuleStart,RuleEnd,RuleStat">
<thead><tr><th>序号</th><th>开始</th><th>结束</th><th>独占</th></tr></thead><tbody></tbody></table>
<form id="spanform" data-post="RuleMonopolizeEdit.ashx">
<p>规则编号 <input name="RuleID" size="4" /> 序号 <input name="RuleIndex" size="4" /> <select name="RuleStat"><option value="0">可预约</option><option value="1">独占</option></select>
<button type="button" onclick="formPost(this.form)">保存</button> <span class="msg"></span></p>
</form>
<h3>排除日期</h3>
<form data-post="RuleExceptDate.ashx">
<input type="hidden" name="mode" value="save" />
<p>规则编号 <input name="RuleID" size="4" /> <label><input type="checkbox" name="sat" value="true" />周六</label> <label><input type="checkbox" name="sun" value="true" />周日</label></p>
<p>排除日期 <input name="dates" size="40" /> 白名单日期 <input name="whites" size="40" />（yyyy-MM-dd，逗号分隔）</p>
<p><button type="button" onclick="this.form.mode.value='info'; formPost(this.form)">读取</button> <button type="button" onclick="this.form.mode.value='save'; formPost(this.form)">保存</button> <span class="msg"></span></p>
</form>
<h3>共享日期段</h3>
<form data-post="RulesData.ashx">
<input type="hidden" name="mode" value="saveshare" />
<p>规则编号 <input name="id" size="4" /> 从 <input name="startdate" type="date" /> 到 <input name="enddate" type="date" />
<button type="button" onclick="this.form.mode.value='share'; formPost(this.form)">读取</button> <button type="button" onclick="this.form.mode.value='saveshare'; formPost(this.form)">保存</button> <span class="msg"></span></p>
</form>
</body>
</html>
