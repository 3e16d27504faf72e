/*
 * One choice of the vCenter SSL certificate window (server flow V1,
 * EvtetoSslCertificateOptionSelectionService): its text and the option it stands for (written from
 * its callers).
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class EvteToSslCertificateOptionViewModel : INotifyPropertyChanged
    {
        public EvteToSslCertificateOptionViewModel(string text, EvtetoSslCertificateOption option)
        {
            Text = text;
            Option = option;
        }

        public string Text { get; }

        public EvtetoSslCertificateOption Option { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
