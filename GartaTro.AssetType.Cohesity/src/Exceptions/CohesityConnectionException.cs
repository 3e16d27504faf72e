/*
 * Signals a failed login to the cluster and keeps the underlying error as inner exception.
 */
using System;

namespace GartaTro.AssetType.Cohesity.Exceptions
{
    public class CohesityConnectionException : Exception
    {
        public CohesityConnectionException(string message, Exception ex) : base(message, ex) { }
    }
}
