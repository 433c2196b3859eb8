using System;
using System.Collections.Generic;

namespace fentera.portal
{
    /// <summary>
    /// Arquivos dos exercícios e dos vídeos no S3.
    /// </summary>
    public static class AWSSDK
    {
        /// <summary>Endereços, que um navegador abre, dos arquivos da pasta.</summary>
        public static List<string> GetFiles(string pasta, List<string> arquivos)
        {
            throw new NotImplementedException();
        }

        /// <summary>Envia o conteúdo (data URL em base64) como pasta/nome.</summary>
        public static void Upload(string pasta, string nome, string conteudo)
        {
            throw new NotImplementedException();
        }

        /// <summary>Envia o conteúdo (data URL em base64) como pasta/nome, sem esperar.</summary>
        public static void UploadFileAsync(string pasta, string nome, string conteudo)
        {
            throw new NotImplementedException();
        }

        /// <summary>Endereço assinado e temporário de um objeto.</summary>
        public static string GeneratePreSignedURL(string chave)
        {
            throw new NotImplementedException();
        }

        public static void Delete(string chave)
        {
            throw new NotImplementedException();
        }
    }
}
