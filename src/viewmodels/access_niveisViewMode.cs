/*
 * Model for a level screen. It holds the chosen level and its id, all levels, a list of file
 * strings, the exercises with their options and packages, and the previous and next exercise. It
 * also carries ancora and mensagemRetorno back to the view. idDominio may be null.
 */
using System;
using System.Collections.Generic;
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class access_niveisViewMode : BaseViewModel
    {
        public long ID_NIVEL { get; set; }
        public tb_access_niveis nivel { get; set; }
        public List<tb_access_niveis> listNivel { get; set; }
        public List<String> srcArquivos { get; set; }
        public tb_exercicio exercicioAnt { get; set; }
        public tb_exercicio exercicioProx { get; set; }
        public List<tb_exercicio> exercicios { get; set; }
        public List<tb_exercicio_opcao> opcaoExercicios { get; set; }
        public List<tb_pacote_exercicio> pacotes { get; set; }
        public string ancora { get; set; }

        public string mensagemRetorno { get; set; }
        public long? idDominio { get; set; }
    }
}
