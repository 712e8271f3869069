// 所有页面共用：列表按查询串（JSON 对象，后接 &_=时间）向列表处理程序取数据，表单以 POST 提交给编辑处理程序。
// 处理程序答空时即没有行
function json(r) { return r.text().then(function (t) { return t ? JSON.parse(t) : []; }); }
function listLoad(table) {
    var q = { limit: table.dataset.limit || 0, offset: 0 };
    document.querySelectorAll('form[data-search="' + table.id + '"] [name]').forEach(function (e) { q[e.name] = e.value; });
    fetch(table.dataset.list + '?' + encodeURIComponent(JSON.stringify(q)) + '&_=' + Date.now(), { credentials: 'same-origin' })
        .then(json).then(function (data) {
            var rows = data.rows || data, cols = table.dataset.cols.split(','), body = table.tBodies[0];
            body.innerHTML = '';
            rows.forEach(function (row) {
                var tr = body.insertRow();
                cols.forEach(function (c) { tr.insertCell().textContent = row[c] == null ? '' : row[c]; });
                tr.onclick = function () { formFill(table.dataset.edit, row); };
            });
            var total = document.getElementById(table.id + '-total');
            if (total) { total.textContent = data.total != null ? data.total : rows.length; }
        });
}
function formFill(formId, row) {
    var form = document.getElementById(formId);
    if (!form) { return; }
    Object.keys(row).forEach(function (k) { if (form.elements[k] && form.elements[k].type != 'hidden') { form.elements[k].value = row[k] == null ? '' : row[k]; } });
    if (form.dataset.fill) { window[form.dataset.fill](form); }
}
function listReload() {
    document.querySelectorAll('table[data-list]').forEach(listLoad);
    document.querySelectorAll('select[data-list]').forEach(function (sel) {
        fetch(sel.dataset.list + '?{}&_=' + Date.now(), { credentials: 'same-origin' }).then(json).then(function (data) {
            var v = sel.dataset.value, t = sel.dataset.text;
            sel.innerHTML = '<option value="0"></option>' + (data.rows || data).map(function (row) { return '<option value="' + row[v] + '">' + row[t] + '</option>'; }).join('');
        });
    });
}
function formPost(form, edit) {
    if (edit != null && form.elements.Edit) { form.elements.Edit.value = edit; }
    fetch(form.dataset.post, { method: 'POST', credentials: 'same-origin', body: new URLSearchParams(new FormData(form)) })
        .then(function (r) { return r.text(); }).then(function (t) {
            form.querySelector('.msg').textContent = t;
            listReload();
        });
    return false;
}
// 由读卡插件（ws://127.0.0.1:15232）读卡号填入 input：发 FunctionID 0（读卡号），答 FunctionID␟Result␟UID␟ReaderID␟CardNo␟strData...；
// 卡号取 strData（UID 各字节按低位在前的十进制，与 getupfile 导入的卡号同式）
function readCard(input) {
    var ws = new WebSocket('ws://127.0.0.1:15232');
    ws.onopen = function () { ws.send(['0', '1', '1', '0'].join('\uFFFA')); };
    ws.onmessage = function (e) {
        var f = e.data.split('\uFFFA');
        if (Number(f[1]) >= 0) { input.value = f[5]; }
        ws.close();
    };
}
document.addEventListener('DOMContentLoaded', function () {
    listReload();
    document.querySelectorAll('form[data-search]').forEach(function (f) { f.onsubmit = function () { listReload(); return false; }; });
});
