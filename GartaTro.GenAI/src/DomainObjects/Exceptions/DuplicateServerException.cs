/*
 * Exception that carries the conflicting server address in ServerAddress. Neither constructor sets
 * the base message.
 */
using System;

namespace GartaTro.GenAI.DomainObjects.Exceptions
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
