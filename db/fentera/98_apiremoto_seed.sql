-- The phone interface: Ana's grade report (CGM 1001), and Elisa (student 10, user domain 2 '1010', password
-- SENHA10, phone 5) in Turma C (class 103, level Basic 1) with her own memo class: text 1, recording 1 and package 1
-- (exercises 1 and 2 pending) released to her; texts 2 and 3 and the checkpoint package 10 released to her class
-- but not yet to her (the automatic processes do it).

INSERT INTO cdb_boletim (CGM, UNIDADE, PERFIL, BIMESTRE, NIVEL, TURMA, CURSO, DS_TURMA, FLAG2, TIPO, DS_DATA, OBSERVACAO,
  MEDIAESCRITA1, MEDIAESCRITA2, MEDIAESCRITAF, TESTEORAL1, TESTEORAL2, TESTEORALF, TESTEESCRITO1, TESTEESCRITO2, TESTEESCRITOF,
  MEDIAFINAL1, MEDIAFINAL2, MEDIAFINALF, FALTAS1, FALTAS2, FALTASF, PROFESSOR, TITULO,
  ORALVOCABULARY1, ORALGRAMMAR1, ORALPRON1, ORALFLUENCY1, ORALPART1, NOTASPEAK,
  ORALVOCABULARY2, ORALGRAMMAR2, ORALPRON2, ORALFLUENCY2, ORALPART2, NOTASPEECH, FREQONLINE, DATA, data_criacao, data_termino) VALUES
  (1001, 1, 1, 1, 1, 101, 'Inglês', 'Turma A', 0, 'REG', '1º semestre 2026', 'Boa participação.',
   8, 9, 8.5, 7, 8, 7.5, 9, 9, 9, 7.8, 8.6, 8.2, 2, 1, 3, 'Paula Professora', 'Basic 1',
   'E', 'V', 'G', 'A', 'X', 3.5, 'E', 'E', 'E', 'E', 'E', 2.5, 95, '2026-06-15', '01/02/2026', '30/06/2026');

INSERT INTO tb_seg_usuario (ID_USUARIO, ID_DOMINIO, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA) VALUES
  (10, 2, '1010', 'Elisa Aluna', 'elisa@localhost', 'SENHA10');

INSERT INTO tb_turma (CODIGO, DESCRICAO, NIVEL_CODIGO, ID_PROFESSOR) VALUES (103, 'Turma C', 1, 1);

INSERT INTO tb_dispositivo (ID_DISPOSITIVO, ID_ALUNO, DEV_MANUFACTURER, DEV_MODEL, DEV_PLATFORM) VALUES (5, 10, 'Local', 'Phone', 'Android');

INSERT INTO tb_aluno (ID_ALUNO, ID_USUARIO, CD_MATRICULA, DS_SENHA_MATRICULA, DS_NOME, DS_EMAIL, ACCESS_TURMA, FL_TIPOMATRICULA, ID_CURSO, PEC) VALUES
  (10, 10, '1010', 'M1010', 'Elisa Aluna', 'elisa@localhost', 103, 1, 1, 'REG');

INSERT INTO tb_mytext (ID_MEMO_TEXTO, ID_NIVEL, DS_TITULO, DS_INTRO, DS_TEXTO) VALUES
  (3, 1, 'My town', 'Write about your town.', 'Describe the streets and places of your town.');

INSERT INTO tb_mytext_turma (ID_MEMO_TEXTO, CODIGO_TURMA) VALUES (1, 103), (2, 103), (3, 103);

INSERT INTO tb_memo_textos_aluno (ID_ALUNO, ID_MEMO_TEXTO, ID_TURMA, ID_NIVEL, NIVEL, ID_SEQ, DS_TITULO, DS_INTRO, DS_TEXTO) VALUES
  (10, 1, 103, 1, 'Basic 1', 1, 'My family', 'Write about your family.', '');

INSERT INTO tb_recording_turma (ID_MEMO_RECORDING, CODIGO_TURMA) VALUES (1, 103);

INSERT INTO tb_recording_aluno (ID_ALUNO, ID_MEMO_RECORDING, ID_TURMA, ID_SEQ) VALUES (10, 1, 103, 1);

INSERT INTO tb_pacote_exercicio (ID_PACOTE, DS_PACOTE, ID_NIVEL, DT_LIBERACAO, FL_CHECKPOINT) VALUES
  (10, 'Checkpoint de saudações', 1, '2024-06-01', 1);

INSERT INTO tb_exercicio (ID_EXERCICIO, ID_TIPO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO, ID_NIVEL, ID_PACOTE) VALUES
  (10, 1, 'Saudações', 'How are you?', '', '', '', 1, 10);

INSERT INTO tb_exercicio_opcao (ID_EXERCICIO, ID_OPCAO, DS_TEXTO, DS_IMAGEM, DS_TEXTO2) VALUES
  (10, 1, 'Fine, thanks.', '', ''), (10, 2, 'Ten o''clock.', '', '');

INSERT INTO tb_homework_turma (ID_MEMO_HOMEWORK, CODIGO_TURMA) VALUES (1, 103), (10, 103);

INSERT INTO tb_homework_aluno (ID_ALUNO, ID_MEMO_HOMEWORK, ID_TURMA) VALUES (10, 1, 103);

INSERT INTO tb_memo_exercicio_aluno (ID_ALUNO, ID_EXERCICIO, ID_PACOTE, ID_TURMA, ID_NIVEL, ID_TIPO, ID_SEQ, FL_CHECKPOINT, DS_PACOTE, DT_LIBERACAO,
  DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO) VALUES
  (10, 1, 1, 103, 1, 1, 1, 0, 'Cores e números', '2024-03-01', 'Cores', 'What color is the sky?', '', '', ''),
  (10, 2, 1, 103, 1, 2, 2, 0, 'Cores e números', '2024-03-01', 'Números', 'One, two, ___, four.', '', '', '');
