/*
 * Describes one protocol choice in the connection dialog: tab order, protocol, an extra option
 * model, selection state, and the radio button and address labels.
 */
using DotNetPLog;
using SeltaRio.SyvoVel.RemoteServerConnection.Impl;

namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    public interface IProtocolViewModel
    {
        int TabIndex { get; set; }
        TargetProtocol TargetProtocol { get; set; }
        ProtocolViewOptionExtensionModel TargetProtocolOption { get; set; }
        bool IsSelected { get; set; }
        string RadioButtonLabel { get; set; }
        string AddressTextBoxLabel { get; set; }
    }
}
