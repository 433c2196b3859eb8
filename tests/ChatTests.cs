/*
 * Tests the teacher's chat over HTTP, using a teacher session on domain 3 whose login is 1.
 * Channels are named after the student or class and the teacher, such as aluno2_professor1.
 * Opening a receptor with an empty channel name creates its channel, so tests that send first call
 * Historico that way. Each message carries a Guid so that a test finds its own text among other
 * messages in the same channel.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace fentera.tests
{
    /// <summary>The teacher's chat with a student or a class, from the main page's menu.</summary>
    public class ChatTests
    {
        static Portal Professora()
        {
            var p = new Portal();
            Assert.Equal("", p.Entrar("3", "1", "prof"));
            return p;
        }

        /// <summary>
        /// The receptor is a student or class id, and isGroup tells which; the defaults fit a
        /// student channel that already exists.
        /// </summary>
        static string Historico(Portal p, string canal, string receptor = "0", string grupo = "false")
        {
            return p.Get("chat/ChatHistory?channelName=" + canal + "&receptorId=" + receptor + "&isGroup=" + grupo);
        }

        static void Enviar(Portal p, string canal, string mensagem, string login = "1")
        {
            // The send answers 0 even when the message is not kept, as the refused-login test
            // shows.
            Assert.Equal("0", p.Post("chat/sendMessage", "CHANNEL_NAME", canal, "MESSAGE", mensagem, "LOGIN_ID", login, "ID_DOMINIO", "3"));
        }

        [Fact]
        public void TheMenuListsTheTeachersChannelsAndWhomANewOneCanBeWith()
        {
            var p = Professora();
            Assert.Contains("data-post=\"/chat/chat_channel_listar\"", p.Get("acesso/entrar"));
            string lista = p.Post("chat/chat_channel_listar");
            // A class with a channel links by the channel's name; a class without one links with
            // an empty name, so it can be opened.
            Assert.Contains("channelName=turma102_professor1&amp;receptorId=102&amp;isGroup=true\" onclick", lista);
            Assert.Contains("channelName=&amp;receptorId=101&amp;isGroup=true\" onclick", lista);
            Assert.Contains(">Carla Aluna<", lista);
            // Channels belong to the teacher, so the admin's list lacks this one.
            Assert.DoesNotContain("turma102_professor1", Portal.Admin().Post("chat/chat_channel_listar"));
        }

        [Fact]
        public void OpeningAStudentWithoutAChannelCreatesItAndAMessageSentShowsInItsHistoryAndAsItsLastMessage()
        {
            var p = Professora();
            string vazio = Historico(p, "", "2");
            Assert.Contains("Conversa aluno2_professor1", vazio);
            Assert.Contains("name=\"LOGIN_ID\" value=\"1\"", vazio);
            string texto = "Oi Bruno " + Guid.NewGuid();
            Enviar(p, "aluno2_professor1", texto);
            Assert.Contains(texto, Historico(p, "aluno2_professor1"));
            // History is per user, so the admin does not see the teacher's message.
            Assert.DoesNotContain(texto, Historico(Portal.Admin(), "aluno2_professor1"));
            string lista = p.Post("chat/chat_channel_listar");
            // The row gives the student, the type and the last message, and the empty-name entry
            // for student 2 is gone.
            Assert.Matches("channelName=aluno2_professor1&amp;receptorId=2&amp;isGroup=false\" onclick=\"[^\"]*\">Bruno Aluno</a></td>\\s*<td>Aluno</td>\\s*<td>" + texto + "</td>", lista);
            Assert.DoesNotContain("channelName=&amp;receptorId=2&amp;", lista);
        }

        [Fact]
        public void AMessageWithAnotherLoginIsRefused()
        {
            var p = Professora();
            // Opens the class channel first, so the missing message below comes from the refusal
            // and not from a missing channel.
            Historico(p, "", "101", "true");
            string texto = "De outro " + Guid.NewGuid();
            Enviar(p, "turma101_professor1", texto, "2");
            // A session that never signed in publishes with the right login, and that message is
            // not kept either.
            new Portal().Post("chat/publishMessage", "CHANNEL_NAME", "turma101_professor1", "MESSAGE", texto, "LOGIN_ID", "1", "ID_DOMINIO", "3");
            Assert.DoesNotContain(texto, Historico(p, "turma101_professor1", "101", "true"));
            Assert.DoesNotContain(texto, p.Post("chat/chat_channel_listar"));
        }

        [Fact]
        public void ADeletedMessageIsGoneFromTheHistory()
        {
            var p = Professora();
            Historico(p, "", "1");
            string fica = "Fica " + Guid.NewGuid(), sai = "Sai " + Guid.NewGuid();
            Enviar(p, "aluno1_professor1", sai);
            Enviar(p, "aluno1_professor1", fica);
            string antes = Historico(p, "aluno1_professor1");
            // Reads START_TIME from the delete link in the row of the message to remove.
            string tempo = Regex.Match(antes, sai + "</td>\\s*<td><a href=\"#\" data-params=\"CHANNEL_NAME=aluno1_professor1&amp;START_TIME=(\\d+)\"").Groups[1].Value;
            Assert.NotEqual("", tempo);
            // Delete keys on the channel and that start time, and it removes only that message.
            Assert.Contains("Nenhuma conversa aberta", p.Post("chat/deleteMessage", "CHANNEL_NAME", "aluno1_professor1", "START_TIME", tempo));
            string depois = Historico(p, "aluno1_professor1");
            Assert.DoesNotContain(sai, depois);
            Assert.Contains(fica, depois);
        }
    }
}
