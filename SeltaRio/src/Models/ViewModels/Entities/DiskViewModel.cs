/*
 * One disk the native engine discovered on a server of the older server flow (V1), with the view
 * of its server and whether it is selected in the list.
 */
using DotNetPLog;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class DiskViewModel
    {
        public Disk Disk { get; set; }
        public ServerViewModel ServerViewModel { get; set; }
        public bool IsSelected { get; set; }
    }
}
