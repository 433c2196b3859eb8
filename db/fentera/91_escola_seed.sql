-- A small school for a first start: levels, one teacher, two classes, three students.

INSERT INTO tb_lista (CD_LISTA, VALOR, TEXTO, NR_ORDEM) VALUES
  ('SITUACAO', '1', 'Ativo', 1), ('SITUACAO', '2', 'Inativo', 2),
  ('TIPO_MATRICULA', '1', 'Regular', 1), ('TIPO_MATRICULA', '2', 'Bolsista', 2),
  ('CURSO', '1', 'Inglês', 1), ('CURSO', '2', 'Espanhol', 2);

INSERT INTO tb_access_niveis (CODIGO, NIVEL, DS_IDIOMA, FL_ATIVO) VALUES
  (1, 'Basic 1', 'Inglês', 1), (2, 'Basic 2', 'Inglês', 1), (3, 'Básico', 'Espanhol', 0);

INSERT INTO tb_seg_usuario (ID_USUARIO, ID_DOMINIO, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA) VALUES
  (3, 3, '1', 'Paula Professora', 'paula@localhost', 'prof'),
  (4, 2, '1001', 'Ana Aluna', 'ana@localhost', 'SENHA1'),
  (5, 2, '1002', 'Bruno Aluno', 'bruno@localhost', 'SENHA2');

INSERT INTO tb_seg_usuario_permissao (ID_USUARIO, ID_PERMISSAO, NR_ACAO) VALUES (3, 1, 7), (3, 1015, 1);

INSERT INTO tb_professor (ID_PROFESSOR, ID_USUARIO, DS_NOME, DS_EMAIL) VALUES (1, 3, 'Paula Professora', 'paula@localhost');

INSERT INTO tb_turma (CODIGO, DESCRICAO, NIVEL_CODIGO, ID_PROFESSOR) VALUES
  (101, 'Turma A', 1, 1), (102, 'Turma B', 2, 1);

INSERT INTO tb_aluno (ID_ALUNO, ID_USUARIO, CD_MATRICULA, DS_SENHA_MATRICULA, DS_NOME, DS_EMAIL, DT_NASCIMENTO, ACCESS_TURMA, FL_TIPOMATRICULA, ID_CURSO, PEC) VALUES
  (1, 4, '1001', 'M1001', 'Ana Aluna', 'ana@localhost', '2010-03-15', 101, 1, 1, 'REG'),
  (2, 5, '1002', 'M1002', 'Bruno Aluno', 'bruno@localhost', '2011-07-20', 101, 2, 1, 'REG'),
  (3, NULL, '1003', 'M1003', 'Carla Aluna', NULL, '2010-12-01', 102, 1, 1, 'REG');
