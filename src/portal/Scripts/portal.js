// Posts a menu link, a link with data-post (and its data-params) or a form, and puts the partial
// view returned into the element named by data-target, or else the form's or link's screen (#conteudo).
// A form's data-join names fields sent once, their values (checked boxes, chosen options) joined by commas.
function alvo(el) {
    var nome = el.getAttribute('data-target');
    return nome ? document.getElementById(nome) : (el.closest('.tela') || document.getElementById('conteudo'));
}
function postar(url, corpo, destino) {
    return fetch(url, { method: 'POST', body: corpo, credentials: 'same-origin' })
        .then(function (r) { return r.text(); })
        .then(function (html) { if (destino) destino.innerHTML = '<div class="tela">' + html + '</div>'; return html; });
}
document.addEventListener('click', function (e) {
    var a = e.target.closest('a[data-post]');
    if (!a) return;
    e.preventDefault();
    postar(a.getAttribute('data-post'), new URLSearchParams(a.getAttribute('data-params') || ''), alvo(a));
});
document.addEventListener('submit', function (e) {
    var f = e.target;
    e.preventDefault();
    if (f.id === 'login') {
        postar(f.action, new URLSearchParams(new FormData(f)), null).then(function (json) {
            var msg = JSON.parse(json).msg;
            if (msg) f.querySelector('.mensagem').textContent = msg;
            else location.href = f.getAttribute('data-login');
        });
        return;
    }
    var dados = new FormData(f);
    (f.getAttribute('data-join') || '').split(' ').forEach(function (n) { if (n) dados.set(n, dados.getAll(n).join(',')); });
    arquivos(f, dados).then(function (corpo) { postar(f.action, corpo, alvo(f)); });
});
// A file input with data-nome writes its file's name into the input whose id is data-nome, and its
// form sends the file as listFilesNomes (the name) and listFilesSrc (a data URL).
document.addEventListener('change', function (e) {
    var i = e.target, nome = i.getAttribute('data-nome');
    if (nome && i.files.length) document.getElementById(nome).value = i.files[0].name;
});
function arquivos(f, corpo) {
    return Promise.all(Array.prototype.map.call(f.querySelectorAll('input[type=file][data-nome]'), function (i) {
        return i.files.length && new Promise(function (feito) {
            var r = new FileReader();
            r.onload = function () { corpo.append('listFilesNomes', i.files[0].name); corpo.append('listFilesSrc', r.result); feito(); };
            r.readAsDataURL(i.files[0]);
        });
    })).then(function () { return corpo; });
}
