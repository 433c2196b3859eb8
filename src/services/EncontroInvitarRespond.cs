using System;

namespace fentera.services
{
    /// <summary>Um aluno convidado para um encontro (das turmas do encontro) com a sua resposta, se respondeu.</summary>
    public class EncontroInvitarRespond
    {
        public long id_aluno { get; set; }
        public string ds_nome { get; set; }
        public string ds_turma { get; set; }
        public int? fl_resposta { get; set; }
        public string ds_resposta { get; set; }
        public string dh_resposta { get; set; }
    }
}
