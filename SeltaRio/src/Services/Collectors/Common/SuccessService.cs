/*
 * Builds the closing screen's view model after a run. It sets header and paragraph text by output
 * option, adds commands for the report, web portal, main menu and quit, and adds an optional block
 * that lists collection warnings. GetSpecificViewModel is the entry point: it builds the base
 * model, applies inventory-mode text, stores the result in _viewModel, and only then fills the
 * warning block, which writes through that field. The report path and the manifest consumer come
 * from the shared state manager; the consumer is stored under "Consumer" by the upload step.
 * GetViewModel returns whatever the last GetSpecificViewModel call stored.
 */
using GartaTro.Collector.Common.Helper;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Models.ViewModels.Collectors.New;
using SuccessViewModel = SeltaRio.Models.ViewModels.Collectors.SuccessViewModel;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using static DotNetPLog.Strings;
using SeltaRio.Helper;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using System.Windows;
using SeltaRio.Controls.Modals.WarningFacility;
using SeltaRio.Models.ViewModels.Modals.WarningFacility;

namespace SeltaRio.Services.Collectors.Common
{
    [ExcludeFromCodeCoverage]
    public class SuccessService : IService<SuccessViewModel>
    {
        private readonly SuccessController _controller;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// Set by GetSpecificViewModel. The main-menu command and SetWarningViewModel both read it,
        /// so it must be assigned before either runs.
        /// </summary>
        private SuccessViewModel _viewModel;

        public SuccessService(SuccessController controller, IStateManager stateManager)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
        }
        
        public SuccessViewModel GetSpecificViewModel(CollectorRunOutputOptions runOption = CollectorRunOutputOptions.UploadNow)
        {
            var viewModel = GetBaseViewModel(runOption);

            // Inventory mode first goes through the non-package branch of GetBaseViewModel, so its
            // upload-success header is replaced here and the paragraph is emptied.
            if (runOption == CollectorRunOutputOptions.InventoryMode)
            {
                viewModel.HeaderText = Strings.GetString(StringIndex.SPredictCollectionSuccess);
                viewModel.ParagraphOneText = "";
            }

            viewModel.GoToWebPortalButtonText = Strings.GetString(StringIndex.LaunchWebPortalWithDots);

            // Assigned before SetWarningViewModel, which reads and writes _viewModel rather than
            // the local variable.
            _viewModel = viewModel;
            SetWarningViewModel();
            
            return viewModel;
        }

        public SuccessViewModel GetViewModel()
        {
            return _viewModel;
        }

