/*
 * Builds the Dossier scan-options page and, when the user presses Next, turns the chosen settings
 * into a DossierConfig. GetViewModel fills the page text, sets up two number counters and wires
 * the Back, Cancel and Next buttons; Next calls GoNext on the same view model instance. GoNext
 * reads the path list held in the state manager under "DossierPaths", so an earlier page must have
 * stored it. It then stores the config under "DossierScanConfig" and the verbose-logging flag
 * under "DossierVerbosity", and only then asks the controller to advance, so the next page can
 * read both keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Windows.Collectors.Dossier;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.Dossier;
using SeltaRio.Models.ViewModels.CustomControls;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Models;

namespace SeltaRio.Services.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ScanOptionsService : IService<ScanOptionsViewModel>
    {
        private readonly ScanOptionsController _controller;
        private readonly IStateManager _stateManager;

        public ScanOptionsService(ScanOptionsController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
        }

        public ScanOptionsViewModel GetViewModel()
        {
            var vm = new ScanOptionsViewModel
            {
                ScanOptionsTitle = "Scan Options",
                ScanOptionsDescription =
                    "Users can enable data reduction testing of their file systems. Enabling these features does add to the overall scan duration and by default these features are disabled.",
                CompressibilityToggledText = "Test for Compressibility",
                CompressibilityToggledTitle = "Compressibility",
                CompressibilityDescription =
                    "Enabling compressibility will read the beginning of some files and test how the data compresses. This slows the scan considerably and increases the read IO on the filesystem. Only a portion of the files needs to be tested to make an accurate estimation.",
                FilesAnalyzedTitle = "Files Analyzed (%)",
                DeduplicationToggled = false,
                DeduplicationToggledTitle = "Deduplication",
                DeduplicationDescription =
                    "Deduplication testing will read the beginning of each file and test for duplication. Note, this will require 100% of the files to be tested and will slow down the scan considerably.",
                AdvancedSettingsTitle = "Advanced Settings",
                AdvancedSettingDescription =
                    "The buffer size represents the amount of data that is read from a file to test for data reducibility. Increasing will also increase the IO and time it takes to run the collection. Decreasing will reduce the accuracy of the reducibility estimate.",
                FileBufferSizeTitle = "File Buffer Size (MiB)",
                FileBufferSizeToolTip = "File Buffer Size is the size of the beginning of the file that will be read for compressibility.",
                VerboseLoggingToggled = false,
                VerboseLoggingToggledText = "Verbose Logging"
                                            
            };
            // Compressibility starts off; while it stays off, GoNext sends 0 as the percentage of
            // files to test, whatever the counter shows.
            vm.CompressibilityToggled.Value = false;
            // The files-analyzed counter is a percentage: 5 to 100 in steps of 5, starting at 20,
            // so the values are 5, 10, 15 and so on up to 100.
            vm.FilesAnalyzeCounter = new NumberCounterViewModel();
            vm.FilesAnalyzeCounter.MinimumNum = 5;
            vm.FilesAnalyzeCounter.MaximumNum = 100;
            vm.FilesAnalyzeCounter.DefaultNum = 20;
            vm.FilesAnalyzeCounter.Step = 5;

            // The buffer counter is in MiB, from 4 to 256, starting at 8. The bounds and the
            // default are all powers of two.
            vm.FileBufferCounter = new NumberCounterViewModel();
            vm.FileBufferCounter.MinimumNum = 4;
            vm.FileBufferCounter.MaximumNum = 256;
            vm.FileBufferCounter.DefaultNum = 8;
            vm.FileBufferCounter.Step = 2;
            // With StepModifier.MultDiv, the counter's own modifier decides how the step of 2 is
            // applied; this code only passes the setting on.
            vm.FileBufferCounter.StepModifier = StepModifier.MultDiv;

            // Button Options 
            vm.BackButton = new ButtonObject();
            vm.BackButton.Text = Strings.GetString(Strings.StringIndex.Back);
            vm.BackButton.Name = "ScanOptionsBack";
            // Back leaves the page without writing anything to the state manager.
            vm.BackButton.SetCommand(x => { _controller.GoBack(); });

            vm.CancelButton = new ButtonObject();
            vm.CancelButton.Text = Strings.GetString(Strings.StringIndex.Cancel);
            vm.CancelButton.Name = "ScanOptionsCancel";
            // Cancel resets the whole collector process with no output, and any choices made on
            // this page are dropped.
            vm.CancelButton.SetCommand(x => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });

            vm.NextButton = new ButtonObject();
            vm.NextButton.Text = Strings.GetString(Strings.StringIndex.Next);
            vm.NextButton.Name = "ScanOptionsNext";
            // The lambda captures this vm, so GoNext reads the values the user edited on the page
            // that is bound to it.
            vm.NextButton.SetCommand(x => { GoNext(vm); });

            return vm;
        }

        private void GoNext(ScanOptionsViewModel vm)
        {
            // These are the directories chosen on an earlier page. They are passed into the config
            // unchanged.
            var directorySelectionPaths = _stateManager.Get<List<PathInfo>>("DossierPaths");

            // FileBytesToBeRead turns MiB into bytes: a counter value of "8" gives 8 * 1024 * 1024
            // = 8,388,608. The maximum of 256 gives 268,435,456, which still fits in an int.
            // int.Parse throws if the counter text is not a whole number.
            var config = new DossierConfig
            {
                TestForDedup = vm.DeduplicationToggled,
                FileBytesToBeRead = (int.Parse(vm.FileBufferCounter.CurrentNum.Value) * 1024 * 1024),
                PercentageOfFilesToTestForCompression = vm.CompressibilityToggled.Value ? int.Parse(vm.FilesAnalyzeCounter.CurrentNum.Value) : 0,
                Paths = directorySelectionPaths
                    
            };

            // The state is written before _controller.GoNext(), because the following page depends
            // on these keys.
            _stateManager.Add("DossierScanConfig", config);
            _stateManager.Add("DossierVerbosity", vm.VerboseLoggingToggled);

            _controller.GoNext();
        }
    }
}
