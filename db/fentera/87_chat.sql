-- Chat: a teacher's channels, each with one student or with a whole class, and the channel's last
-- message (the messages themselves are kept by the PubNub service).

CREATE TABLE tb_chat_channel (
  ID_CHANNEL BIGINT AUTO_INCREMENT PRIMARY KEY,
  CHANNEL_NOME VARCHAR(100) NOT NULL UNIQUE,
  ID_PROFESSOR BIGINT NOT NULL,
  IS_GROUP TINYINT(1) NOT NULL DEFAULT 0,  -- 1: with the class ID_TURMA; 0: with the student ID_ALUNO
  ID_ALUNO BIGINT NULL,
  ID_TURMA BIGINT NULL,
  LAST_MESSAGE TEXT NULL,
  DH_LAST_MESSAGE DATETIME NULL,
  DH_CRIACAO DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
