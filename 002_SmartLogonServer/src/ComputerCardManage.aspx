<%@ Page Language="C#" Inherits="SmartLogonServer.BasewebMIREVIK" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>计算机上的卡</title><script src="js/site.js"></script></head>
<body>
<!-- #include file="nav.inc" -->
<h2>计算机上的卡</h2>
<iframe src="GetCounts.ashx" width="800" height="40"></iframe>
<form data-search="pcs">编号 <input name="pccode" /> 名称 <input name="name" /> 说明 <input name="memo" /> 计算机组 <input name="pcgroup" /> <button>查询</button></form>
<table id="pcs" border="1" data-list="ComputerCardpc.aspx" data-limit="50" data-edit="pcpick" data-cols="ComputerID,ComputerName,ComputerMemo,PCGroupName,CardCount">
<thead><tr><th>编号</th><th>名称</th><th>说明</th><th>计算机组</th><th>卡数</th></tr></thead><tbody></tbody></table>
<p>共 <span id="pcs-total"></span> 台</p>
<form id="pcpick" onsubmit="var t = document.getElementById('cc'); t.dataset.list = 'ComputerCard.aspx?computerid=' + encodeURIComponent(this.ComputerID.value) + '&amp;q='; listLoad(t); return false;">
<p>计算机 <input name="ComputerID" /> <button>显示它的卡</button></p></form>
<table id="cc" border="1" data-list="ComputerCard.aspx?computerid=&amp;q=" data-edit="timeform" data-cols="ComputerID,CardNo,CardHolderName,CardGroupName,AccessMode,CardValid,TransStatus,UserName,UpdateTime">
<thead><tr><th>计算机</th><th>卡号</th><th>持卡人</th><th>卡组</th><th>登录方式</th><th>有效期</th><th>状态（0 待下发，1 已下发，2 待删除）</th><th>操作员</th><th>时间</th></tr></thead><tbody></tbody></table>
<h3>可加的卡</h3>
<form data-search="selcards">计算机 <input name="computerid" /> 卡号或持卡人 <input name="keystr" /> <button>查询</button></form>
<table id="selcards" border="1" data-list="CardSelect.aspx" data-limit="50" data-cols="CardNo,CardHolderName,CardGroupName">
<thead><tr><th>卡号</th><th>持卡人</th><th>卡组</th></tr></thead><tbody></tbody></table>
<h3>可加的卡组</h3>
<form data-search="selgroups">计算机 <input name="computerid" /> 组名 <input name="keystr" /> <button>查询</button></form>
<table id="selgroups" border="1" data-list="Selector.ashx" data-limit="50" data-cols="ID,CardGroupName,GroupMemo">
<thead><tr><th>编号</th><th>卡组</th><th>说明</th></tr></thead><tbody></tbody></table>
<form data-post="ComputerCardEdit.aspx"><p>计算机 <input name="computerid" /> <select name="mode"><option value="card">卡号</option><option value="group">卡组编号</option></select>（# 分隔） <input name="cards" />
登录方式 <select name="accessmode"><option value="0">计算机帐号</option><option value="1">卡的帐号</option></select>
<button type="button" onclick="formPost(this.form)">加到计算机上</button> <span class="msg"></span></p></form>
<form data-post="ComputerCardEditAccessMode.ashx"><p>计算机 <input name="ComputerID" /> 卡号 <input name="CardNo" />
登录方式 <select name="AccessMode"><option value="0">计算机帐号</option><option value="1">卡的帐号</option></select>
<button type="button" onclick="formPost(this.form)">改登录方式</button> <span class="msg"></span></p></form>
<script>
// 由 GetCardConfig.ashx 读回卡的有效期和 7×2 时段（答 CardValid、Time11a...），填入时段表单（VTime11a...）；没存的填默认值
function readConfig(form) {
    fetch('GetCardConfig.ashx', { method: 'POST', credentials: 'same-origin', body: new URLSearchParams(new FormData(form)) }).then(json).then(function (cfg) {
        Object.keys(cfg).forEach(function (k) { var e = form.elements[k] || form.elements['V' + k]; if (e) { e.value = cfg[k] == null ? e.defaultValue : cfg[k]; } });
    });
}
</script>
<form id="timeform" data-post="CardTime.ashx" data-fill="readConfig"><p>计算机 <input name="ComputerID" /> 卡号 <input name="CardNo" /> 登录方式 <input name="AccessMode" value="0" /> 有效期 <input name="CardValid" value="2099-12-31" /></p>
<table border="1"><thead><tr><th>天</th><th>时段 1</th><th>时段 2</th></tr></thead><tbody>
<tr><td>1</td><td><input name="VTime11a" value="00:00" size="5" /> - <input name="VTime11b" value="23:59" size="5" /></td><td><input name="VTime12a" value="00:00" size="5" /> - <input name="VTime12b" value="23:59" size="5" /></td></tr>
<tr><td>2</td><td><input name="VTime21a" value="00:00" size="5" /> - <input name="VTime21b" value="23:59" size="5" /></td><td><input name="VTime22a" value="00:00" size="5" /> - <input name="VTime22b" value="23:59" size="5" /></td></tr>
<tr><td>3</td><td><input name="VTime31a" value="00:00" size="5" /> - <input name="VTime31b" value="23:59" size="5" /></td><td><input name="VTime32a" value="00:00" size="5" /> - <input name="VTime32b" value="23:59" size="5" /></td></tr>
<tr><td>4</td><td><input name="VTime41a" value="00:00" size="5" /> - <input name="VTime41b" value="23:59" size="5" /></td><td><input name="VTime42a" value="00:00" size="5" /> - <input name="VTime42b" value="23:59" size="5" /></td></tr>
<tr><td>5</td><td><input name="VTime51a" value="00:00" size="5" /> - <input name="VTime51b" value="23:59" size="5" /></td><td><input name="VTime52a" value="00:00" size="5" /> - <input name="VTime52b" value="23:59" size="5" /></td></tr>
<tr><td>6</td><td><input name="VTime61a" value="00:00" size="5" /> - <input name="VTime61b" value="23:59" size="5" /></td><td><input name="VTime62a" value="00:00" size="5" /> - <input name="VTime62b" value="23:59" size="5" /></td></tr>
<tr><td>7</td><td><input name="VTime71a" value="00:00" size="5" /> - <input name="VTime71b" value="23:59" size="5" /></td><td><input name="VTime72a" value="00:00" size="5" /> - <input name="VTime72b" value="23:59" size="5" /></td></tr>
</tbody></table>
<p><button type="button" onclick="formPost(this.form)">保存时段</button> <button type="button" onclick="readConfig(this.form)">读取时段</button> <span class="msg"></span></p></form>
<form data-post="ComputerCardDel.aspx"><p>计算机 <input name="ComputerID" /> 卡号 <input name="Card" />
<button type="button" onclick="formPost(this.form)">从计算机上删除</button> <span class="msg"></span></p></form>
</body>
</html>
