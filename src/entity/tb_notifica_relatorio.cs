using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_notifica_relatorio : ModelBase<tb_notifica_relatorio>
    {
    }
}
