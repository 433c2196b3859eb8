// Stand-in for the meeting service's REST API (v2) that EncontroController calls (appSetting ZOOM_API_URL, ending in /v2/).
// Every call under /v2/ needs "authorization: Bearer <JWT>" signed HS256 with the secret (appSetting ZOOM_SECRET_KEY), else 401.
//   GET    /v2/users/{e-mail or id}          the user; 404 when it is not one of the users of stubs/meeting.json
//   POST   /v2/users/{e-mail or id}/meetings a new meeting {topic, start_time, duration, type, timezone, recurrence, settings}:
//                                            201 with its id, start_url, join_url and, when recurring (type 8), its occurrences
//   GET    /v2/meetings/{id}                 the meeting (404 when unknown)
//   PATCH  /v2/meetings/{id}                 changes the fields sent and computes the occurrences again: 204
//   DELETE /v2/meetings/{id}                 deletes it: 204
//   GET    /meetings                         (no token) every meeting kept, as a JSON array
// Times are the meeting's wall-clock times as sent (yyyy-MM-ddTHH:mm:ss). A recurrence {type, repeat_interval, end_date_time}
// repeats daily (type 1), weekly (2, on weekly_days "1".."7" = Sunday..Saturday, comma separated; else the start's day) or
// monthly (3, on monthly_day), every repeat_interval days, weeks or months, from the start up to the day of end_date_time.
// Its users are read from stubs/meeting.json. Its meetings and last id are kept in the file given (the start script
// hands it RUN/meetings.json) and read from it at start; the meetings of stubs/meeting.json are the first state without it.
// Usage: node stubs/meeting.js <port> <secret> [file]   (listens on 127.0.0.1)
'use strict';
const http = require('http');
const crypto = require('crypto');
const porta = Number(process.argv[2] || 9170);
const segredo = process.argv[3] || '';
const arquivo = process.argv[4];
const base = 'http://127.0.0.1:' + porta;
const fs = require('fs');
const dados = JSON.parse(fs.readFileSync(require('path').join(__dirname, 'meeting.json'), 'utf8'));
const reunioes = new Map();
let ultimo = 81000000000;

function texto(d) { return d.toISOString().slice(0, 19); }

// Computes the occurrences of a recurring meeting (type 8); answers an error message, or null.
function agendar(m) {
    m.start_time = String(m.start_time || '').slice(0, 19);
    const inicio = new Date(m.start_time + 'Z');
    if (isNaN(inicio)) return 'Invalid field: start_time';
    if (Number(m.type) !== 8) { delete m.recurrence; delete m.occurrences; return null; }
    const r = m.recurrence || {}, tipo = Number(r.type), passo = Number(r.repeat_interval) || 1;
    const fim = String(r.end_date_time || '').slice(0, 10);
    if (!/^\d{4}-\d{2}-\d{2}$/.test(fim)) return 'Invalid field: recurrence.end_date_time';
    const dias = String(r.weekly_days || inicio.getUTCDay() + 1).split(',').map(Number);
    const ocorrencias = [];
    for (let d = inicio, n = 0; texto(d).slice(0, 10) <= fim; d = new Date(d.getTime() + 86400000), n++) {
        const meses = (d.getUTCFullYear() - inicio.getUTCFullYear()) * 12 + d.getUTCMonth() - inicio.getUTCMonth();
        const vale = tipo === 1 ? n % passo === 0
            : tipo === 2 ? dias.includes(d.getUTCDay() + 1) && Math.floor((n + inicio.getUTCDay()) / 7) % passo === 0
            : tipo === 3 && d.getUTCDate() === Number(r.monthly_day || inicio.getUTCDate()) && meses % passo === 0;
        if (vale) ocorrencias.push({ occurrence_id: String(d.getTime()), start_time: texto(d), duration: m.duration, status: 'available' });
    }
    if (!ocorrencias.length) return 'Invalid field: recurrence';
    m.occurrences = ocorrencias;
    m.start_time = ocorrencias[0].start_time;
    return null;
}

