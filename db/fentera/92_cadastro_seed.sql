-- Registry screens: the class situations and a few postal codes.

INSERT INTO tb_lista (CD_LISTA, VALOR, TEXTO, NR_ORDEM) VALUES
  ('TURMA_SITUACAO', 'N', 'Em andamento', 1), ('TURMA_SITUACAO', 'F', 'Encerrada', 2);

INSERT INTO tb_cep (CD_CEP, DS_LOGRADOURO, DS_BAIRRO, DS_CIDADE, DS_UF) VALUES
  ('01310100', 'Avenida Paulista', 'Bela Vista', 'São Paulo', 'SP'),
  ('20040020', 'Avenida Rio Branco', 'Centro', 'Rio de Janeiro', 'RJ'),
  ('80010010', 'Rua XV de Novembro', 'Centro', 'Curitiba', 'PR');
