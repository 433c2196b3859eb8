-- The phone interface (apiremoto): the students' grade reports, the options of the exercises as the phone
-- reads them, the procedures the phone's requests call (their parameters in the order of the proc_ classes'
-- properties), and the changes that sync_dbsite copies to the second database (dbsite).

-- A student's grade report (CGM: the student's registration number, tb_aluno.CD_MATRICULA); DH_ALT: changed since.
-- The oral marks (ORAL...1 of the first half, ...2 of the second) are letters E, V, G, A or other.
CREATE TABLE cdb_boletim (
  ID_BOLETIM BIGINT AUTO_INCREMENT PRIMARY KEY,
  CGM BIGINT NOT NULL,
  UNIDADE BIGINT NOT NULL DEFAULT 1,
  PERFIL BIGINT NOT NULL DEFAULT 1,
  BIMESTRE BIGINT NOT NULL DEFAULT 1,
  NIVEL BIGINT NOT NULL DEFAULT 0,
  TURMA BIGINT NOT NULL DEFAULT 0,
  CURSO VARCHAR(100) NULL,
  DS_TURMA VARCHAR(100) NULL,
  FLAG2 BIGINT NOT NULL DEFAULT 0,
  TIPO VARCHAR(20) NULL,
  DS_DATA VARCHAR(40) NULL,
  OBSERVACAO VARCHAR(1000) NULL,
  MEDIAESCRITA1 DOUBLE NULL, MEDIAESCRITA2 DOUBLE NULL, MEDIAESCRITAF DOUBLE NULL,
  TESTEORAL1 DOUBLE NULL, TESTEORAL2 DOUBLE NULL, TESTEORALF DOUBLE NULL,
  TESTEESCRITO1 DOUBLE NULL, TESTEESCRITO2 DOUBLE NULL, TESTEESCRITOF DOUBLE NULL,
  MEDIAFINAL1 DOUBLE NULL, MEDIAFINAL2 DOUBLE NULL, MEDIAFINALF DOUBLE NULL,
  FALTAS1 DOUBLE NULL, FALTAS2 DOUBLE NULL, FALTASF DOUBLE NULL,
  PROFESSOR VARCHAR(200) NULL,
  TITULO VARCHAR(200) NULL,
  DESCRICAO VARCHAR(1000) NULL,
  OBJETIVO VARCHAR(1000) NULL,
  DESCPROJETO VARCHAR(1000) NULL,
  ORALVOCABULARY1 VARCHAR(2) NULL, ORALVOCABULARY2 VARCHAR(2) NULL,
  ORALGRAMMAR1 VARCHAR(2) NULL, ORALGRAMMAR2 VARCHAR(2) NULL,
  ORALPRON1 VARCHAR(2) NULL, ORALPRON2 VARCHAR(2) NULL,
  ORALFLUENCY1 VARCHAR(2) NULL, ORALFLUENCY2 VARCHAR(2) NULL,
  ORALPART1 VARCHAR(2) NULL, ORALPART2 VARCHAR(2) NULL,
  NOTASPEAK DOUBLE NULL,
  ORALOBS1 VARCHAR(1000) NULL, ORALOBS2 VARCHAR(1000) NULL,
  FLAGORAL1 VARCHAR(10) NULL, FLAGORAL2 VARCHAR(10) NULL,
  DESCRICAOSPEECH VARCHAR(1000) NULL,
  NOTASPEECH DOUBLE NULL,
  FREQONLINE DOUBLE NULL,
  DATA DATE NULL,
  PAPER VARCHAR(100) NULL,
  RESULTPAPER DOUBLE NULL,
  YLE VARCHAR(100) NULL,
  data_criacao VARCHAR(10) NULL,
  data_termino VARCHAR(10) NULL,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  KEY ix_boletim_cgm (CGM)
);

-- The options of the exercises as the phone reads them.
CREATE VIEW tb_memo_exercicio_opcao AS
SELECT ID_EXERCICIO, ID_OPCAO, DS_TEXTO, DS_IMAGEM, DS_TEXTO2 FROM tb_exercicio_opcao;

-- The calendar days and events written, changed or removed (filled by the triggers below), that
-- sync_dbsite copies to dbsite once (FL_ENVIADO).
CREATE TABLE tb_dbsite_sync (
  ID_SYNC BIGINT AUTO_INCREMENT PRIMARY KEY,
  DS_TABELA VARCHAR(60) NOT NULL,
  ID_REGISTRO BIGINT NOT NULL,
  FL_ENVIADO TINYINT(1) NOT NULL DEFAULT 0,
  DH_ALT DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_sync_pendente (FL_ENVIADO, ID_SYNC)
);

