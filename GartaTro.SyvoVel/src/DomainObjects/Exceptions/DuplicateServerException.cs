/*
 * Exception carrying a server address; the parameterless form leaves ServerAddress null, and
 * neither constructor sets a message.
 */
using System;
namespace GartaTro.SyvoVel.DomainObjects.Exceptions
{
    public class DuplicateServerException : Exception
    {
        public DuplicateServerException() { }

        public DuplicateServerException(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; set; }
    }
}
