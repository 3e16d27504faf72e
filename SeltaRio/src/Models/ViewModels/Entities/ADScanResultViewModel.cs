/*
 * One server row of the Active Directory search results window (server flow V1,
 * ADSearchResultsService): ticking it marks the server to be connected.
 */
using DotNetPLog;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class ADScanResultViewModel : NotifyPropertyBase
    {
        public ADScanResultViewModel(ServerDescriptionFromActiveDirectory serverDescription)
        {
            ServerDescription = serverDescription;
        }

        public ServerDescriptionFromActiveDirectory ServerDescription { get; }

        public string ServerName => ServerDescription.Name;

        public string OperatingSystem => ServerDescription.OperatingSystem;

        public bool IsSelected
        {
            get { return ServerDescription.TryToAutoConnectThisServer; }
            set
            {
                ServerDescription.TryToAutoConnectThisServer = value;
                NotifyPropertyChanged();
            }
        }
    }
}
