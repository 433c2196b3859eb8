/*
 * One message in a correction thread as the view shows it. Data is preformatted text, and the
 * flags IsAnexo and IsEdicao are separate booleans.
 */
using System;
namespace fentera.viewmodels
{
    public class mensagemUsuario
    {
        public int Id { get; set; }
        public int IdTurma { get; set; }
        public string Nome { get; set; }
        public string Data { get; set; }
        public string Descricao { get; set; }
        public Boolean IsAnexo { get; set; }
        public Boolean IsEdicao { get; set; }
    }
}
