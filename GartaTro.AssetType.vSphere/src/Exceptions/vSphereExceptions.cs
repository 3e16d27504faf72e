/*
 * Three exception types that initialization throws to tell a rejected login, an unreachable server
 * and any other failure apart, each keeping the original exception as inner.
 */
using System;

namespace GartaTro.AssetType.vSphere.Exceptions {

    public class InvalidLoginException : Exception {
        public InvalidLoginException(string message, Exception inner) : base(message, inner) { }
    }

    public class ServerNotFoundException : Exception {
        public ServerNotFoundException(string message, Exception inner) : base(message, inner) { }
    }

    public class VSphereException : Exception {
        public VSphereException(string message, Exception inner) : base(message, inner) { }
    }
}
