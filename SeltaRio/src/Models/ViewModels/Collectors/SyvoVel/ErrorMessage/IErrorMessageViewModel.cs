/*
 * Contract for an error dialog's bindable state: title and message text, three buttons, and an
 * expandable technical-details section. It also has a string list and an ignore-future-errors
 * check box, each with its own visibility flag. It further requires the modal events from
 * IModalViewModel, disposal and property-change notification.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ErrorMessage
{
    public interface IErrorMessageViewModel : IModalViewModel, IDisposable, INotifyPropertyChanged
    {
        string Title { get; set; }
        string Error { get; set; }

        ButtonObject PrimaryButton { get; set; }
        ButtonObject HelpButton { get; set; }
        ButtonObject QuitButton { get; set; }

        TextBoxObject TechDetails { get; set; }
        NotifyObject<bool> ShowTechDetails { get; set; }
        NotifyObject<string> TechDetailsDropDownTitle { get; set; }
        NotifyObject<bool> TechDetailsIsExpanded { get; set; }
        ButtonObject ExpandTechDetailsButton { get; set; }

        ObservableCollection<string> MyList { get; set; }
        NotifyObject<bool> ShowList { get; set; }

        CheckBoxObject IgnoreFutureErrors { get; set; }
        NotifyObject<bool> ShowIgnoreFutureErrors { get; set; }
    }
}
