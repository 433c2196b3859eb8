using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_mensagens_professor : ModelBase<tb_mensagens_professor>
    {
    }
}
