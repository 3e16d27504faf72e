/*
 * Option models for the protocol choices in the remote server dialog. Each option carries its tab
 * order, target protocol, radio button and address labels, and an optional extra check option.
 * Only IsSelected raises PropertyChanged, so it is the one value a bound view follows after
 * construction. ProtocolViewModel adds nothing to the base class.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection;
using GartaTro.RapidDiscovery.Orchestrator;

namespace SeltaRio.SyvoVel.RemoteServerConnection.Impl
{
    public class BaseProtocolViewModel : IProtocolViewModel, INotifyPropertyChanged
    {
        private bool _isSelected;

        public int TabIndex { get; set; }

        public TargetProtocol TargetProtocol { get; set; }

        public ProtocolViewOptionExtensionModel TargetProtocolOption { get; set; }

        /// <summary>
        /// Setting it notifies even when the value is unchanged, so a bound radio button is
        /// refreshed on every assignment.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged();
            }


        }

        public string RadioButtonLabel { get; set; }

        public string AddressTextBoxLabel { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    public class ProtocolViewModel : BaseProtocolViewModel
    {

    }

    /// <summary>
    /// OptionChecked is a nullable bool, so besides checked and unchecked it can hold no value at
    /// all.
    /// </summary>
    public class ProtocolViewOptionExtensionModel
    {
        public bool? OptionChecked { get; set; }
        public string OptionDescription { get; set; }
    }

}
