/*
 * Wraps the backup-collection step; the panel is built in the constructor, but its DataContext is
 * set only when LoadViewModel is called with a progress status, so callers load it right after
 * construction.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.Options;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class BackupCollectionController : LinkedListBaseController<_BackupCollectionControl, BackupCollectionService>
    {
        public BackupCollectionController() : base(new _BackupCollectionControl())
        {
            _service = new BackupCollectionService(this);
        }

        public void LoadViewModel(ProgressStatus status, string folderPath = null, CollectionType type = CollectionType.None)
        {
            _panel.DataContext = _service.GetViewModel(status);
        }
    }
}
