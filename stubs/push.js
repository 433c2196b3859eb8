// Stand-in for the phone push service (FCM-like) that notificacao.enviar_nadata sends to (appSetting PUSH_URL).
// POST any path with a JSON message {token, title, body}: kept in memory, answered {"name": "messages/<n>"}.
// GET /received answers every message received so far, in order, as a JSON array.
// Usage: node stubs/push.js <port>   (listens on 127.0.0.1)
'use strict';
const http = require('http');
const porta = Number(process.argv[2] || 9180);
const recebidas = [];

http.createServer(function (req, res) {
    const responder = function (status, corpo) {
        res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' });
        res.end(JSON.stringify(corpo));
    };
    if (req.method === 'GET' && req.url === '/received') return responder(200, recebidas);
    if (req.method !== 'POST') return responder(404, { error: 'not found' });
    let texto = '';
    req.setEncoding('utf8');
    req.on('data', function (parte) { texto += parte; });
    req.on('end', function () {
        let msg;
        try { msg = JSON.parse(texto); } catch (e) { return responder(400, { error: 'invalid JSON' }); }
        recebidas.push(msg);
        responder(200, { name: 'messages/' + recebidas.length });
    });
}).listen(porta, '127.0.0.1');
