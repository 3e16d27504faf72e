using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GartaTro.SyvoVel.Facades.Impl
{
    /// <summary>
    /// The outgoing message properties of the operation context it was made from.
    /// </summary>
    public class OperationContextWrapper : IOperationContextWrapper
    {
        private readonly OperationContext _operationContext;

        public OperationContextWrapper(OperationContext operationContext)
        {
            _operationContext = operationContext;
        }

        public MessageProperties OutgoingMessageProperties => _operationContext.OutgoingMessageProperties;
    }
}
