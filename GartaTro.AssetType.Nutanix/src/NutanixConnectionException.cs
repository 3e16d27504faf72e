/*
 * Exception for connection failures that can carry an optional Title alongside the message and
 * inner exception.
 */
using System;

namespace GartaTro.AssetType.Nutanix
{
    public class NutanixConnectionException : Exception
    {
        /// <summary>
        /// Title stays null unless a constructor taking a title is used, or it is set later.
        /// </summary>
        public string Title { get; set; }
        public NutanixConnectionException(string message) : base(message) { }
        public NutanixConnectionException(string message, string title) : base(message)
        {
            Title = title;
        }
        public NutanixConnectionException(string message, Exception ex) : base(message, ex) { }
        public NutanixConnectionException(string message, string title, Exception ex) : base(message, ex)
        {
            Title = title;
        }
    }
}
