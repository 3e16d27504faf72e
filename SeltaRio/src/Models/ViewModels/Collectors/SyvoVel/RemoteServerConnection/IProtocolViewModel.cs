/*
 * One selectable protocol entry: its TargetProtocol and option model, tab order, selection state,
 * and labels for its radio button and address box.
 */
using DotNetPLog;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection
{
    public interface IProtocolViewModel
    {
        int TabIndex { get; set; }
        TargetProtocol TargetProtocol { get; set; }
        Impl.ProtocolViewOptionExtensionModel TargetProtocolOption { get; set; }


        bool IsSelected { get; set; }

        string RadioButtonLabel { get; set; }

        string AddressTextBoxLabel { get; set; }
    }
}
