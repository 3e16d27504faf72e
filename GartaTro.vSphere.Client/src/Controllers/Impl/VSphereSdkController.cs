/*
 * Checks whether the programming interface answers at a server address, passing a cancellation
 * token on to a lazily built model.
 */
using GartaTro.vSphere.Client.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class VSphereSdkController : IVSphereSdkController
    {
        private readonly Lazy<IVSphereSdkModel> _model;

        public VSphereSdkController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IVSphereSdkModel>(() => vSphereModelFactory.GetVSphereSdkModel());
        }

        public Task<bool> IsSdkPresent(string serverAddress, CancellationToken cancellationToken)
        {
            if (serverAddress == null)
                throw new ArgumentNullException(nameof(serverAddress));

            // Null and blank are handled separately: null gives ArgumentNullException, and an
            // address of only spaces gives ArgumentException. The model receives the address
            // untrimmed.
            if (string.IsNullOrEmpty(serverAddress.Trim()))
                throw new ArgumentException($"'{nameof(serverAddress)}' cannot be empty or whitespace", nameof(serverAddress));

            return _model.Value.IsSdkPresent(serverAddress, cancellationToken);
        }
    }
}
