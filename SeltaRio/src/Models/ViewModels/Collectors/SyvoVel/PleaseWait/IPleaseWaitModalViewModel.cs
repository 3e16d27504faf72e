/*
 * Contract for a please-wait dialog's title and message text, plus the modal events and disposal.
 */
using SeltaRio.Controls.Modals;
using System;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.PleaseWait
{
    public interface IPleaseWaitModalViewModel : IModalViewModel, IDisposable
    {
        string Title { get; set; }
        string Message { get; set; }
    }
}
