using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace fentera.portal
{
    /// <summary>
    /// Arquivos dos exercícios e dos vídeos no S3: o bucket videoBucketName no endereço S3Endpoint
    /// (pedidos no estilo de caminho), criado se falta.
    /// </summary>
    public static class AWSSDK
    {
        static readonly string endereco = ConfigurationManager.AppSettings["S3Endpoint"];
        static readonly string bucket = ConfigurationManager.AppSettings["videoBucketName"];
        static bool bucketCriado;
        static readonly object trava = new object();

        static AmazonS3Client cliente()
        {
            var s3 = new AmazonS3Client(new BasicAWSCredentials(ConfigurationManager.AppSettings["videoAwsAccessKeyId"],
                ConfigurationManager.AppSettings["videoAwsSecretAccessKey"]), new AmazonS3Config { ServiceURL = endereco, ForcePathStyle = true });
            lock (trava)
                if (!bucketCriado)
                {
                    if (!s3.ListBuckets().Buckets.Any(b => b.BucketName == bucket))
                        s3.PutBucket(bucket);
                    bucketCriado = true;
                }
            return s3;
        }

        /// <summary>Os vídeos estão na pasta video (a do videoController); uma chave sem pasta é dessa pasta.</summary>
        static string chaveVideo(string chave)
        {
            return chave.Contains("/") ? chave : "video/" + chave;
        }

        static string assinar(AmazonS3Client s3, string chave)
        {
            return s3.GetPreSignedURL(new GetPreSignedUrlRequest
            {
                BucketName = bucket,
                Key = chave,
                Verb = HttpVerb.GET,
                Protocol = endereco.StartsWith("https") ? Protocol.HTTPS : Protocol.HTTP,
                Expires = DateTime.UtcNow.AddMinutes(Convert.ToDouble(ConfigurationManager.AppSettings["presignedURLDuration"] ?? "60"))
            });
        }

        /// <summary>Endereços, que um navegador abre, dos arquivos da pasta (vazio para um nome vazio).</summary>
        public static List<string> GetFiles(string pasta, List<string> arquivos)
        {
            using (var s3 = cliente())
                return arquivos.Select(a => string.IsNullOrWhiteSpace(a) ? "" : assinar(s3, pasta + "/" + a)).ToList();
        }

        /// <summary>Envia o conteúdo (data URL em base64) como pasta/nome.</summary>
        public static void Upload(string pasta, string nome, string conteudo)
        {
            int virgula = conteudo.IndexOf(',');
            string tipo = conteudo.StartsWith("data:") && virgula > 0 ? conteudo.Substring(5, virgula - 5).Replace(";base64", "") : "";
            using (var s3 = cliente())
            using (var dados = new MemoryStream(Convert.FromBase64String(conteudo.Substring(virgula + 1))))
                s3.PutObject(new PutObjectRequest
                {
                    BucketName = bucket,
                    Key = pasta + "/" + nome,
                    InputStream = dados,
                    ContentType = tipo == "" ? "application/octet-stream" : tipo,
                    UseChunkEncoding = false
                });
        }

        /// <summary>Envia o conteúdo (data URL em base64) como pasta/nome, numa tarefa que se pode esperar.</summary>
        public static Task UploadFileAsync(string pasta, string nome, string conteudo)
        {
            return Task.Run(() => Upload(pasta, nome, conteudo));
        }

        /// <summary>Endereço assinado e temporário de um objeto.</summary>
        public static string GeneratePreSignedURL(string chave)
        {
            using (var s3 = cliente())
                return assinar(s3, chaveVideo(chave));
        }

        public static void Delete(string chave)
        {
            using (var s3 = cliente())
                s3.DeleteObject(bucket, chaveVideo(chave));
        }
    }
}
