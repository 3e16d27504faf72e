/*
 * Holds one progress report: an optional source, a message, and a percentage clamped to 0–100.
 * Conversion operators let a double or string stand in for a report, and turn a report back into
 * either. The message-only constructor stores NaN as the percentage, which the clamp leaves as
 * NaN. ConcurrentProgressHandler skips NaN values.
 */
using System;
using GartaTro.Collector.Common.Interfaces;


namespace GartaTro.Collector.Common.Progress
{
    /// <summary>
    /// Simple immutable basic implementation of `IProgressDetails` that can be implicitly
    /// converted into a percentage or message string.
    /// </summary>
    public class ProgressDetails : IProgressDetails
    {
        public string Source { get; }
        public string Message { get; }
        public double ProgressPercentage { get; }

        public static implicit operator double(ProgressDetails d)
        {
            return d.ProgressPercentage;
        }

        public static explicit operator ProgressDetails(double pct)
        {
            return new ProgressDetails(pct);
        }

        public static implicit operator string(ProgressDetails d)
        {
            return d.Message;
        }

        public static explicit operator ProgressDetails(string msg)
        {
            return new ProgressDetails(msg);
        }

        public ProgressDetails(string message, double progressPercentage)
            : this(null, message, progressPercentage)
        { }

        public ProgressDetails(string sourceInstance, string message, double progressPercentage)
        {
            Source = sourceInstance;
            Message = message;
            // For example, 150 becomes 100 and -5 becomes 0; NaN passes through both Math calls
            // unchanged.
            ProgressPercentage = Math.Min(100, Math.Max(0, progressPercentage));
        }

        public ProgressDetails(string message) : this(message, Double.NaN)
        { }

        public ProgressDetails(double progressPercentage) : this(null, progressPercentage)
        { }

        public override bool Equals(object obj2)
        {
            if (ReferenceEquals(this, obj2))
                return true;

            var pd = obj2 as IProgressDetails;
            
            if (obj2 == null || pd == null)
                return false;

            // This accepts any IProgressDetails, not only this class. Source and Message must
            // match exactly, and the percentages must lie within 0.00001 of each other.
            return (Source == pd?.Source && Message == pd.Message &&
                    Math.Abs(ProgressPercentage - pd.ProgressPercentage) < 0.00001);
        }

        public static bool operator ==(ProgressDetails obj1, ProgressDetails obj2)
        {
            // A null on the left equals only another null; otherwise this defers to Equals.
            if (ReferenceEquals(obj1, null))
                return ReferenceEquals(obj2, null);
            return obj1.Equals(obj2);
        }

        public override int GetHashCode()
        {
            // The hash leaves the percentage out, so objects that Equals finds near-equal also
            // hash alike.
            return (Source?.GetHashCode() ?? 0) ^ (Message?.GetHashCode() ?? 0);
        }

        public static bool operator !=(ProgressDetails obj1, ProgressDetails obj2)
        {
            return !(obj1 == obj2);
        }
        
    }

}
