-- Exercise types (each with its editor view), and packages and exercises of the level Basic 1.

INSERT INTO tb_tipo_exercicio (ID_TIPO, DS_TIPO) VALUES (1, 'Múltipla escolha'), (2, 'Completar a frase');

INSERT INTO tb_pacote_exercicio (ID_PACOTE, DS_PACOTE, ID_NIVEL, DT_LIBERACAO, FL_CHECKPOINT) VALUES
  (1, 'Cores e números', 1, '2024-03-01', 0),
  (2, 'Revisão do Basic 1', 1, '2024-04-01', 1),
  (3, 'Rotina diária', 2, '2024-03-15', 0);

INSERT INTO tb_exercicio (ID_EXERCICIO, ID_TIPO, DS_TITULO, DS_TEXTO, DS_IMAGEM, DS_AUDIO, DS_VIDEO, ID_NIVEL, ID_PACOTE) VALUES
  (1, 1, 'Cores', 'What color is the sky?', '', '', '', 1, 1),
  (2, 2, 'Números', 'One, two, ___, four.', '', '', '', 1, 1),
  (3, 1, 'Revisão', 'Choose the greeting.', '', '', '', 1, 2);

INSERT INTO tb_exercicio_opcao (ID_EXERCICIO, ID_OPCAO, DS_TEXTO, DS_IMAGEM, DS_TEXTO2) VALUES
  (1, 1, 'Blue', '', ''), (1, 2, 'Red', '', ''), (1, 3, 'Green', '', ''),
  (2, 1, 'three', '', ''),
  (3, 1, 'Hello', '', ''), (3, 2, 'Table', '', '');