DELIMITER //

CREATE TRIGGER tr_calendario_sync_ins AFTER INSERT ON tb_calendario FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_calendario', NEW.ID_CALENDARIO) //
CREATE TRIGGER tr_calendario_sync_upd AFTER UPDATE ON tb_calendario FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_calendario', NEW.ID_CALENDARIO) //
CREATE TRIGGER tr_calendario_sync_del AFTER DELETE ON tb_calendario FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_calendario', OLD.ID_CALENDARIO) //
CREATE TRIGGER tr_evento_sync_ins AFTER INSERT ON tb_evento FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_evento', NEW.ID_EVENTO) //
CREATE TRIGGER tr_evento_sync_upd AFTER UPDATE ON tb_evento FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_evento', NEW.ID_EVENTO) //
CREATE TRIGGER tr_evento_sync_del AFTER DELETE ON tb_evento FOR EACH ROW
  INSERT INTO tb_dbsite_sync (DS_TABELA, ID_REGISTRO) VALUES ('tb_evento', OLD.ID_EVENTO) //

-- The database's time, the reference of the phone's next request.
CREATE PROCEDURE proc_getdate(pID_PASSAPORTE VARCHAR(40))
BEGIN
  SELECT NOW() AS _DATE_NOW_;
END //

-- The student's exercises in the class: of the packages (EX_) and of the checkpoints (CP_), all and answered.
CREATE PROCEDURE proc_exercicio_aluno_total(pID_ALUNO BIGINT, pID_TURMA BIGINT)
BEGIN
  SELECT COUNT(CASE WHEN FL_CHECKPOINT = 0 THEN 1 END) AS EX_TOTAL,
    COUNT(CASE WHEN FL_CHECKPOINT = 0 AND ID_SITUACAO = 2 THEN 1 END) AS EX_FEITO,
    COUNT(CASE WHEN FL_CHECKPOINT <> 0 THEN 1 END) AS CP_TOTAL,
    COUNT(CASE WHEN FL_CHECKPOINT <> 0 AND ID_SITUACAO = 2 THEN 1 END) AS CP_FEITO
  FROM tb_memo_exercicio_aluno WHERE ID_ALUNO = pID_ALUNO AND ID_TURMA = pID_TURMA;
END //

-- The phone's answer to an exercise: answered, with the goals reached of the total.
CREATE PROCEDURE proc_memoclass_exercicio_respostaaluno(pID_ALUNO BIGINT, pID_EXERCICIO BIGINT, pID_PASSAPORTE VARCHAR(40),
  pNR_GOALS_OK BIGINT, pNR_GOALS_TOT BIGINT)
BEGIN
  UPDATE tb_memo_exercicio_aluno SET ID_SITUACAO = 2, NR_GOALS_OK = pNR_GOALS_OK, NR_GOALS_TOT = pNR_GOALS_TOT
  WHERE ID_ALUNO = pID_ALUNO AND ID_EXERCICIO = pID_EXERCICIO;
  SELECT ROW_COUNT() AS ret;
END //

-- The student's message in the thread of a text (TP_ANEXO 1: DS_ANEXO is the text, sent to the teacher: the
-- student's copy holds it and is sent, situation 2); answers its ID_MSG.
CREATE PROCEDURE proc_memoclass_text_novamsg_aluno(pDS_ANEXO MEDIUMTEXT, pDS_MSG TEXT, pID_ALUNO BIGINT, pID_MEMO_TEXTO BIGINT,
  pID_PASSAPORTE VARCHAR(40), pTP_ANEXO BIGINT)
BEGIN
  DECLARE vID BIGINT;
  INSERT INTO tb_memo_messenger (TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, FL_DIR, FL_ENVIADO, DS_MSG, TP_ANEXO, DS_ANEXO, DH_MSG)
  SELECT 1, pID_MEMO_TEXTO, pID_ALUNO, (SELECT ID_TURMA FROM tb_memo_textos_aluno WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_TEXTO = pID_MEMO_TEXTO),
    0, 1, pDS_MSG, NULLIF(pTP_ANEXO, 0), NULLIF(pDS_ANEXO, ''), NOW();
  SET vID = LAST_INSERT_ID();
  IF pTP_ANEXO = 1 THEN
    UPDATE tb_memo_textos_aluno SET DS_TEXTO = pDS_ANEXO, ID_SITUACAO = GREATEST(ID_SITUACAO, 2)
    WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_TEXTO = pID_MEMO_TEXTO;
  END IF;
  SELECT vID AS ret;
