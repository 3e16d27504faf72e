/*
 * Exception raised by the connector with a user-facing message and a short Title heading; the
 * two-argument constructor sets no inner exception.
 */
using System;

namespace GartaTro.AssetType.Azure.Exceptions
{
    public class AzureConnectorException : Exception
    {
        public AzureConnectorException(string message, string title, Exception inner) : base(message, inner)
        {
            Title = title;
        }
        public AzureConnectorException(string message, string title) : base(message)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}
