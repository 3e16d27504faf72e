/*
 * Yes/no modal for stopping a collector run: a title and body, and for each of the two buttons a
 * label and a command.
 */
using System;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.MessageDisplaySettings.Result;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.StopCollectorRun
{
    public interface IStopCollectorRunViewModel : IModalViewModel, IDisposable
    {
        string Title { get; set; }
        string Body { get; set; }
        string NoButtonText { get; set; }
        string YesButtonText { get; set; }
        ICommand NoButtonAction { get; set; }
        ICommand YesButtonAction { get; set; }
    }
}
