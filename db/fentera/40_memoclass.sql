-- The teacher's memo class: recordings, the texts, recordings and homework (exercise packages) released
-- to classes and to each of their students, the message threads between teacher and student, and the
-- processes. The texts (tb_mytext) and the students' copies of them (tb_memo_textos_aluno) are in
-- 60_memo_texto.sql, the packages and exercises in 50_exercicios.sql.
-- A student's copy of a text, recording or homework has ID_SITUACAO:
--   texts: 1 released, 2 sent by the student, 3 in correction, 4 corrected and sent back, 5 finalised;
--   recordings: 1 released, 2 answered (the student's audio, DS_AUDIO_ALUNO, received);
--   exercises: 1 pending, 2 answered.

-- A recording of a level: its audio and video are files of the S3 folder nivel_<ID_NIVEL>.
CREATE TABLE tb_recording (
  ID_MEMO_RECORDING BIGINT AUTO_INCREMENT PRIMARY KEY,
  ID_NIVEL BIGINT NULL,
  DS_TITULO VARCHAR(200) NOT NULL,
  DS_INTRO TEXT NULL,
  DS_AUDIO VARCHAR(200) NULL,
  DS_VIDEO VARCHAR(500) NULL,
  ID_SITUACAO BIGINT NOT NULL DEFAULT 1,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

-- Texts, recordings and homework (ID_MEMO_HOMEWORK is a package's ID_PACOTE) released to a class.
CREATE TABLE tb_mytext_turma (
  ID_MEMO_TEXTO BIGINT NOT NULL,
  CODIGO_TURMA BIGINT NOT NULL,
  FL_LIBERADO INT NOT NULL DEFAULT 1,
  DH_LIBERACAO DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_MEMO_TEXTO, CODIGO_TURMA)
);

CREATE TABLE tb_recording_turma (
  ID_MEMO_RECORDING BIGINT NOT NULL,
  CODIGO_TURMA BIGINT NOT NULL,
  FL_LIBERADO INT NOT NULL DEFAULT 1,
  DH_LIBERACAO DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_MEMO_RECORDING, CODIGO_TURMA)
);

CREATE TABLE tb_homework_turma (
  ID_MEMO_HOMEWORK BIGINT NOT NULL,
  CODIGO_TURMA BIGINT NOT NULL,
  FL_LIBERADO INT NOT NULL DEFAULT 1,
  DH_LIBERACAO DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_MEMO_HOMEWORK, CODIGO_TURMA)
);

-- A recording released to a student, in the class ID_TURMA, in the order ID_SEQ; DS_AUDIO_ALUNO is the
-- student's answer (a file of the folder UPLOADFILE).
CREATE TABLE tb_recording_aluno (
  ID_ALUNO BIGINT NOT NULL,
  ID_MEMO_RECORDING BIGINT NOT NULL,
  ID_TURMA BIGINT NOT NULL,
  ID_SEQ BIGINT NOT NULL DEFAULT 1,
  ID_SITUACAO BIGINT NOT NULL DEFAULT 1,
  DS_AUDIO_ALUNO VARCHAR(200) NULL,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_ALUNO, ID_MEMO_RECORDING)
);

-- A package (homework) released to a student in the class ID_TURMA.
CREATE TABLE tb_homework_aluno (
  ID_ALUNO BIGINT NOT NULL,
  ID_MEMO_HOMEWORK BIGINT NOT NULL,
  ID_TURMA BIGINT NOT NULL,
  ID_SITUACAO BIGINT NOT NULL DEFAULT 1,
  DH_LIBERACAO DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_ALUNO, ID_MEMO_HOMEWORK)
);

