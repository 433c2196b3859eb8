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
    postar(f.action, dados, alvo(f));
});
