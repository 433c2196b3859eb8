-- The teacher Paula (ID_PROFESSOR 1) already has a channel with her class Turma B, with no message yet.

INSERT INTO tb_chat_channel (CHANNEL_NOME, ID_PROFESSOR, IS_GROUP, ID_TURMA) VALUES ('turma102_professor1', 1, 1, 102);
