/*
 * Row of counters read from tb_memoclass_aluno_resumo; any non-null counter set before getList
 * becomes an equality filter, since ModelBase filters on each filled property that is a column.
 */
using System;
using ralvelin.plataforma.comum.models;

namespace fentera.entity
{
    public class tb_memoclass_aluno_resumo : ModelBase<tb_memoclass_aluno_resumo>
    {
        public long? QTD_EXERCICIO_FEITO { get; set; }
        public long? QTD_EXERCICIO_TOTAL { get; set; }
        public long? QTD_RECORD_FEITO { get; set; }
        public long? QTD_RECORD_TOTAL { get; set; }
        public long? QTD_TEXTO_CORRIGIDO { get; set; }
        public long? QTD_TEXTO_FEITO { get; set; }
        public long? QTD_TEXTO_TOTAL { get; set; }
    }
}