        /// <summary>
        /// CreatePackage gets package text that points at the web portal for uploading. Every other
        /// option, None included, gets upload-success text with the app URL formatted into the
        /// paragraph.
        /// </summary>
        private SuccessViewModel GetBaseViewModel(CollectorRunOutputOptions runOption = CollectorRunOutputOptions.UploadNow)
        {
            var viewModel = new SuccessViewModel
            {
                QuitButtonText = Strings.GetString(StringIndex.Quit),
                FilePathText = Strings.GetString(StringIndex.FileLocation),

                RunType = runOption
            };

            if (viewModel.RunType == CollectorRunOutputOptions.CreatePackage)
            {
                viewModel.HeaderText = Strings.GetString(StringIndex.SCreatePackageSuccess);
                viewModel.ParagraphOneText = Strings.GetString(StringIndex.LaunchWebPortalToUploadPackage);
            }
            else
            {
                viewModel.HeaderText = Strings.GetString(StringIndex.SCollectionUploadSuccess);
                viewModel.ParagraphOneText = string.Format(Strings.GetString(StringIndex.SUploadSuccessDescription), MetaFileHelper.AppUrl);
            }

            // Only UploadKit relabels the main-menu button as collecting from another site; the
            // command behind it stays the same.
            if (viewModel.RunType == CollectorRunOutputOptions.UploadKit)
            {
                viewModel.GoToMainMenuButtonText = Strings.GetString(StringIndex.CollectFromAnotherSiteNoDots);
            }
            else
            {
                viewModel.GoToMainMenuButtonText = Strings.GetString(StringIndex.ReturnToMainMenuWithDots);
            }

            // The report path is optional. When the state manager lacks the key, ExcelPath stays
            // unset, but the open-report button is still created.
            var excelPath = SuccessKeyHelper.GetKeyString(SuccessKey.ExcelPath);
            if (_stateManager.Contains<string>(excelPath))
            {
                viewModel.ExcelPath = _stateManager.Get<string>(excelPath);
            }

            var openExcelButton = new ButtonObject
            {
                Text = "Open Excel Report",
            };

            // The closure reads viewModel.ExcelPath at click time, so the path current at the
            // click is the one opened.
            openExcelButton.SetCommand(x => 
            {
                OpenFile(viewModel.ExcelPath);
            }, null);

            viewModel.OpenExcelButton = openExcelButton;

            var launchWebPortalButton = new ButtonObject(x => MetaFileHelper.LaunchWebPortal())
            {
                Name = "Launch Web Portal Success",
                UpdatableText = new NotifyObject<string>
                {
                    Value = Strings.GetString(StringIndex.LaunchWebPortalWithDots)
                },
                Visibility = new NotifyObject<Visibility>()
            };

            // The web portal button shows only for the two upload options; for CreatePackage,
            // InventoryMode and None it is Collapsed.
            var peformFeasibility = viewModel.RunType == CollectorRunOutputOptions.UploadKit || viewModel.RunType == CollectorRunOutputOptions.UploadNow;

            launchWebPortalButton.Visibility.Value = peformFeasibility ? Visibility.Visible : Visibility.Collapsed;

            viewModel.LaunchWebPortalButton = launchWebPortalButton;

            viewModel.GoToWebPortalButtonAction = new RelayCommand(x => false, x => MetaFileHelper.LaunchWebPortal());

            // Reads _viewModel when clicked, not the local, so it resets using the run type of the
            // model most recently built by GetSpecificViewModel.
            viewModel.GoToMainMenuButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(_viewModel.RunType, true, true));