function guardar(m) {
    m.uuid = m.uuid || crypto.randomBytes(12).toString('base64');
    m.start_url = base + '/s/' + m.id + '?zak=' + crypto.randomBytes(8).toString('hex');
    m.join_url = base + '/j/' + m.id;
    m.created_at = m.created_at || new Date().toISOString().slice(0, 19) + 'Z';
    reunioes.set(String(m.id), m);
}
const salvo = arquivo && fs.existsSync(arquivo) ? JSON.parse(fs.readFileSync(arquivo, 'utf8')) : null;
if (salvo) { ultimo = salvo.ultimo; salvo.meetings.forEach(function (m) { reunioes.set(String(m.id), m); }); }
else dados.meetings.forEach(function (m) { agendar(m); guardar(m); });

function gravar() {
    if (arquivo) fs.writeFileSync(arquivo, JSON.stringify({ ultimo: ultimo, meetings: Array.from(reunioes.values()) }));
}

function usuario(chave) {
    chave = decodeURIComponent(chave).toLowerCase();
    return dados.users.find(function (u) { return u.email.toLowerCase() === chave || u.id.toLowerCase() === chave; });
}

function autorizado(cabecalho) {
    const partes = String(cabecalho || '').replace(/^Bearer /, '').split('.');
    if (partes.length !== 3) return false;
    const assinatura = crypto.createHmac('sha256', segredo).update(partes[0] + '.' + partes[1]).digest('base64url');
    let carga;
    try { carga = JSON.parse(Buffer.from(partes[1], 'base64url').toString()); } catch (e) { return false; }
    return assinatura === partes[2] && (!carga.exp || carga.exp * 1000 > Date.now());
}

http.createServer(function (req, res) {
    const responder = function (status, corpo) {
        res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
        res.end(corpo === undefined ? '' : JSON.stringify(corpo));
    };
    const caminho = new URL(req.url, base).pathname;
    if (req.method === 'GET' && caminho === '/meetings') return responder(200, Array.from(reunioes.values()));
    if (!caminho.startsWith('/v2/')) return responder(404, { code: 404, message: 'Not found' });
    if (!autorizado(req.headers.authorization)) return responder(401, { code: 124, message: 'Invalid access token.' });
    let entrada = '';
    req.setEncoding('utf8');
    req.on('data', function (parte) { entrada += parte; });
    req.on('end', function () {
        let corpo = {};
        try { corpo = entrada ? JSON.parse(entrada) : {}; } catch (e) { return responder(400, { code: 300, message: 'Invalid request body.' }); }
        let p = /^\/v2\/users\/([^/]+)(\/meetings)?$/.exec(caminho);
        if (p) {
            const u = usuario(p[1]);
            if (!u) return responder(404, { code: 1001, message: 'User does not exist: ' + decodeURIComponent(p[1]) + '.' });
            if (!p[2] && req.method === 'GET') return responder(200, u);
            if (!p[2] || req.method !== 'POST') return responder(404, { code: 404, message: 'Not found' });
            const m = { id: ++ultimo, host_id: u.id, topic: corpo.topic, type: corpo.type, start_time: corpo.start_time, duration: corpo.duration,
                timezone: corpo.timezone, agenda: corpo.agenda, recurrence: corpo.recurrence, settings: corpo.settings };
            const erro = agendar(m);
            if (erro) return responder(400, { code: 300, message: erro });
            guardar(m);
            gravar();
            return responder(201, m);
        }
        p = /^\/v2\/meetings\/([^/]+)$/.exec(caminho);
        const m = p && reunioes.get(p[1]);
        if (!p) return responder(404, { code: 404, message: 'Not found' });
        if (!m) return responder(404, { code: 3001, message: 'Meeting does not exist: ' + p[1] + '.' });
        if (req.method === 'GET') return responder(200, m);
        if (req.method === 'DELETE') { reunioes.delete(p[1]); gravar(); return responder(204); }
        if (req.method !== 'PATCH') return responder(404, { code: 404, message: 'Not found' });
        const novo = Object.assign({}, m);
        ['topic', 'type', 'start_time', 'duration', 'timezone', 'agenda', 'recurrence', 'settings'].forEach(function (c) {
            if (c in corpo) novo[c] = corpo[c];
        });
        const erro = agendar(novo);
        if (erro) return responder(400, { code: 300, message: erro });
        reunioes.set(p[1], novo);
        gravar();
        responder(204);
    });
}).listen(porta, '127.0.0.1');
