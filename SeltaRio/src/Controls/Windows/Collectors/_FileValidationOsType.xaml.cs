/*
 * A wizard panel that, each time it becomes visible, empties the application settings' file list
 * and folder list, skipping either one that is null.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Properties;
using SeltaRio.Utility;
using SeltaRio.Utility.Helper;
using GartaTro.Collector;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _FileValidationOsType.xaml
    /// </summary>
    public partial class _FileValidationOsType : WizardPanelControl
    {
        public _FileValidationOsType()
        {
            InitializeComponent();
            this.IsVisibleChanged += VisibilityUpdate;
        }
        public void VisibilityUpdate(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both showing and hiding, so this return limits the
            // clearing to the moment the panel becomes Visible; the cast assumes the handler is
            // only attached to this panel.
            if (((_FileValidationOsType)sender).Visibility != System.Windows.Visibility.Visible)
                return;
            // Each list is null-checked on its own, so a missing file list does not stop the
            // folder list from being cleared.
            if(AppRunner.Settings.FileList != null)
#pragma warning disable CS0618 // Type or member is obsolete
                AppRunner.Settings.FileList.Clear();
            if (AppRunner.Settings.FolderList != null)
#pragma warning restore CS0618 // Type or member is obsolete
                AppRunner.Settings.FolderList.Clear();

        }
    }
}
