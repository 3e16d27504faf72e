/*
 * Connection modal contract plus settable Status text and a Progress value.
 */
namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionService : IConnectionControllerModal
    {
        public string Status { get; set; }
        public int Progress { get; set; }
    }
}