END //

-- The student's text as it stands on the phone (not sent), kept in the student's copy.
CREATE PROCEDURE proc_por_aluno_salva_texto(pDS_TEXTO MEDIUMTEXT, pID_ALUNO BIGINT, pID_MEMO_TEXTO BIGINT, pID_PASSAPORTE VARCHAR(40))
BEGIN
  UPDATE tb_memo_textos_aluno SET DS_TEXTO = pDS_TEXTO WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_TEXTO = pID_MEMO_TEXTO;
  SELECT ROW_COUNT() AS ret;
END //

-- The student's text kept in the copy (empty when none).
CREATE PROCEDURE proc_por_aluno_recupera_texto(pID_ALUNO BIGINT, pID_MEMO_TEXTO BIGINT, pID_PASSAPORTE VARCHAR(40))
BEGIN
  SELECT COALESCE((SELECT DS_TEXTO FROM tb_memo_textos_aluno WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_TEXTO = pID_MEMO_TEXTO), '') AS DS_ANEXO;
END //

-- The student's message, or its attachment (TP_ANEXO), in the thread of a recording; answers its ID_MSG.
CREATE PROCEDURE proc_memoclass_record_novamsg_aluno(pDS_ANEXO MEDIUMTEXT, pDS_MSG TEXT, pID_ALUNO BIGINT, pID_MEMO_RECORD BIGINT,
  pID_PASSAPORTE VARCHAR(40), pTP_ANEXO BIGINT)
BEGIN
  INSERT INTO tb_memo_messenger (TP_ORIGEM, ID_ORIGEM, ID_ALUNO, ID_TURMA, FL_DIR, FL_ENVIADO, DS_MSG, TP_ANEXO, DS_ANEXO, DH_MSG)
  SELECT 2, pID_MEMO_RECORD, pID_ALUNO, (SELECT ID_TURMA FROM tb_recording_aluno WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_RECORDING = pID_MEMO_RECORD),
    0, 1, pDS_MSG, NULLIF(pTP_ANEXO, 0), NULLIF(pDS_ANEXO, ''), NOW();
  SELECT LAST_INSERT_ID() AS ret;
END //

-- The student's audio answering a recording (a file of the folder UPLOADFILE): the recording is answered.
CREATE PROCEDURE proc_memoclass_record_audioaluno(pDS_ARQUIVO VARCHAR(200), pID_ALUNO BIGINT, pID_MEMO_RECORDING BIGINT, pID_PASSAPORTE VARCHAR(40))
BEGIN
  UPDATE tb_recording_aluno SET DS_AUDIO_ALUNO = pDS_ARQUIVO, ID_SITUACAO = 2
  WHERE ID_ALUNO = pID_ALUNO AND ID_MEMO_RECORDING = pID_MEMO_RECORDING;
  SELECT ROW_COUNT() AS ret;
END //

