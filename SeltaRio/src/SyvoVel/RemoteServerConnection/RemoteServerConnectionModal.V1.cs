/*
 * The remote server window as the older server flow (V1) opens it: RemoteServerConnectionController
 * sets its DataContext, and RemoteServerConnectionService gives the view model its commands.
 */
namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    public partial class RemoteServerConnectionModal
    {
        public RemoteServerConnectionModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }
    }
}
