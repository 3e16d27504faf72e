/*
 * Builds the view model for a collector process screen. GetViewModel takes the title from
 * CollectionTypeHelper and picks the support link by one of two routes, depending on whether the
 * type's decommission feature toggle is on. It then keeps the model it returns, so
 * HideCollectorProcessHeader can later change that same instance; that means GetViewModel must run
 * first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.Enums;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors
{
    /// <summary>
    /// Carries a collection type together with its display title, so both can be handed to the
    /// link-building code as one value.
    /// </summary>
    public class AssetTypeSupportLinkSettings
    {
        public CollectionType Type { get; set; }
        public string Title { get; set; }
    }
    [ExcludeFromCodeCoverage]
    public class CollectorProcessService
    {
        private CollectorProcessController _controller;
        /// <summary>
        /// Holds the most recent model from GetViewModel; HideCollectorProcessHeader is the only
        /// other member that reads it.
        /// </summary>
        private CollectorProcessViewModel _viewModel;
        private CollectionTypeHelper CollectionTypeInstance
        {
            get { return CollectionTypeHelper.Instance; }
        }
        public CollectorProcessService(CollectorProcessController controller)
        {
            _controller = controller;
        }

        public CollectorProcessViewModel GetViewModel(CollectionType type)
        {
            // Each flag is true only when the type matches and its own toggle is enabled, so any
            // type outside these four never counts as decommissioning.
            var isCollectorDecomVEEAM = type == CollectionType.Veeam && (AppRunner.IsFeatureToggleEnabled("02_2024_53648_DPS_DECOMISSION_VEEAM"));
            var isCollectorDecomCommvault = type == CollectionType.Commvault && (AppRunner.IsFeatureToggleEnabled("02_2024_53411_DPS_DECOMISSION_COMMVAULT"));
            var isCollectorDecomTSM = type == CollectionType.TSM && (AppRunner.IsFeatureToggleEnabled("02_2024_53650_DPS_DECOMISSION_TSM"));
            var isCollectorDecomNetbackup = type == CollectionType.Netbackup && (AppRunner.IsFeatureToggleEnabled("02_2024_52926_DPS_DECOMISSION_NETBACKUP"));
            var isCollectorDecommissioning = isCollectorDecomVEEAM || isCollectorDecomCommvault || isCollectorDecomTSM || isCollectorDecomNetbackup;

            AssetTypeSupportLinkSettings settings = new AssetTypeSupportLinkSettings
            {
                Title = CollectionTypeInstance.GetName(type),
                Type = type,
            };
            // Stays empty when no link can be built, so SupportText ends up empty rather than
            // null.
            string supportLink = string.Empty;
            if (isCollectorDecommissioning)
            {
                // A decommissioning type prefers the helper's preformatted support text and falls
                // back to the same base-URL formatting as the else branch.
                supportLink = GetSupportLinkFormatted(settings);
            }
            else
            {
                string baseUrl = CollectionTypeInstance.GetSupportSite(settings.Type);
                if (!string.IsNullOrEmpty(baseUrl))
                {
                    // The base URL fills the first placeholder of the format string and the title
                    // fills the second.
                    supportLink = string.Format(Strings.GetString(StringIndex.StringCollectorLink), baseUrl, settings.Title);
                }
            }
            var viewModel = new CollectorProcessViewModel
            {
                TitleText = settings.Title,
                ShowHeader = true,
                SupportText = supportLink,
                Category = CollectionTypeInstance.GetCategory(settings.Type)
            };
            // Keeps a reference to the instance handed back to the caller, so a later header
            // change shows up on the caller's model.
            _viewModel = viewModel;

            return viewModel;
        }
        private string GetSupportLinkFormatted(AssetTypeSupportLinkSettings settings)
        {
            string supportLink = CollectionTypeInstance.GetSupportSiteFormatted(settings.Type);
            // A preformatted value made only of whitespace is treated as missing, which triggers
            // the fallback.
            if (string.IsNullOrWhiteSpace(supportLink))
            {
                var baseUrl = CollectionTypeInstance.GetSupportSite(settings.Type);
                if (!string.IsNullOrEmpty(baseUrl))
                {
                    supportLink = string.Format(Strings.GetString(StringIndex.StringCollectorLink), baseUrl, settings.Title);
                }
            }

            return supportLink;
        }

        public void HideCollectorProcessHeader()
        {
            // Changes the model from the latest GetViewModel call, so that call must come first.
            _viewModel.ShowHeader = false;
        }
    }
}
