using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_tipo_exercicio : ModelBase<tb_tipo_exercicio>
    {
    }
}
