using System;

namespace GartaTro.AssetType.AWS.Exceptions
{
    /// <summary>
    /// Carries a short Title alongside the message so the user-facing error can show a heading.
    /// </summary>
    public class AWSConnectorException : Exception
    {
        public AWSConnectorException(string message, string title, Exception inner) : base(message, inner)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}
