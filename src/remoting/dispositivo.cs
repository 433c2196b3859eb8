using System;
using System.Collections.Generic;
using fentera.entity;

namespace fentera.remoting
{
    public class dispositivo : ServicoBase
    {
        public dispositivo(tb_seg_sessao sessao) : base(sessao) { }

        /// <summary>
        /// Grava o celular: sem ID_DISPOSITIVO cria a linha; com ele, grava os campos preenchidos (o token do push,
        /// o aluno) e mantém os outros. Devolve o id do celular.
        /// </summary>
        public long? salvar(tb_dispositivo dispositivo)
        {
            long id = Banco.inserir(
                "INSERT INTO tb_dispositivo (ID_DISPOSITIVO, ID_ALUNO, DEV_UUID, DEV_SERIAL, DEV_MANUFACTURER, DEV_MODEL, DEV_VERSION, DEV_PLATFORM, DS_FCM_TOKEN) " +
                "VALUES (@ID_DISPOSITIVO, @ID_ALUNO, @DEV_UUID, @DEV_SERIAL, @DEV_MANUFACTURER, @DEV_MODEL, @DEV_VERSION, @DEV_PLATFORM, @DS_FCM_TOKEN) " +
                "ON DUPLICATE KEY UPDATE ID_ALUNO = COALESCE(VALUES(ID_ALUNO), ID_ALUNO), DEV_UUID = COALESCE(VALUES(DEV_UUID), DEV_UUID), " +
                "DEV_SERIAL = COALESCE(VALUES(DEV_SERIAL), DEV_SERIAL), DEV_MANUFACTURER = COALESCE(VALUES(DEV_MANUFACTURER), DEV_MANUFACTURER), " +
                "DEV_MODEL = COALESCE(VALUES(DEV_MODEL), DEV_MODEL), DEV_VERSION = COALESCE(VALUES(DEV_VERSION), DEV_VERSION), " +
                "DEV_PLATFORM = COALESCE(VALUES(DEV_PLATFORM), DEV_PLATFORM), DS_FCM_TOKEN = COALESCE(VALUES(DS_FCM_TOKEN), DS_FCM_TOKEN)", dispositivo);
            return dispositivo.ID_DISPOSITIVO ?? id;
        }
    }
}
