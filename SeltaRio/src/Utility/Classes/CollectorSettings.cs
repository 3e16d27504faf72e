/*
 * Holds the state of one collector run. It has a thread-safe bag of arbitrary objects keyed by
 * name, plus typed properties for the chosen collection type, mode, asset type, file and folder
 * selections, the controllers driving progress and upload, and run options. Callers put values
 * into the bag under agreed names and read them back with the matching type.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace SeltaRio.Utility.Classes
{
    public class CollectorSettings
    {
        /// <summary>
        /// Concurrent so that several threads can add, read and remove entries without extra
        /// locking.
        /// </summary>
        private ConcurrentDictionary<string, object> _dataContext = new ConcurrentDictionary<string, object>();

        public void AddOrUpdateToDataContext<T>(string name, T itemToAdd)
        {
            // Overwrites any existing entry with the same name instead of failing on a duplicate.
            _dataContext.AddOrUpdate(name, itemToAdd, (string key, object oldValue) => itemToAdd);
        }

        public T GetFromDataContext<T>(string name)
        {
            // A missing name, a stored null or a value of another type all yield default(T)
            // instead of throwing; for example, an int stored and read back as long gives 0, since
            // a boxed int is not a long.
            if (_dataContext.TryGetValue(name, out object val) && typeof(T).IsInstanceOfType(val))
                return (T)val;
            else
                return default(T);
        }

        public bool RemoveFromDataContext(string name)
        {
            // Returns false when no entry had that name.
            return _dataContext.TryRemove(name, out _);
        }

        public void ClearDataContext()
        {
            _dataContext.Clear();
        }

        public CollectorRunOutputOptions OutputOption { get; set; }
        public CollectionType CurrentCollectionType { get; set; }
        public CollectorMode CollectorMode { get; set; }
        public IAssetTypeController CurrentAssetType { get; set; }
        public string ProjectName { get; set; }
        public string SIOKITName { get; set; }
        public bool BackingUp { get; set; }

        /// <summary>
        /// True for either of the two prime collection types.
        /// </summary>
        public bool IsSyvoVel => CurrentCollectionType == CollectionType.SyvoVel || CurrentCollectionType == CollectionType.SyvoVelV2;

        public ObservableCollection<FileSelectionAttributeModel> FileList { get; set; }
        public ObservableCollection<FolderAttribs> FolderList { get; set; }
        public CollectorProcessController CurrentProcess { get; set; }
        public CollectorRunProgressController CollectorRunProgressController { get; set; }
        public CollectorRunProgressController CollectorRunProgressControllerUpload { get; set; }
        public SuccessController SuccessControllerUpload { get; set; }
        public bool SavedConfigDetected { get; set; }
        public TimeSpan Duration { get; set; }
        public bool WithPerformanceCollection { get; set; }
        public bool IsLegacy { get; set; }
    }
}
