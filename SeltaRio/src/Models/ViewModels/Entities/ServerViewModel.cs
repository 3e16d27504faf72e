/*
 * The server a discovered disk belongs to in the older server flow (V1): how it was reached
 * (protocol and connection type) and whether it is selected in the list.
 */
using DotNetPLog;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class ServerViewModel
    {
        public Server Server { get; set; }
        public TargetProtocol? Protocol { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public bool IsSelected { get; set; }
    }
}
