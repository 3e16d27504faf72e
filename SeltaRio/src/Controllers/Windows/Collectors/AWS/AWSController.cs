/*
 * Registers AWS as a collection type in the server-and-cloud category. It supplies one custom
 * step, a connection controller, which shares the base's state manager and gets a tracer labelled
 * with this class name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.AWS
  {
  [AssetType(CollectionType.AWS, CollectionCategory.ServerAndCloud)]
  [ExcludeFromCodeCoverage]
  public sealed class AWSController : BaseController
    {
    public override CollectionType AssetType => CollectionType.AWS;
    /// <summary>
    /// Field initializers run before the base constructor, so this tracer is already set if the
    /// base calls SetCustomControllers while it is being constructed.
    /// </summary>
    private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, nameof(AWSController));

    public AWSController(CollectorProcessController controller)
        : base(controller)
      {
      // The check runs only after base(controller) has already received the argument.
      Enforce.NotNull(controller, nameof(controller));
      }

    protected override IEnumerable<CustomLinkedListController> SetCustomControllers()
      {
      // A new list with one connection controller is returned on each call.
      return new List<CustomLinkedListController>
      {
        new AWSConnectionController(_stateManager, _tracer)
      };
      }
    }
  }
