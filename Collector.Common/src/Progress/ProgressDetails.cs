/*
 * Carries one progress report: an optional source, a message and a percentage clamped to 0–100, or
 * NaN when only a message is given. The conversions let a double or a string stand in for a
 * report, and turn a report back into its percentage or its message. Equality compares source,
 * message and percentage with a small tolerance, which the step handlers use to spot repeated
 * reports.
 */
using System;
using Collector.Common.Interfaces;

namespace Collector.Common.Progress
{
    public class ProgressDetails : IProgressDetails
    {
        public string Source { get;  }
        public string Message { get; }
        public double ProgressPercentage { get;  }

        /// <summary>
        /// A null report throws NullReferenceException here, because the property is read directly.
        /// </summary>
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

        public ProgressDetails(string message, double progressPercentage) : this(null, message, progressPercentage)
        {
        }

        public ProgressDetails(string sourceInstance, string message, double progressPercentage)
        {
            Source = sourceInstance;
            Message = message;
            // The value is clamped, so 150 becomes 100 and -5 becomes 0. NaN passes through both
            // Math calls unchanged, and it marks a report that has no percentage.
            ProgressPercentage = Math.Min(100, Math.Max(0, progressPercentage));
        }

        /// <summary>
        /// A message-only report carries NaN as its percentage.
        /// </summary>
        public ProgressDetails(string message) : this(message, double.NaN)
        {
        }

        public ProgressDetails(double progressPercentage) : this(null, progressPercentage)
        {
        }

        public override bool Equals(object obj2)
        {
            if (ReferenceEquals(this, obj2))
            {
                return true;
            }

            if (obj2 == null) return false;


            // Any IProgressDetails can equal this one, not only a ProgressDetails. Because NaN
            // minus NaN is NaN, two message-only reports never compare equal unless they are the
            // same object.
            if (!(obj2 is IProgressDetails p2)) return false;
            // The percentage tolerance is 1e-5. GetHashCode leaves the percentage out, so two values
            // inside the tolerance that are Equal also hash alike.
            return Source == p2.Source && Message == p2.Message && Math.Abs(ProgressPercentage - p2.ProgressPercentage) < 0.00001;
        }

        public static bool operator ==(ProgressDetails obj1, ProgressDetails obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            // If obj1 is null and obj2 is not, the null-conditional yields null, which is not
            // true, so the result is false.
            return obj1?.Equals(obj2) == true;
        }

        public override int GetHashCode()
        {
            return (Source?.GetHashCode() ?? 0) ^ (Message?.GetHashCode() ?? 0);
        }

        public  static bool operator !=(ProgressDetails obj1, ProgressDetails obj2)
        {
            return !(obj1 == obj2);
        }
    }
}
