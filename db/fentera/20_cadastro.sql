-- Registry screens: the postal codes that acesso/getCep looks up (CD_CEP: the eight digits).

CREATE TABLE tb_cep (
  CD_CEP CHAR(8) PRIMARY KEY,
  DS_LOGRADOURO VARCHAR(200) NOT NULL,
  DS_BAIRRO VARCHAR(100) NULL,
  DS_CIDADE VARCHAR(100) NOT NULL,
  DS_UF CHAR(2) NOT NULL
);
