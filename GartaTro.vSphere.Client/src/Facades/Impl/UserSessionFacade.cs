/*
 * Logs in and out through a session manager reference. An invalid-login fault becomes
 * VSphereAuthenticationException, and any other failure passes through unchanged.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Client.DomainObjects;
using Proxy = GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades.Impl;

public class UserSessionFacade : IUserSessionFacade
{
    public async Task<Proxy.UserSession> Login(Proxy.VimPortType vimPort, Proxy.ManagedObjectReference sessionManagerReference, string username, SecureString password, string locale = null)
    {
        try
        {
            // The password becomes plain text only for this call; locale is passed as given, null
            // included.
            return await vimPort.LoginAsync(sessionManagerReference, username, password.UnSecure(), locale);
        }
        catch (FaultException<Proxy.InvalidLogin> e)
        {
            throw new VSphereAuthenticationException("Authentication failed" , e);
        }
    }

    public Task Logout(Proxy.VimPortType vimPort, Proxy.ManagedObjectReference sessionManagerReference)
    {
        return vimPort.LogoutAsync(sessionManagerReference);
    }
}
