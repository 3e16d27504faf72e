/*
 * Exception for Kubernetes file validation errors, carrying a message, an optional inner exception
 * and an optional Title shown alongside the message.
 */
namespace GartaTro.AssetType.Kubernetes.Exceptions
{
    using System;

    public class KubernetesFileValidationException : Exception
    {
        public KubernetesFileValidationException(string message, Exception inner)
            : base(message, inner) { }

        public KubernetesFileValidationException(string message)
            : base(message) { }

        public KubernetesFileValidationException(string message, string title, Exception inner)
           : base(message, inner)
        {
            this.Title = title;
        }

        public KubernetesFileValidationException(string message, string title)
            : base(message)
        {
            this.Title = title;
        }

        /// <summary>
        /// Stays null unless one of the two constructors that take a title sets it; the public
        /// setter also allows changing it afterwards.
        /// </summary>
        public string Title { get; set; }
    }
}
