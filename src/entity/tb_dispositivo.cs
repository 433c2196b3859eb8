/*
 * Declares the row shape over ModelBase<tb_dispositivo>; the DEV_* fields and DS_FCM_TOKEN are
 * strings, and ID_DISPOSITIVO and ID_ALUNO are the only non-string properties, both long?.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_dispositivo : ModelBase<tb_dispositivo>
    {
        public string DEV_MANUFACTURER { get; set; }
        public string DEV_MODEL { get; set; }
        public string DEV_PLATFORM { get; set; }
        public string DEV_SERIAL { get; set; }
        public string DEV_UUID { get; set; }
        public string DEV_VERSION { get; set; }
        public string DS_FCM_TOKEN { get; set; }
        public long? ID_DISPOSITIVO { get; set; }
        public long? ID_ALUNO { get; set; }
    }
}
