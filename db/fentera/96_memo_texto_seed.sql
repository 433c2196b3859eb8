-- A teacher's text released to Ana (student 1) and Bruno (student 2) of Turma A.

INSERT INTO tb_mytext (ID_MEMO_TEXTO, ID_NIVEL, DS_TITULO, DS_INTRO, DS_TEXTO) VALUES
  (1, 1, 'My family', 'Write about your family.', 'Write five sentences about the people in your family.');

INSERT INTO tb_memo_textos_aluno (ID_ALUNO, ID_MEMO_TEXTO, ID_TURMA, ID_NIVEL, NIVEL, ID_SEQ, DS_TITULO, DS_INTRO, DS_TEXTO) VALUES
  (1, 1, 101, 1, 'Basic 1', 1, 'My family', 'Write about your family.', ''),
  (2, 1, 101, 1, 'Basic 1', 1, 'My family', 'Write about your family.', '');
