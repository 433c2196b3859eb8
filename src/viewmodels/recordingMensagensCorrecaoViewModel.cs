/*
 * Model for a recording correction thread: the student's recording, messages, ds_msg, and an audio
 * path rebuilt on every read.
 */
using fentera.entity;
using System;
using System.Collections.Generic;
using System.Web;

namespace fentera.viewmodels
{
    public class recordingMensagensCorrecaoViewModel : BaseViewModel
    {
        public long? Id_turma { get; set; }

        public tb_recording_aluno recording_aluno { get; set; }
        public tb_recording_mensagem recording { get; set; }
        public List<mensagemUsuario> mensagens { get; set; }
        public List<tb_mensagens_professor> mensagensProfessor { get; set; }
        public String ds_msg { get; set; }
        public String audio_aluno
        {
            get
            {
                // recording_aluno must be set before this is read. For example, DS_AUDIO_ALUNO
                // "a.mp3" gives "../UPLOADFILE/a.mp3".
                return "../UPLOADFILE/" + recording_aluno.DS_AUDIO_ALUNO;
            }
        }

    }
}
