/*
 * Exposes the outgoing message properties of the current WCF operation context.
 */
using System.ServiceModel.Channels;

namespace GartaTro.SyvoVel.Facades
{
    public interface IOperationContextWrapper
    {
        MessageProperties OutgoingMessageProperties { get; }
    }
}