-- An exercise released to a student (the phone reads it): a copy of the exercise and of its package
-- taken at the release. The phone's answer sets ID_SITUACAO 2 and the goals reached of the total,
-- NR_GOALS_OK of NR_GOALS_TOT; the package's grade is their share in percent.
CREATE TABLE tb_memo_exercicio_aluno (
  ID_ALUNO BIGINT NOT NULL,
  ID_EXERCICIO BIGINT NOT NULL,
  ID_PACOTE BIGINT NOT NULL,
  ID_TURMA BIGINT NOT NULL,
  ID_NIVEL BIGINT NOT NULL,
  ID_TIPO BIGINT NOT NULL,
  ID_SEQ BIGINT NOT NULL DEFAULT 1,
  ID_SITUACAO BIGINT NOT NULL DEFAULT 1,
  FL_CHECKPOINT BIGINT NOT NULL DEFAULT 0,
  DS_PACOTE VARCHAR(200) NULL,
  DT_LIBERACAO DATETIME NULL,
  DS_TITULO VARCHAR(200) NULL,
  DS_TEXTO TEXT NULL,
  DS_IMAGEM VARCHAR(200) NULL,
  DS_AUDIO VARCHAR(200) NULL,
  DS_VIDEO VARCHAR(500) NULL,
  NR_GOALS_OK BIGINT NULL,
  NR_GOALS_TOT BIGINT NULL,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ID_ALUNO, ID_EXERCICIO),
  KEY ix_pacote (ID_ALUNO, ID_PACOTE)
);

-- The message threads between teacher and student: one per student and text (TP_ORIGEM 1),
-- recording (2) or homework (3), ID_ORIGEM its ID_MEMO_TEXTO, ID_MEMO_RECORDING or ID_PACOTE.
-- FL_DIR 1 is written by the teacher, 0 by the student. FL_ENVIADO 1: the phone shows it (0: a
-- correction the teacher has not sent yet, or a text the teacher captured). TP_ANEXO 1: DS_ANEXO holds a
-- text (the phone shows DS_ANEXO instead of DS_MSG). ID_SEQ numbers the messages of a thread (set on insert).
CREATE TABLE tb_memo_messenger (
  ID_MSG BIGINT AUTO_INCREMENT PRIMARY KEY,
  TP_ORIGEM BIGINT NOT NULL,
  ID_ORIGEM BIGINT NOT NULL,
  ID_ALUNO BIGINT NOT NULL,
  ID_TURMA BIGINT NULL,
  ID_PROFESSOR BIGINT NULL,
  ID_SEQ BIGINT NOT NULL DEFAULT 1,
  FL_DIR INT NOT NULL,
  FL_ENVIADO BIGINT NOT NULL DEFAULT 1,
  DS_MSG TEXT NULL,
  TP_ANEXO BIGINT NULL,
  DS_ANEXO MEDIUMTEXT NULL,
  DH_MSG DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DH_MSG_TEXT VARCHAR(16) AS (DATE_FORMAT(DH_MSG, '%d/%m/%Y %H:%i')) VIRTUAL,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  KEY ix_thread (ID_ALUNO, TP_ORIGEM, ID_ORIGEM)
);

-- The recordings released to a student as the phone reads them (DH_ALT: changed since).
CREATE VIEW tb_memo_recording_aluno AS
SELECT ra.ID_ALUNO, ra.ID_MEMO_RECORDING, ra.ID_TURMA, COALESCE(r.ID_NIVEL, t.NIVEL_CODIGO, 0) AS ID_NIVEL, n.NIVEL,
  ra.ID_SEQ, ra.ID_SITUACAO, r.DS_TITULO, r.DS_INTRO, r.DS_AUDIO, r.DS_VIDEO, ra.DS_AUDIO_ALUNO,
  GREATEST(ra.DH_ALT, r.DH_ALT) AS DH_ALT, DATE_FORMAT(GREATEST(ra.DH_ALT, r.DH_ALT), '%d/%m/%Y %H:%i') AS DH_REF_TEXT
FROM tb_recording_aluno ra
JOIN tb_recording r ON r.ID_MEMO_RECORDING = ra.ID_MEMO_RECORDING
LEFT JOIN tb_turma t ON t.CODIGO = ra.ID_TURMA
LEFT JOIN tb_access_niveis n ON n.CODIGO = COALESCE(r.ID_NIVEL, t.NIVEL_CODIGO);

