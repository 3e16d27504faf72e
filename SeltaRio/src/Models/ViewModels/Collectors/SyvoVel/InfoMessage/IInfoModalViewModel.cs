/*
 * Contract for an information dialog's bindable title, message and primary button. It also
 * requires the modal events, disposal and property-change notification.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InfoMessage
{
    public interface IInfoModalViewModel : IModalViewModel, IDisposable, INotifyPropertyChanged
    {
        string Title { get; set; }
        string Info { get; set; }

        ButtonObject PrimaryButton { get; set; }
    }
}
