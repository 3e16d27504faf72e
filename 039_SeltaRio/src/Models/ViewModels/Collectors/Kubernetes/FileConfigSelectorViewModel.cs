/*
 * Backs the KubeConfig file selection page of the Kubernetes flow: the chosen files, the duration
 * choice (hidden for now), the error line and the buttons. Written from FileConfigSelectorService.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class FileConfigSelectorViewModel
    {
        public FileConfigSelectorViewModel()
        {
            HasError = new NotifyObject<bool>();
            ErrorMessage = new NotifyObject<string>();
            HideDurationUi = new NotifyObject<bool>();
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string DurationLabel { get; set; }
        public string NameTitleLabel { get; set; }
        public string PathTitleLabel { get; set; }
        public string ActionTitleLabel { get; set; }
        public ObservableCollection<KubernetesConfigInfo> ConfigInfoCollection { get; set; }
        public ObservableCollection<ComboBoxItemObject<TimeSpan>> DurationOptions { get; set; }
        public NotifyObject<ComboBoxItemObject<TimeSpan>> SelectedDuration { get; set; }
        public NotifyObject<bool> HasError { get; set; }
        public NotifyObject<string> ErrorMessage { get; set; }
        public NotifyObject<bool> HideDurationUi { get; set; }
        public ButtonObject Back { get; set; }
        public ButtonObject Start { get; set; }
        public ButtonObject Browse { get; set; }
    }

    /// <summary>
    /// One chosen KubeConfig file: its name, folder, content, whether validation accepted it, and
    /// the command that removes it from the list.
    /// </summary>
    public class KubernetesConfigInfo
    {
        public KubernetesConfigInfo()
        {
            IsValid = new NotifyObject<bool> { Value = true };
        }

        public string FileName { get; set; }
        public string Path { get; set; }
        public string Content { get; set; }
        public NotifyObject<bool> IsValid { get; set; }
        public ICommand Remove { get; set; }
    }
}
