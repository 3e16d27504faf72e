/*
 * Defines a base exception for vSphere client errors and a subclass for failed authentication,
 * each with the usual three constructors. UserSessionFacade throws the subclass, keeping the
 * original fault as the inner exception.
 */
using System;

namespace GartaTro.vSphere.Client.DomainObjects;

public class VSphereAuthenticationException : VSphereException
{
    public VSphereAuthenticationException()
    {
    }

    public VSphereAuthenticationException(string message) : base(message)
    {

    }

    public VSphereAuthenticationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

public class VSphereException : Exception
{
    public VSphereException()
    {
    }

    public VSphereException(string message) : base(message)
    {

    }

    public VSphereException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
