-- Rows a first start needs: permissions, menus, the administrator and the anonymous user.

INSERT INTO tb_seg_permissao (ID_PERMISSAO, DS_PERMISSAO) VALUES
  (1, 'Cadastro'), (1000, 'Controle de usuário'), (1015, 'Memoclass - My text'), (2000, 'Impersonate');

INSERT INTO tb_seg_menu (ID_MENU, DS_MENU, DS_LINK, ID_PERMISSAO, NR_ORDEM) VALUES
  (1001, 'Usuários', 'acesso/usuario_listar', 1000, 10),
  (1002, 'Trocar senha', 'acesso/usuario_trocarsenha', NULL, 11),
  (1003, 'Entrar como professor', 'acesso/usuario_impersonate', 2000, 12),
  (1004, 'Professores', 'acesso/professor_listar', 1, 13),
  (1005, 'Turmas', 'acesso/turma_listar', 1, 14),
  (1006, 'Alunos', 'acesso/aluno_listar', 1, 15),
  (2001, 'Notificações', 'acesso/notificacao_listar', 1, 20),
  (2002, 'Relatório de notificações', 'acesso/notificacao_relatorio', 1, 21),
  (2003, 'Mensagens', 'acesso/notifica_msg_listar', 1, 22),
  (2004, 'Calendário', 'acesso/calendario_listar', 1, 23),
  (2005, 'Blog', 'acesso/blog_listar', 1, 24),
  (2006, 'Eventos', 'acesso/evento_listar', 1, 25),
  (4001, 'Memo class', 'memoclass/Index', 1, 40),
  (4002, 'My text', 'memoclass/mytext_listar', 1, 41),
  (4003, 'Recording', 'memoclass/recording_listar', 1, 42),
  (4004, 'Manutenção de exercícios', 'memoclass/manutencao_exercicio_listar_niveis', 1, 43),
  (4005, 'Pacotes de exercícios', 'memoclass/pacote_exercicio_listar', 1, 44),
  (4006, 'Minhas turmas', 'memoclass/turmas_listar', 1015, 45),
  (4007, 'Mensagens dos alunos', 'memoclass/mensagens_professor', 1015, 46),
  (4008, 'Processos', 'memoclass/processos', 1, 47),
  (5001, 'Vídeos', 'video/video_listar', 1, 50),
  (5002, 'Enviar vídeo', 'video/Video_upload', 1, 51),
  (6001, 'Encontros', 'Encontro/encontro_listar', 1, 60),
  (7001, 'Chat', 'chat/chat_channel_listar', 1, 70);

INSERT INTO tb_seg_usuario (ID_USUARIO, ID_DOMINIO, CD_LOGIN, DS_NOME, DS_EMAIL, DS_SENHA) VALUES
  (1, 1, 'admin', 'Administrador', 'admin@localhost', 'admin'),
  (2, 0, 'BFNDFDKJECHDHBMA', 'Anônimo', NULL, '1');

INSERT INTO tb_seg_usuario_permissao (ID_USUARIO, ID_PERMISSAO, NR_ACAO)
SELECT 1, ID_PERMISSAO, 63 FROM tb_seg_permissao WHERE ID_PERMISSAO <> 1015;
