/*
 * Builds and caches the scan tab's category and user-flow lists from a JSON definition, tracks
 * which category is selected, and starts a collection when a flow is clicked. GetViewModel builds
 * the model once through BuildViewModel, which reads the JSON, filters categories and flows by
 * feature toggles, marks requested flows and selects a starting category through
 * ChangeSelectedCategory. Each category and flow gets a RelayCommand that calls back into
 * CategoryClicked or UserFlowClicked. UserFlowClicked turns the flow's key into a collection type
 * name, or opens a web page instead for some disabled features, before handing off to AppRunner.
 */
using Collector.Models.Models;
using Collector.Models.ViewModels;
using Collector.UI.Common.AssemblyReader;
using DotNetPLog;
using SeltaRio.Controllers.Windows.MainMenu.TabControllers.ScanTab;
using SeltaRio.Controls.Pages.MainMenuTabs.ScanTab;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;

namespace SeltaRio.Services.Windows.MainMenu.TabServices.ScanTab
{
    public class UserFlowSelectService : BaseModalService<UserFlowSelectController, UserFlowSelectViewModel>
    {
        public UserFlowSelectService(UserFlowSelectController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// The model is built on the first call only; later calls return the same instance with its
        /// current selection.
        /// </summary>
        public UserFlowSelectViewModel GetViewModel()
        {
            if (_viewModel != null)
                return _viewModel;

            BuildViewModel();
            return _viewModel;
        }

        public string GetCurrentCategory()
        {
            // Returns the ID of the category last set by ChangeSelectedCategory.
            return _viewModel.SelectedCategory.Value.CategoryId;
        }

        private void BuildViewModel()
        {
            var isPublicCollector = MetaFileHelper.IsUnregisteredUser;
            var requestedCollectionTypes = MetaFileHelper.GetRequestedCollectionTypes();

            _viewModel = new UserFlowSelectViewModel();
            _viewModel.IsPublicCollector = isPublicCollector;

            string jsonText = string.Empty;

            // A file path given on the command line replaces the JSON embedded in the assembly;
            // the embedded read is waited on synchronously through Result.
            if (string.IsNullOrWhiteSpace(CommandLineArgsHelper.UserFlowSelectOverride))
            {
                AssemblyTextFileReader reader = new AssemblyTextFileReader(Assembly.GetExecutingAssembly());
                jsonText = reader.ReadFileAsync("CollectorUserFlows.json").Result;
            }
            else
            {
                jsonText = File.ReadAllText(CommandLineArgsHelper.UserFlowSelectOverride);
            }

            CategoriesModel categories = JsonConvert.DeserializeObject<CategoriesModel>(jsonText);
            _viewModel.Categories = new ObservableCollection<CategoryDisplayViewModel>();
            _viewModel.UserFlows = new ObservableCollection<UserFlowGroupViewModel>();

            int totalRequested = 0;

            // A category is kept when it has no feature toggle or its toggle is enabled.
            foreach (var category in categories.Categories)
            {
                if (category.FeatureToggle == null || AppRunner.IsFeatureToggleEnabled(category.FeatureToggle))
                {
                    var newCategory = new CategoryDisplayViewModel()
                    {
                        CategoryName = category.DisplayName,
                        CategoryId = category.CategoryId,
                        RequestedText = Strings.GetString(Strings.StringIndex.REQUESTED),
                        AutomationId = category.AutomationId
                    };
                    newCategory.SwitchCategory = new RelayCommand(x => CategoryClicked(newCategory));

                    var newUserFlowGroup = new UserFlowGroupViewModel();
                    newUserFlowGroup.Category = newCategory;
                    newUserFlowGroup.UserFlows = new ObservableCollection<UserFlowViewModel>();

                    bool firstEnabled = false;
                    foreach (var userFlow in category.UserFlows)
                    {
                        if (userFlow.FeatureToggle == null || AppRunner.IsFeatureToggleEnabled(userFlow.FeatureToggle))
                        {
                            // A flow is hidden when its deprecation toggle is enabled, even if its
                            // own toggle is on.
                            if (userFlow.DeprecatedFeatureToggle == null || !AppRunner.IsFeatureToggleEnabled(userFlow.DeprecatedFeatureToggle))
                            {
                                // The key is CollectionType when set, otherwise UserFlowId;
                                // StartUserFlow below uses the same choice, so the requested check
                                // and the click act on one key.
                                var enumCanParse = SingeltonBase<CollectionTypeHelper>.Instance.TryParse((string.IsNullOrWhiteSpace(userFlow.CollectionType) ? userFlow.UserFlowId : userFlow.CollectionType), out var enumType);

                                // A button width of 0 or less becomes 0.5; 0.3 stays 0.3. A flow
                                // counts as requested only when its key parses to a collection
                                // type listed in the meta file's requested types.
                                var newUserFlow = new UserFlowViewModel()
                                {
                                    AutomationId = userFlow.AutomationId,
                                    DisplayName = userFlow.DisplayName,
                                    UserFlowId = userFlow.UserFlowId,
                                    StartUserFlow = new RelayCommand(x => UserFlowClicked(string.IsNullOrWhiteSpace(userFlow.CollectionType) ? userFlow.UserFlowId : userFlow.CollectionType)),
                                    ReleaseNote = userFlow.ReleaseNote,
                                    Summary = userFlow.Summary,
                                    ToolTipInfo = userFlow.ToolTip,
                                    UserFlowButtonWidth = (userFlow.UserFlowButtonWidth <= 0) ? 0.5 : userFlow.UserFlowButtonWidth,
                                    IsRequested = enumCanParse ? requestedCollectionTypes.Contains(enumType) : false,
                                    HasStartText = userFlow.HasStartText
                                };

                                // Changes for Public Collector
                                if (isPublicCollector)
                                {
                                    // For public users, flows not in the public collector stay
                                    // listed but disabled. The first enabled flow marks its
                                    // category as available in the public collector, and the flag
                                    // stops later flows from setting it again.
                                    if (userFlow.InPublicCollector == false)
                                    {
                                        // Disable this userflow
                                        newUserFlow.IsEnabled.Value = false;
                                    }
                                    else if (!firstEnabled)
                                    {
                                        firstEnabled = true;
                                        newCategory.IsInPublicCollector = true;
                                    }
                                }

                                // Counts requested flows across all categories, which drives the
                                // requested switch and its text.
                                totalRequested += newUserFlow.IsRequested ? 1 : 0;
                                newUserFlowGroup.UserFlows.Add(newUserFlow);
                            }
                        }
                    }

                    // Ignore the category if there are no user flows for it
                    if (newUserFlowGroup.UserFlows.Count > 0)
                    {
                        newCategory.IsRequested = newUserFlowGroup.UserFlows.Any(a => a.IsRequested);
                        _viewModel.Categories.Add(newCategory);
                    }

                    // Each group gets its own display control bound to that group.
                    newUserFlowGroup.UserFlowDisplay = new _DefaultUserFlowDisplay();
                    newUserFlowGroup.UserFlowDisplay.DataContext = newUserFlowGroup;
                    _viewModel.UserFlows.Add(newUserFlowGroup);
                }
            }

            // With 3 requested flows the switch is visible and reads "Requested Only (3)"; with
            // none it is hidden.
            _viewModel.ShowRequestedSwitch = totalRequested > 0 ? Visibility.Visible : Visibility.Hidden;
            _viewModel.RequestedText = string.Format("Requested Only ({0})", totalRequested);

            // When any flow is requested, the first category holding a requested flow is selected;
            // otherwise the first category in the list is.
            ChangeSelectedCategory(_viewModel.Categories.FirstOrDefault(f =>
                (totalRequested > 0 && f.IsRequested) ||
                (totalRequested == 0)).CategoryId);

            if (isPublicCollector)
            {
                _viewModel.PublicCollectorText = "<a href='https://www.vendor.example/signup'>Register now</a> to be able to use these features.";
            }
        }

        private void CategoryClicked(CategoryDisplayViewModel category)
        {
            ChangeSelectedCategory(category.CategoryId);
        }

        /// <summary>
        /// Reports the category to telemetry, clears the selection flag on the previous category if
        /// there was one, then selects the first category with the given ID.
        /// </summary>
        public void ChangeSelectedCategory(string newSelectedId)
        {
            AppRunner.Telemetry.EnterContextStage(newSelectedId);

            if (_viewModel.SelectedCategory.Value != null)
                _viewModel.SelectedCategory.Value.IsSelected.Value = false;

            var newCategory = _viewModel.Categories.Where(w => w.CategoryId == newSelectedId).FirstOrDefault();
            newCategory.IsSelected.Value = true;
            _viewModel.SelectedCategory.Value = newCategory;
        }

        private void UserFlowClicked(string assetType)
        {
            // With the dossier toggle off, the dossier flow opens a web page and no collection
            // starts.
            if (assetType.Equals("Dossier", StringComparison.InvariantCultureIgnoreCase) &&
                !AppRunner.IsFeatureToggleEnabled("10_2022_39558_COLLECTOR_DOSSIER"))
            {
                string dossierUrl = null;

                var url = MetaFileHelper.AppUrl;
                // Adds a separator only when the base URL lacks a trailing slash, so the joined
                // address has exactly one slash before "tools".
                if (url.EndsWith("/"))
                {
                    dossierUrl = url + "tools/dossier";
                }
                else
                {
                    dossierUrl = url + "/tools/dossier";
                }

                System.Diagnostics.Process.Start(dossierUrl);
                return;
            }

            // Maps list keys to the type names the collection process takes. Only the VMAX_1_2
            // comparison ignores case; the others use Equals, which is case-sensitive. Pure maps
            // to PureNew only while its toggle is on.
            if (assetType.Equals(CollectionType.VMAX_1_2.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                assetType = CollectionType.VMAXPowerMax.ToString();
            }
            else if (assetType.Equals(CollectionType.Pure.ToString()) && AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2"))
            {
                assetType = CollectionType.PureNew.ToString();
            }
            else if (assetType.Equals(CollectionType.ThreePAR.ToString()))
            {
                assetType = CollectionType.ThreePar.ToString();
            }
            else if (assetType.Equals(CollectionType.NetApp.ToString()))
            {
                assetType = CollectionType.NetAppNew.ToString();
            }
            else if (assetType.Equals(CollectionType.IBMStorwize.ToString()))
            {
                assetType = CollectionType.Storwize.ToString();
            }
            else if (assetType.Equals(CollectionType.WelleVex.ToString()))
            {
                // When WelleVex is not enabled the web page is opened and no collection starts.
                var isWelleVexEnabled = DataProtectionFeatureToggleHelper.IsWelleVexEnabled();
                // When WelleVex is off, its web page opens and no collection starts.
                if (!isWelleVexEnabled)
                {
                    var uri = MetaFileHelper.GetUrl();
                    string url = $"{uri}/collector/wellevex";
                    System.Diagnostics.Process.Start(url);
                    return;
                }
            }

            // Any key not remapped above is parsed as given.
            AppRunner.ProceedToCollectionProcess(SingeltonBase<CollectionTypeHelper>.Instance.Parse(assetType));
        }
    }
}
