-- The memo class of Paula (teacher 1) in Turma A (class 101, level Basic 1): the texts 1 and 2 released
-- to the class, Ana (student 1) has sent text 2 with a message; a recording released to the class with
-- Ana's question; package 1 released to the class, answered by Ana (grade 80), and to Bruno (student 2)
-- only its first exercise (the process that releases every exercise completes it).

INSERT INTO tb_mytext (ID_MEMO_TEXTO, ID_NIVEL, DS_TITULO, DS_INTRO, DS_TEXTO) VALUES
  (2, 1, 'My school', 'Write about your school.', 'Describe your school and your teacher.');

INSERT INTO tb_memo_textos_aluno (ID_ALUNO, ID_MEMO_TEXTO, ID_TURMA, ID_NIVEL, NIVEL, ID_SEQ, DS_TITULO, DS_INTRO, DS_TEXTO, ID_SITUACAO) VALUES
  (1, 2, 101, 1, 'Basic 1', 2, 'My school', 'Write about your school.', 'My school is big. I likes my teacher.', 2),
  (2, 2, 101, 1, 'Basic 1', 2, 'My school', 'Write about your school.', '', 1);

INSERT INTO tb_mytext_turma (ID_MEMO_TEXTO, CODIGO_TURMA) VALUES (1, 101), (2, 101);

INSERT INTO tb_recording (ID_MEMO_RECORDING, ID_NIVEL, DS_TITULO, DS_INTRO, DS_AUDIO, DS_VIDEO) VALUES
  (1, 1, 'At the market', 'Listen and repeat.', 'market.mp3', ''),
  (2, 2, 'Daily routine', 'Listen and answer.', 'routine.mp3', '');

INSERT INTO tb_recording_turma (ID_MEMO_RECORDING, CODIGO_TURMA) VALUES (1, 101);

INSERT INTO tb_recording_aluno (ID_ALUNO, ID_MEMO_RECORDING, ID_TURMA, ID_SEQ, ID_SITUACAO, DS_AUDIO_ALUNO) VALUES
  (1, 1, 101, 1, 2, 'ana_market.mp3'),
  (2, 1, 101, 1, 1, NULL);

INSERT INTO tb_homework_turma (ID_MEMO_HOMEWORK, CODIGO_TURMA) VALUES (1, 101);

INSERT INTO tb_homework_aluno (ID_ALUNO, ID_MEMO_HOMEWORK, ID_TURMA) VALUES (1, 1, 101), (2, 1, 101);

INSERT INTO tb_memo_exercicio_aluno (ID_ALUNO, ID_EXERCICIO, ID_PACOTE, ID_TURMA, ID_NIVEL, ID_TIPO, ID_SEQ, ID_SITUACAO,
  FL_CHECKPOINT, DS_PACOTE, DT_LIBERACAO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO, NR_GOALS_OK, NR_GOALS_TOT) VALUES
  (1, 1, 1, 101, 1, 1, 1, 2, 0, 'Cores e números', '2024-03-01', 'Cores', 'What color is the sky?', '', '', '', 3, 4),
  (1, 2, 1, 101, 1, 2, 2, 2, 0, 'Cores e números', '2024-03-01', 'Números', 'One, two, ___, four.', '', '', '', 1, 1),
  (2, 1, 1, 101, 1, 1, 1, 1, 0, 'Cores e números', '2024-03-01', 'Cores', 'What color is the sky?', '', '', '', NULL, NULL);

INSERT INTO tb_memo_messenger (TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, FL_DIR, FL_ENVIADO, DS_MSG, TP_ANEXO, DS_ANEXO, DH_MSG) VALUES
  (1, 2, 1, 101, 0, 1, '', 1, 'My school is big. I likes my teacher.', '2024-05-02 10:00'),
  (1, 2, 1, 101, 0, 1, 'Professora, terminei o texto.', NULL, NULL, '2024-05-02 10:01'),
  (2, 1, 1, 101, 0, 1, 'Is my pronunciation right?', NULL, NULL, '2024-05-03 09:00');
