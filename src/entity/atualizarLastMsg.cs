/*
 * Holds two settable strings, CHANNEL_NOME and MESSAGE, which start null and have no logic.
 */
using System;

namespace fentera.entity
{
    public class atualizarLastMsg
    {
        public string CHANNEL_NOME { get; set; }
        public string MESSAGE { get; set; }
    }
}
