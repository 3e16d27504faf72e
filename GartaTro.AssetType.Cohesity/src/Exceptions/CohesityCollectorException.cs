/*
 * Signals a failure during resource collection and keeps the underlying cause as inner exception.
 */
using System;

namespace GartaTro.AssetType.Cohesity.Exceptions
{
    public class CohesityCollectorException : Exception
    {
        public CohesityCollectorException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