            viewModel.QuitButtonAction = new RelayCommand(x => AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED));

            return viewModel;
        }

        /// <summary>
        /// Starts the file by path, which on .NET Framework goes through the shell and opens it
        /// with its associated program. A missing file shows a fixed locating error. A failure
        /// while starting shows the SFileOpenError title with the message of the unpacked
        /// exception.
        /// </summary>
        public void OpenFile(string path)
        {
            var fileInfo = string.IsNullOrEmpty(path) ? null : new FileInfo(path);
            if (fileInfo != null && fileInfo.Exists)
            {
                try
                {
                    Process.Start(path);
                }
                catch (Exception e)
                {
                    var title = Strings.GetString(StringIndex.SFileOpenError);
                    var userException = UserExceptionMessage(e);
                    AppRunner.DisplayErrorMessage(title, userException.Message, false, false);
                }
            }
            else
            {
                AppRunner.DisplayErrorMessage("Error Opening File", "There was an issue locating the file.", false, false);
            }
        }

        /// <summary>
        /// ExceptionMessages are captured and displayed based on exception type. This method attempts to unpack <see cref="AggregateException"/>'s
        /// to display more user friendly information if it's detected that the <see cref="AggregateException"/> is not relevant to the user. This method
        /// will return the original exception casted as <see cref="Exception"/> if the AggregateException is nested.
        /// </summary>
        /// <param name="ex">Exception to attempt to unpack</param>
        /// <returns></returns>
        private Exception UserExceptionMessage(Exception ex)
        {
            if (ex is null)
            {
                return null;
            }
            // Example: an AggregateException wrapping one IOException yields the IOException. An
            // AggregateException with no inner exceptions gives null from FirstOrDefault, so the
            // ?? falls back to the aggregate itself.
            return (ex is AggregateException aggregateException ? aggregateException.InnerExceptions?.FirstOrDefault() : null) ?? ex;
        }

        /// <summary>
        /// Each early return leaves IsVisible false, so the block appears only when the toggle is
        /// on, a consumer is stored, and the summed warning count is above zero.
        /// </summary>
        private void SetWarningViewModel()
        {
            // A fresh WarningsViewModel on every call, so warnings from an earlier build never
            // carry over.
            _viewModel.WarningViewModel = new WarningsViewModel();
            if (AppRunner.IsFeatureToggleEnabled("11_2023_50067_WARNING_FACILITY") == false)
            {
                _viewModel.WarningViewModel.IsVisible = false;
                return;
            }
            string displayMessageTemplate = "Please note we detected {0} collection warnings.";
            string fileLocationTemplate = "Your warning file is located - {0}";
            IManifestConsumer consumer = null;
            // Get is only called once Contains confirms the key is present.
            if (_stateManager.Contains<IManifestConsumer>("Consumer"))
            {
                consumer = _stateManager.Get<IManifestConsumer>("Consumer");
            }

            if (consumer == null)
            {
                AppRunner.Trace.Warn($"Consumer not present in stateManager as expected. Cannot show Warning Facility.");
                _viewModel.WarningViewModel.IsVisible = false;
                return;
            }
            
            // Sums Count over the warning groups. For example, counts 3 and 4 give 7, shown as
            // "Please note we detected 7 collection warnings." A null Warnings list yields null,
            // which hides the block just like a zero total.
            long? warningCount =  consumer.Warnings?.ToList().Sum(x => x.Count);
            
            // GetDirectoryName drops the trailing separator of the base directory, e.g. "C:\app\"
            // becomes "C:\app", and one backslash is added back before the warnings file name.
            string path = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\" + consumer.WarningsFileName;
            if (warningCount == null || warningCount <= 0)
            {
                _viewModel.WarningViewModel.IsVisible = false;
                return; 
            }
            _viewModel.WarningViewModel.IsVisible = true;
            _viewModel.WarningViewModel.WarningCountDisplay = string.Format(displayMessageTemplate, warningCount);
            _viewModel.WarningViewModel.FilePathDisplay = string.Format(fileLocationTemplate, path);
            _viewModel.WarningViewModel.FilePathRaw = path;
            // The closure captures consumer and path, so the dialog lists the consumer's warnings
            // as they stand when the button is clicked.
            _viewModel.WarningViewModel.OpenWarnings = new ButtonObject(x =>
            {
                var viewModel = new WarningFacilityDisplayViewModel();
                
                // Map each AssetAdaptorCollectionWarning to a new WarningFacilityDisplayWarnings
                viewModel.Warnings = new ObservableCollection<WarningFacilityDisplayWarnings>(
                    consumer.Warnings.Select(w => new WarningFacilityDisplayWarnings
                    {
                        Title = w.Title, 
                        WarningsCount = w.Count,
                        WarningMessage = w.Message,
                        OpenFile = new ButtonObject(_ =>
                        {
                            Process.Start(path);
                        }),
                        OpenLink = new ButtonObject(_ =>
                        {
                            Process.Start(w.KbArticleEndpoint);
                        }),
                        HasKbLink = !string.IsNullOrEmpty(w.KbArticleEndpoint)
                    })
                );
                
                var modal = new WarningFacilityDisplayModal()
                {
                    DataContext = viewModel
                };

                // A close request both closes the modal and removes it from the window stack,
                // undoing the AddWindowToStack call below.
                viewModel.OnRequestClose += (s, e) =>
                {
                    modal.Close();
                    AppRunner.RemoveWindowFromStack(modal);
                };
                
                AppRunner.AddWindowToStack(modal);
                // ShowDialog blocks until the modal closes, so the stack entry added just before
                // stays for the dialog's whole lifetime.
                modal.ShowDialog();
            });
            _viewModel.WarningViewModel.OpenWarnings.Text = "View Warnings";
        }
    }
}
