/*
 * Builds the modal offering three alternatives, each behind a button. The SyvoVel and Discovery
 * buttons reset the collector and restart it with that collection type. The RVTools button resets
 * the collector and opens the uploader viewer page. Close resets with no output option, and the
 * article button opens the configured link or the support site. All texts come from the string
 * table except the fixed option headers.
 */
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using DotNetPLog;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics;
using SeltaRio.Utility.Classes;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Models.Options;
using SeltaRio.Helper;

namespace SeltaRio.Services.Windows.Collectors.Shared
{
    /// <summary>
    /// Modal that offers the alternatives when the product is retired: SyvoVel, RVTools
    /// upload or Rapid Discovery.
    /// </summary>
    public class DpsDecommissioningService : BaseModalService
    {
        /// <summary>
        /// Appended directly to the base URL returned by MetaFileHelper.GetUrl.
        /// </summary>
        const string RV_TOOLS_VWR_PATH = "/vwr/viewer/rvtoolsuploader/";

        /// <summary>
        /// May be null; only its KBArticleLink is read.
        /// </summary>
        DpsDecomisioningOptions _dpsDecomisioningOptions;

        public CollectionType AssetType { get; set; }

        public DpsDecommissioningService(DpsDecomisioningOptions dpsDecomisioningOptions)
        {
            _dpsDecomisioningOptions = dpsDecomisioningOptions;
        }

        public DpsDecommissioningViewModel GetViewModel()
        {
            var viewModel = new DpsDecommissioningViewModel();
            viewModel.ParagraphOne = Strings.GetString(Strings.StringIndex.DpsDecimissioningText);
            viewModel.BackupVirtualEnvText = Strings.GetString(Strings.StringIndex.BackupVirtualEnv);
            viewModel.BackupEvtetoText = Strings.GetString(Strings.StringIndex.BackupEvteto);
            viewModel.EvtetoOrRvToolsText = Strings.GetString(Strings.StringIndex.EvteToOrRvTools);
            viewModel.BackupRapidDiscoveryText = Strings.GetString(Strings.StringIndex.BackupRapidDiscovery);
            viewModel.KBArticalTextPart1 = Strings.GetString(Strings.StringIndex.KBArticalForDpsPart1);
            viewModel.KBArticalTextPart2 = Strings.GetString(Strings.StringIndex.KBArticalForDpsPart2);
            viewModel.OptionHeader1 = "Option 1:";
            viewModel.OptionHeader2 = "Option 2:";
            viewModel.OptionHeader3 = "Option 3:";

            viewModel.SyvoVelButton = new ButtonObject(x => this.ChangeSelected (CollectionType.SyvoVel));
            viewModel.SyvoVelButton.Text = Strings.GetString(Strings.StringIndex.SyvoVel);
            viewModel.RvToolsButton = new ButtonObject(x => RvToolsSelected());
            viewModel.RvToolsButton.Text = Strings.GetString(Strings.StringIndex.RVTools);
            viewModel.RapidDiscoveryButton = new ButtonObject(x => this.ChangeSelected(CollectionType.Discovery));
            viewModel.RapidDiscoveryButton.Text = Strings.GetString(Strings.StringIndex.RapidDiscovery);
            // Close passes CollectorRunOutputOptions.None explicitly.
            viewModel.CloseButton = new ButtonObject(x => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });
            viewModel.CloseButton.Text = Strings.GetString(Strings.StringIndex.ClosePartialDecommissionAppText);
            viewModel.KBArticalButton = new ButtonObject(x => KBArticleCommand());
            viewModel.KBArticalButton.Text = Strings.GetString(Strings.StringIndex.DpsDecMissioningKbLink);


            return viewModel;
        }

        void RvToolsSelected()
        {
            // Resets the collector before handing the viewer URL to Process.Start.
            AppRunner.ResetCollectorProcess();
            Process.Start(MetaFileHelper.GetUrl() + RV_TOOLS_VWR_PATH);
        }

        void KBArticleCommand()
        {
            // Falls back to the support site when either the options or the link are null. An
            // empty link is not null, so it is used as is.
            Process.Start(_dpsDecomisioningOptions?.KBArticleLink != null ? _dpsDecomisioningOptions.KBArticleLink : AppSettings.SupportSiteUrl);
        }

        void ChangeSelected(CollectionType assetType)
        {
            // The reset runs before the new collection type is started.
            AppRunner.ResetCollectorProcess();
            AppRunner.ProceedToCollectionProcess(assetType);
        }
    }
}
