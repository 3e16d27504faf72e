/*
 * Certificate status for Kubernetes targets; the Description attributes give display text, and
 * None has none.
 */
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public enum SslCertificateStatus
    {
        None,
        [Description("Valid")]
        Valid,
        [Description("Invalid, expired, or untrusted")]
        Invalid
    }
}
