/*
 * Defines an exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace GartaTro.AssetType.GenAI.Exceptions
{
    public class GenAIConnectorException : Exception
    {
        public GenAIConnectorException(string message, Exception inner) : base(message, inner)
        {
        }

        public GenAIConnectorException(string message) : base(message)
        {
        }
    }
}
