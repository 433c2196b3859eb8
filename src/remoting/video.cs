using System;
using System.Collections.Generic;
using fentera.entity;
using ralvelin.plataforma.comum.models;
using fentera.services;
using fentera.viewmodels;

namespace fentera.remoting
{
    public class video : ServicoBase
    {
        public video(tb_seg_sessao sessao) : base(sessao) { }

        public WISELista<Video> listar(Video video, int quantidade, string orderBy)
        {
            throw new NotImplementedException();
        }

        public tb_video_recordings detail(long ID_VIDEO_RECORDING)
        {
            throw new NotImplementedException();
        }

        public string delete(long ID_VIDEO_RECORDING)
        {
            throw new NotImplementedException();
        }

        public void publish_unpublish(long ID_VIDEO_RECORDING, long ID_USUARIO, bool publicar)
        {
            throw new NotImplementedException();
        }
    }
}
