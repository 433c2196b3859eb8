-- Dropdown lists of the communication screens (the situations of notifications and calendar days use
-- list SITUACAO), and the phones of the first three students, as signing in on them records them.

INSERT INTO tb_lista (CD_LISTA, VALOR, TEXTO, NR_ORDEM) VALUES
  ('NOTIFICACAO_TIPO_ACAO', '1', 'Resposta', 1), ('NOTIFICACAO_TIPO_ACAO', '2', 'Próximo nível', 2),
  ('NOTIFICACAO_TIPO_ACAO', '3', 'Mensagem', 3), ('NOTIFICACAO_TIPO_ACAO', '4', 'Fechar', 4),
  ('NOTIFICACAO_ICONE', 'check', 'Confirmar', 1), ('NOTIFICACAO_ICONE', 'close', 'Recusar', 2),
  ('NOTIFICACAO_ICONE', 'chat', 'Mensagem', 3), ('NOTIFICACAO_ICONE', 'help', 'Dúvida', 4),
  ('NOTIFICACAO_ICONE', 'star', 'Destaque', 5),
  ('CALENDARIO_TIPO', '1', 'Aviso', 1), ('CALENDARIO_TIPO', '2', 'Feriado', 2),
  ('CALENDARIO_TIPO', '3', 'Prova', 3), ('CALENDARIO_TIPO', '4', 'Evento', 4),
  ('EVENTO_SITUACAO', '1', 'Inscrições abertas', 1), ('EVENTO_SITUACAO', '2', 'Inscrições encerradas', 2),
  ('EVENTO_SITUACAO', '3', 'Cancelado', 3);

INSERT INTO tb_dispositivo (ID_DISPOSITIVO, ID_ALUNO, DEV_MANUFACTURER, DEV_MODEL, DEV_PLATFORM) VALUES
  (1, 1, 'Local', 'Phone', 'Android'), (2, 2, 'Local', 'Phone', 'Android'), (3, 3, 'Local', 'Phone', 'Android');
