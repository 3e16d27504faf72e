/*
 * Internal exception that carries a message together with its underlying cause.
 */
using System;

namespace GartaTro.AssetType.Nutanix {
    internal class NutanixCollectorException : Exception {
        /// <summary>
        /// Both arguments go to Exception, so ex becomes InnerException.
        /// </summary>
        public NutanixCollectorException(string message, Exception ex) : base(message, ex) {
        }
    }
}
