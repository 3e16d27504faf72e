/*
 * One progress report: its source, a message and a percentage.
 */
using System;

namespace Collector.Common.Interfaces
{
    public interface IProgressDetails
    {
        string Source { get; }
        string Message { get; }
        Double ProgressPercentage { get; }
    }
}