-- Releases to each active student the homework released to its class whose package's release date has come
-- and that it does not have yet, with the package's exercises; answers how many homework were released.
CREATE PROCEDURE proc_homework_liberar_automatico()
BEGIN
  DECLARE vTotal BIGINT;
  CREATE TEMPORARY TABLE tmp_homework AS
  SELECT a.ID_ALUNO, ht.ID_MEMO_HOMEWORK, a.ACCESS_TURMA AS ID_TURMA
  FROM tb_homework_turma ht
  JOIN tb_pacote_exercicio p ON p.ID_PACOTE = ht.ID_MEMO_HOMEWORK
  JOIN tb_aluno a ON a.ACCESS_TURMA = ht.CODIGO_TURMA AND a.ID_SITUACAO = 1
  WHERE ht.FL_LIBERADO = 1 AND COALESCE(p.DT_LIBERACAO, NOW()) <= NOW()
    AND NOT EXISTS (SELECT 1 FROM tb_homework_aluno h WHERE h.ID_ALUNO = a.ID_ALUNO AND h.ID_MEMO_HOMEWORK = ht.ID_MEMO_HOMEWORK);
  INSERT IGNORE INTO tb_homework_aluno (ID_ALUNO, ID_MEMO_HOMEWORK, ID_TURMA) SELECT ID_ALUNO, ID_MEMO_HOMEWORK, ID_TURMA FROM tmp_homework;
  SET vTotal = ROW_COUNT();
  INSERT IGNORE INTO tb_memo_exercicio_aluno (ID_ALUNO, ID_EXERCICIO, ID_PACOTE, ID_TURMA, ID_NIVEL, ID_TIPO, ID_SEQ,
    FL_CHECKPOINT, DS_PACOTE, DT_LIBERACAO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO)
  SELECT t.ID_ALUNO, e.ID_EXERCICIO, p.ID_PACOTE, t.ID_TURMA, e.ID_NIVEL, e.ID_TIPO, e.ID_EXERCICIO,
    p.FL_CHECKPOINT, p.DS_PACOTE, COALESCE(p.DT_LIBERACAO, NOW()), e.DS_TITULO, e.DS_TEXTO, e.DS_IMAGEM, e.DS_AUDIO, e.DS_VIDEO
  FROM tmp_homework t
  JOIN tb_pacote_exercicio p ON p.ID_PACOTE = t.ID_MEMO_HOMEWORK
  JOIN tb_exercicio e ON e.ID_PACOTE = p.ID_PACOTE;
  DROP TEMPORARY TABLE tmp_homework;
  SELECT vTotal AS ret;
END //

-- Brings each active student's memo class up to its class: the texts and recordings released to the class
-- that the student does not have yet; answers how many were released.
CREATE PROCEDURE proc_memoclass_ajuste_automatico()
BEGIN
  DECLARE vTotal BIGINT DEFAULT 0;
  INSERT IGNORE INTO tb_memo_textos_aluno (ID_ALUNO, ID_MEMO_TEXTO, ID_TURMA, ID_NIVEL, NIVEL, ID_SEQ, DS_TITULO, DS_INTRO, DS_TEXTO)
  SELECT a.ID_ALUNO, m.ID_MEMO_TEXTO, a.ACCESS_TURMA, COALESCE(m.ID_NIVEL, t.NIVEL_CODIGO, 0), n.NIVEL,
    (SELECT COUNT(*) FROM tb_memo_textos_aluno x WHERE x.ID_ALUNO = a.ID_ALUNO) + ROW_NUMBER() OVER (PARTITION BY a.ID_ALUNO ORDER BY m.ID_MEMO_TEXTO),
    m.DS_TITULO, m.DS_INTRO, ''
  FROM tb_aluno a
  JOIN tb_mytext_turma mt ON mt.CODIGO_TURMA = a.ACCESS_TURMA AND mt.FL_LIBERADO = 1
  JOIN tb_mytext m ON m.ID_MEMO_TEXTO = mt.ID_MEMO_TEXTO
  LEFT JOIN tb_turma t ON t.CODIGO = a.ACCESS_TURMA
  LEFT JOIN tb_access_niveis n ON n.CODIGO = COALESCE(m.ID_NIVEL, t.NIVEL_CODIGO)
  WHERE a.ID_SITUACAO = 1
    AND NOT EXISTS (SELECT 1 FROM tb_memo_textos_aluno c WHERE c.ID_ALUNO = a.ID_ALUNO AND c.ID_MEMO_TEXTO = m.ID_MEMO_TEXTO);
  SET vTotal = ROW_COUNT();
  INSERT IGNORE INTO tb_recording_aluno (ID_ALUNO, ID_MEMO_RECORDING, ID_TURMA, ID_SEQ)
  SELECT a.ID_ALUNO, rt.ID_MEMO_RECORDING, a.ACCESS_TURMA,
    (SELECT COUNT(*) FROM tb_recording_aluno x WHERE x.ID_ALUNO = a.ID_ALUNO) + ROW_NUMBER() OVER (PARTITION BY a.ID_ALUNO ORDER BY rt.ID_MEMO_RECORDING)
  FROM tb_aluno a
  JOIN tb_recording_turma rt ON rt.CODIGO_TURMA = a.ACCESS_TURMA AND rt.FL_LIBERADO = 1
  WHERE a.ID_SITUACAO = 1
    AND NOT EXISTS (SELECT 1 FROM tb_recording_aluno r WHERE r.ID_ALUNO = a.ID_ALUNO AND r.ID_MEMO_RECORDING = rt.ID_MEMO_RECORDING);
  SET vTotal = vTotal + ROW_COUNT();
  SELECT vTotal AS ret;
END //

DELIMITER ;
