/*
 * Carries the services and views the wizard controller needs in one settable object that is passed
 * to its constructor. The constructor copies each property into a readonly field and at once wires
 * events on the views, so the layout, every view, the app runner, the logger and the file system
 * facade must be set first. The controller later disposes the app runner it receives here.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.GenAI.CollectionComplete;
using SeltaRio.GenAI.CollectorRun;
using SeltaRio.GenAI.ProjectName;
using SeltaRio.GenAI.SaveSiokit;
using SeltaRio.GenAI.SavedSettings;
using SeltaRio.GenAI.UploadOptions;
using SeltaRio.SyvoVel.Shared;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.Facades;

namespace SeltaRio.GenAI
{
    /// <summary>
    /// Holds constructor dependencies for <see cref="GenAIViewModel"/>.
    /// </summary>
    public class GenAIViewModelDependencies
    {
        public ICollectorLayout RootLayout { get; set; }
        public IGenAIUploadOptionsView UploadOptionsView { get; set; }
        public IProjectNameView ProjectNameView { get; set; }
        public ISaveSiokitView SaveSiokitView { get; set; }
        public ISavedSettingsView SavedSettingsView { get; set; }
        public SeltaRio.GenAI.ServerDiscovery.IServerDiscoveryView ServerDiscoveryView { get; set; }
        public IGenAICollectorRunView CollectorRunView { get; set; }
        public ICollectionCompleteView CollectionCompleteView { get; set; }
        public SeltaRio.GenAI.Config.IGenAIConfigModel GenAIConfigModel { get; set; }
        public IAppRunner AppRunner { get; set; }
        public ITrace Logger { get; set; }
        public IFileSystemFacade FileSystemFacade { get; set; }
    }
}
