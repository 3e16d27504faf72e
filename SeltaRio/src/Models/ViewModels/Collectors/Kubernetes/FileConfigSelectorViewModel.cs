/*
 * The kubeconfig files chosen for the scan, the duration, and the error shown while invalid files
 * remain in the list; FileConfigSelectorService uses it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class FileConfigSelectorViewModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ActionTitleLabel { get; set; }
        public string NameTitleLabel { get; set; }
        public string PathTitleLabel { get; set; }
        public string DurationLabel { get; set; }
        public ObservableCollection<KubernetesConfigInfo> ConfigInfoCollection { get; set; }
        public ObservableCollection<ComboBoxItemObject<TimeSpan>> DurationOptions { get; set; }
        public NotifyObject<ComboBoxItemObject<TimeSpan>> SelectedDuration { get; set; }
        public NotifyObject<bool> HideDurationUi { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> HasError { get; set; } = new NotifyObject<bool>();
        public NotifyObject<string> ErrorMessage { get; set; } = new NotifyObject<string>();
        public ButtonObject Browse { get; set; }
        public ButtonObject Back { get; set; }
        public ButtonObject Start { get; set; }
        public ButtonObject SkipInvalidFiles { get; set; } = new ButtonObject();
    }

    /// <summary>
    /// One chosen kubeconfig file: name, folder, content, whether it proved valid, and its Remove
    /// command.
    /// </summary>
    public class KubernetesConfigInfo
    {
        public string FileName { get; set; }
        public string Path { get; set; }
        public string Content { get; set; }
        public NotifyObject<bool> IsValid { get; set; } = new NotifyObject<bool> { Value = true };
        public ICommand Remove { get; set; }
    }
}
