/*
 * Creates the ValdafenPortType client, an OperationContextScope around that client, and a wrapper
 * over the current operation context.
 */
using System.ServiceModel;
using GartaTro.SyvoVel.CollectorApiService;

namespace GartaTro.SyvoVel.Facades
{
    public interface IDPackPortTypeFactory
    {
        ValdafenPortType GetValdafenPortType();
        OperationContextScope GetOperationContextScope(ValdafenPortType client);
        IOperationContextWrapper GetCurrentOperationContext();
    }
}