DELIMITER //

CREATE TRIGGER tr_memo_messenger_seq BEFORE INSERT ON tb_memo_messenger FOR EACH ROW
BEGIN
  SET NEW.ID_SEQ = (SELECT COALESCE(MAX(ID_SEQ), 0) + 1 FROM tb_memo_messenger
    WHERE ID_ALUNO = NEW.ID_ALUNO AND TP_ORIGEM = NEW.TP_ORIGEM AND ID_ORIGEM = NEW.ID_ORIGEM);
END //

-- Removes what is still untouched (situation 1) of the texts, recordings and exercises released to
-- students in a class they are no longer in, and the homework left without exercises; answers the count.
CREATE PROCEDURE proc_memoclass_limpar_turmas()
BEGIN
  DECLARE n BIGINT DEFAULT 0;
  DELETE c FROM tb_memo_textos_aluno c LEFT JOIN tb_aluno a ON a.ID_ALUNO = c.ID_ALUNO
  WHERE c.ID_SITUACAO = 1 AND NOT (c.ID_TURMA <=> a.ACCESS_TURMA);
  SET n = n + ROW_COUNT();
  DELETE r FROM tb_recording_aluno r LEFT JOIN tb_aluno a ON a.ID_ALUNO = r.ID_ALUNO
  WHERE r.ID_SITUACAO = 1 AND NOT (r.ID_TURMA <=> a.ACCESS_TURMA);
  SET n = n + ROW_COUNT();
  DELETE e FROM tb_memo_exercicio_aluno e LEFT JOIN tb_aluno a ON a.ID_ALUNO = e.ID_ALUNO
  WHERE e.ID_SITUACAO = 1 AND NOT (e.ID_TURMA <=> a.ACCESS_TURMA);
  SET n = n + ROW_COUNT();
  DELETE h FROM tb_homework_aluno h LEFT JOIN tb_aluno a ON a.ID_ALUNO = h.ID_ALUNO
  WHERE NOT (h.ID_TURMA <=> a.ACCESS_TURMA)
    AND NOT EXISTS (SELECT 1 FROM tb_memo_exercicio_aluno e WHERE e.ID_ALUNO = h.ID_ALUNO AND e.ID_PACOTE = h.ID_MEMO_HOMEWORK);
  SET n = n + ROW_COUNT();
  SELECT n AS ret;
END //

-- Releases to each student every exercise of the homework released to it that it does not have yet
-- (exercises added to a package after its release); answers the count.
CREATE PROCEDURE proc_memoclass_liberar_todos_exercicios()
BEGIN
  INSERT IGNORE INTO tb_memo_exercicio_aluno (ID_ALUNO, ID_EXERCICIO, ID_PACOTE, ID_TURMA, ID_NIVEL, ID_TIPO, ID_SEQ,
    FL_CHECKPOINT, DS_PACOTE, DT_LIBERACAO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO)
  SELECT h.ID_ALUNO, e.ID_EXERCICIO, p.ID_PACOTE, h.ID_TURMA, e.ID_NIVEL, e.ID_TIPO, e.ID_EXERCICIO,
    p.FL_CHECKPOINT, p.DS_PACOTE, COALESCE(p.DT_LIBERACAO, h.DH_LIBERACAO), e.DS_TITULO, e.DS_TEXTO, e.DS_IMAGEM, e.DS_AUDIO, e.DS_VIDEO
  FROM tb_homework_aluno h
  JOIN tb_pacote_exercicio p ON p.ID_PACOTE = h.ID_MEMO_HOMEWORK
  JOIN tb_exercicio e ON e.ID_PACOTE = p.ID_PACOTE
  WHERE NOT EXISTS (SELECT 1 FROM tb_memo_exercicio_aluno x WHERE x.ID_ALUNO = h.ID_ALUNO AND x.ID_EXERCICIO = e.ID_EXERCICIO);
  SELECT ROW_COUNT() AS ret;
END //

DELIMITER ;
