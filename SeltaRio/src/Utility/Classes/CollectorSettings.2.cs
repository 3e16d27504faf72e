using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SeltaRio.Utility.Classes
{
	public class CollectorSettings
	{
		/// <summary>
		/// Per-session collection state shared across the app. The collector windows, progress
		/// controllers and picked files and folders are held here between steps.
		/// </summary>
		public CollectionType CurrentCollectionType { get; set; }
		public CollectorMode CollectorMode { get; set; }
		public IAssetTypeController CurrentAssetType { get; set; }
		public string ProjectName { get; set; }
		public string SIOKITName { get; set; }
		public bool BackingUp { get; set; }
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

		public CollectorRunOutputOptions OutputOption { get; set; }

		/// <summary>
		/// A concurrent dictionary lets different threads read and write context values without
		/// extra locking.
		/// </summary>
		private ConcurrentDictionary<string, object> _dataContext = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// Adds or updates a DataContext value
		/// </summary>
		/// <typeparam name="T">Any type</typeparam>
		/// <param name="name">The name of the associated data (key)</param>
		/// <param name="itemToAdd">The item to add</param>
		public void AddOrUpdateToDataContext<T>(string name, T itemToAdd)
		{
			// The last write wins. An existing key is replaced with the new item whatever its
			// previous type.
			_dataContext.AddOrUpdate(name, itemToAdd, (key, oldValue) => itemToAdd);
		}

		/// <summary>
		/// Gets a specified key from the data context and tries to cast the returned object to T
		/// as the specified <paramref name="name"/> is not guarenteed to be of type T, this
		/// method may fail, therefore it may return <c>NULL</c>
		/// </summary>
		/// <typeparam name="T">Any type to try and cast the returend object to</typeparam>
		/// <param name="name">The key of the item to return from the data context dictionary</param>
		/// <returns>An instance of T, otherwise <c>NULL</c></returns>
		public T GetFromDataContext<T>(string name)
		{
			// A missing key and a value of another type both give default(T): null for reference
			// types, zero or false for value types. A stored null also fails IsInstanceOfType and
			// gives default.
			if (_dataContext.TryGetValue(name, out var val) && typeof(T).IsInstanceOfType(val))
				return (T)val;

			return default(T);
		}

		/// <summary>
		/// Removes the specified key from the data context, should it be present within the context
		/// </summary>
		/// <param name="name">The key of the item to remove from the data context</param>
		/// <returns><c>TRUE</c> when the key can be removed, otherwise <c>FALSE</c></returns>
		public bool RemoveFromDataContext(string name)
		{
			// Removing a key that is absent returns false and is not an error.
			return _dataContext.TryRemove(name, out var val);
		}

		/// <summary>
		/// Clears the entire data context
		/// </summary>
		public void ClearDataContext()
		{
			_dataContext.Clear();
		}
	}
}
