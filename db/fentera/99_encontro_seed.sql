-- The meetings' dropdowns and answers, and Paula's welcome meeting (81000000000 on the meeting service's stand-in,
-- stubs/meeting.json) for Turma A, which Ana has accepted.

INSERT INTO tb_lista (CD_LISTA, VALOR, TEXTO, NR_ORDEM) VALUES
  ('RECURRENCE', '1', 'Diária', 1), ('RECURRENCE', '2', 'Semanal', 2), ('RECURRENCE', '3', 'Mensal', 3),
  ('TIMEZONE', 'America/Sao_Paulo', 'Brasília', 1), ('TIMEZONE', 'America/Manaus', 'Manaus', 2),
  ('TIMEZONE', 'America/Noronha', 'Fernando de Noronha', 3), ('TIMEZONE', 'UTC', 'UTC', 4),
  ('ENCONTRO_RESPOSTA', '1', 'Aceito', 1), ('ENCONTRO_RESPOSTA', '2', 'Recusado', 2);

INSERT INTO tb_encontro (ID_ENCONTRO, DS_TITULO, DS_DESCR, DT_INICIAR, DT_TERMINO, DURACAO, TIPO, TIMEZONE, ID_NIVEL, ID_DOMINIO,
  ID_USUARIO, ID_PROFESSOR, ID_CRIAR, ID_ZOOM_ENCONTRO, INICIAR_URL, JUNTAR_URL) VALUES
  (1, 'Reunião de boas-vindas', 'Apresentação do semestre.', '2026-02-02 19:00', '2026-02-02 20:00', 60, 2, 'America/Sao_Paulo', 1, 3,
   3, 1, 3, '81000000000', 'http://127.0.0.1:9170/s/81000000000', 'http://127.0.0.1:9170/j/81000000000');

INSERT INTO tb_encontro_turma (ID_ENCONTRO, ID_TURMA) VALUES (1, 101);

INSERT INTO tb_encontro_detalhe (ID_ENCONTRO, DT_INICIAR, DURACAO, ID_OCORRENCIA) VALUES (1, '2026-02-02 19:00', 60, '81000000000');

INSERT INTO tb_encontro_aluno (ID_ENCONTRO, ID_ALUNO, FL_RESPOSTA) VALUES (1, 1, 1);
