/*
 * One choice of the vCenter SSL certificate window (server flow V1,
 * EvtetoSslCertificateOptionSelectionService): its text and the option it stands for.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class EvteToSslCertificateOptionViewModel
    {
        public EvteToSslCertificateOptionViewModel(string text, EvtetoSslCertificateOption option)
        {
            Text = text;
            Option = option;
        }

        public string Text { get; }

        public EvtetoSslCertificateOption Option { get; }
    }
}
