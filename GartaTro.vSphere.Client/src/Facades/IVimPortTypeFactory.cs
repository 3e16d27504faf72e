/*
 * Creates a service port for a server address, and exposes that port's underlying channel and
 * endpoint address.
 */
using System;
using System.ServiceModel;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IVimPortTypeFactory
    {
        VimPortType Create(string serverAddress);
        IClientChannel GetInnerChannel(VimPortType vimPort);
        Uri GetEndpointAddress(VimPortType vimPort);
    }
}
