/*
 * Supplies the AWS connection step on the shared cloud-connection panel. The state manager goes to
 * AWSConnectionService, and the panel binds to the service's view model. The first paragraph is
 * passed on for hyperlink rendering. The tracer is checked for null but not used further here.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.AWS;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.AWS
  {
  [ExcludeFromCodeCoverage]
  public class AWSConnectionController : CustomLinkedListController
    {
    private readonly AWSConnectionService _service;

    public AWSConnectionController(IStateManager stateManager, ITrace tracer)
        : base(new _CloudConnectionControl())
      {
      Enforce.NotNull(stateManager, nameof(stateManager));
      Enforce.NotNull(tracer, nameof(tracer));

      _service = new AWSConnectionService(this, stateManager);
      // DataContext must be set before the casts below, which read it back.
      _panel.DataContext = _service.GetViewModel();

      // Both casts assume the panel given to the base is a _CloudConnectionControl and that the
      // service returns a CloudConnectionViewModel. Otherwise they throw InvalidCastException.
      var panel = (_CloudConnectionControl)_panel;

      var viewModel = (CloudConnectionViewModel)_panel.DataContext;

      _panel.AddHyperlinkText(ref panel.txbParagraphOne, viewModel.ParagraphOne);
      }
    }
  }
