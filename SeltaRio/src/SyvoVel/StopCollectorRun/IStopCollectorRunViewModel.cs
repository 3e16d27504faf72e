/*
 * Modal view model with a title, a body and yes and no buttons. Every text and both commands are
 * settable, so the caller defines what each answer does. The model is disposable.
 */
using System;
using System.Windows.Input;
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.StopCollectorRun
{
    public interface IStopCollectorRunViewModel : IModalViewModel, IDisposable
    {
        string Title { get; set; }
        string Body { get; set; }
        string NoButtontext { get; set; }
        string YesButtontext { get; set; }
        ICommand NoButtonAction { get; set; }
        ICommand YesButtonAction { get; set; }
    }
}
