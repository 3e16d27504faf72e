/*
 * One server row of the Active Directory connection windows (server flow V1, ADConnectionsService
 * and ADConnectionErrorsService): the server the scan found, its engine target once connecting,
 * and its status and progress.
 */
using DotNetPLog;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class ActiveDirectoryScanResultConnectionViewModel : NotifyPropertyBase
    {
        private ConnectionStatusType _connectionStatusType;
        private string _status;
        private int _progress;

        public ActiveDirectoryScanResultConnectionViewModel(ServerDescriptionFromActiveDirectory serverDescription)
        {
            ServerDescription = serverDescription;
            _connectionStatusType = ConnectionStatusType.NOT_STARTED;
        }

        public ServerDescriptionFromActiveDirectory ServerDescription { get; }

        public string ServerName => ServerDescription.Name;

        public Target Target { get; set; }

        public ConnectionStatusType ConnectionStatusType
        {
            get { return _connectionStatusType; }
            set
            {
                _connectionStatusType = value;
                NotifyPropertyChanged();
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                NotifyPropertyChanged();
            }
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                NotifyPropertyChanged();
            }
        }
    }
}
