/*
 * Builds the Rapid Discovery warning page: a caution, a credential groups notice and a port
 * scanning notice, each made of a heading and a message. Cancel resets the collector process, and
 * Next asks the controller to move on.
 */
namespace SeltaRio.Services.Windows.Collectors.RapidDiscovery;

using SeltaRio.Controllers.Windows.Collectors.RapidDiscovery;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Utility.Enums;

/// <summary>
/// Rapid Discovery warning service.
/// </summary>
[ExcludeFromCodeCoverage]
public class RapidDiscoveryWarningService : IService<RapidDiscoveryWarningViewModel>
{
    private RapidDiscoveryWarningController _controller;

    /// <summary>
    /// Initializes a new instance of the <see cref="RapidDiscoveryWarningService"/> class.
    /// </summary>
    /// <param name="controller">The controller.</param>
    public RapidDiscoveryWarningService(RapidDiscoveryWarningController controller)
    {
        _controller = controller;
    }

    /// <summary>
    /// Gets the view model.
    /// </summary>
    /// <returns>The view model.</returns>
    public RapidDiscoveryWarningViewModel GetViewModel()
    {
        // A new view model is built on each call, with no caching. The CancelButton initializer
        // sets Text on an existing button, so the view model must create that button itself.
        var viewModel = new RapidDiscoveryWarningViewModel
        {
            CautionText = Strings.GetString(Strings.StringIndex.Cautions) + ": " + Strings.GetString(Strings.StringIndex.RapidDiscoveryCautionPermissions),
            CredentialGroupsText = Strings.GetString(Strings.StringIndex.CredentialGroups) + ": " + Strings.GetString(Strings.StringIndex.CredentialGroupsWarningsOld),
            PortScanningText = Strings.GetString(Strings.StringIndex.RapidDiscoveryPortScanning) + ": " + Strings.GetString(Strings.StringIndex.RapidDiscoveryPortScanningOld),
            CancelButton =
            {
                Text = Strings.GetString(Strings.StringIndex.Cancel)
            }
        };

        // Cancel drops the whole collector flow instead of going back one page.
        viewModel.CancelButton.SetCommand(x => { AppRunner.ResetCollectorProcess(); }, null);

        viewModel.NextButton.Text = Strings.GetString(Strings.StringIndex.Next);
        viewModel.NextButton.SetCommand(
            x =>
            {
                // Next only advances the controller; nothing is stored in the state manager first.
                _controller.GoNext();
            }, null);

        return viewModel;
    }
}
