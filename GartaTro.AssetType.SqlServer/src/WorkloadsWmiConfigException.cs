using System;

namespace GartaTro.AssetType.SqlServer
{
    /// <summary>
    /// There was an issue with a WMI Command.
    /// </summary>
    public class WorkloadsWmiConfigException : Exception
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkloadsWmiConfigException"/> class.
        /// </summary>
        public WorkloadsWmiConfigException()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkloadsWmiConfigException"/> class.
        /// </summary>
        /// <param name="message">A message describing the exception</param>
        public WorkloadsWmiConfigException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkloadsWmiConfigException"/> class.
        /// </summary>
        /// <param name="message">A message describing the exception</param>
        /// <param name="innerException">An exception that caused this exception</param>
        public WorkloadsWmiConfigException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
