/*
 * Holds three nullable ids and an IS_GROUP flag that defaults to false; the class has no logic.
 */
using System;

namespace fentera.entity
{
    public class criarChatChannel
    {
        public long? ID_ALUNO { get; set; }
        public long? ID_PROFESSOR { get; set; }
        public long? ID_TURMA { get; set; }
        public bool IS_GROUP { get; set; }
    }
}
