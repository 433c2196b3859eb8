/*
 * Model for a homework correction thread. It holds the student's homework, the message record,
 * user and teacher message lists, a ds_msg string, and a nullable class id and grade.
 */
using fentera.entity;
using System;
using System.Collections.Generic;
using System.Web;

namespace fentera.viewmodels
{
    public class homeworkMensagensCorrecaoViewModel : BaseViewModel
    {
        public long? Id_turma { get; set; }
        public long? NotaAlunoPacote { get; set; }
        public tb_homework_aluno homework_aluno { get; set; }
        public tb_homework_mensagem homework { get; set; }
        public List<mensagemUsuario> mensagens { get; set; }
        public List<tb_mensagens_professor> mensagensProfessor { get; set; }
        public String ds_msg { get; set; }
    }
}
