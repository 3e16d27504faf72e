/*
 * Builds one diagnostic string from an exception by appending its ToString text, then recursing
 * into each inner exception in turn, outermost first, with no separator between entries.
 */
using System;
using System.Text;

namespace GartaTro.vSphere.Client.Infrastructure
{
    public static class ExceptionExtensions
    {
        public static string GetDetails(this Exception exception)
        {
            var sb = new StringBuilder();
            AppendErrorMessage(exception, sb);
            return sb.ToString();
        }

        private static void AppendErrorMessage(Exception exception, StringBuilder stringBuilder)
        {
            stringBuilder.Append(exception.ToString());
            if (exception.InnerException != null)
            {
                AppendErrorMessage(exception.InnerException, stringBuilder);
            }
        }
    }
}
