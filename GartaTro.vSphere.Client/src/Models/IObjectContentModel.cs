/*
 * Runs a property filter spec for a session and returns the raw object contents it matched.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Models
{
    public interface IObjectContentModel
    {
        Task<ObjectContent[]> Get(IClientSession userSession, PropertyFilterSpec propertyFilterSpec);
    }
}
