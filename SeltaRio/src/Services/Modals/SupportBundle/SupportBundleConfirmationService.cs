/*
 * Runs the confirmation modal that builds a diagnostic support bundle ZIP. GetViewModel resets the
 * view model and binds the cancel and create buttons. Create asks for a save location, then
 * SaveBundle builds the bundle and optionally prepares an email: it reads size and time limits
 * from settings, opens an asset connection and a manifest consumer, gathers into the consumer and
 * commits the ZIP. Progress from those four steps updates the processing text. SaveBundle and
 * Cancel share the IsProcessing flag and the cancellation token source, so Cancel stops a running
 * build instead of closing the modal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SeltaRio.Controllers.Modals.SupportBundle;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Modals.SupportBundle;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.SaveAs;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.AssetType.SupportBundle;
using GartaTro.Consumer.SaveToZip.Config;

namespace SeltaRio.Services.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleConfirmationService : BaseModalService<SupportBundleConfirmationController, SupportBundleConfirmationViewModel>
    {
        /// <summary>
        /// Null until the first bundle run, and replaced on each run. Cancel only uses it while
        /// IsProcessing is true, and SaveBundle sets that flag in the same synchronous stretch that
        /// creates the source.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public SupportBundleConfirmationService(SupportBundleConfirmationController controller)
        {
            _viewModel = new SupportBundleConfirmationViewModel();
            _controller = controller;
        }

        /// <summary>
        /// Returns the view model to its idle state on every call: email option on, not processing,
        /// empty progress text. The two button commands are rebound here.
        /// </summary>
        public SupportBundleConfirmationViewModel GetViewModel()
        {
            _viewModel.Title = "Do you wish to create a GartaTro Support Bundle?";
            _viewModel.Paragraph = "This package will contain diagnostic information useful for GartaTro support.";
            _viewModel.CreateEmailSelected.Value = true;
            _viewModel.CreateEmailText = "Attach support bundle ZIP to an email to send to support@collector-support.example";
            _viewModel.CancelButton.Text = DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.GENERIC_Cancel);
            _viewModel.CancelButton.SetCommand(x => Cancel());
            _viewModel.CreateBundleButton.UpdatableText.Value = "Create Support Bundle";
            _viewModel.CreateBundleButton.SetCommand(x => SaveAs());
            _viewModel.IsProcessing.Value = false;
            _viewModel.ProcessingText.Value = "";
            return _viewModel;
        }

        private void Cancel()
        {
            // While a build is running, Cancel only signals the token and shows a wait cursor. The
            // modal stays open until SaveBundle catches the OperationCanceledException and
            // restores it to idle.
            if (_viewModel.IsProcessing.Value)
            {
                _cancellationTokenSource.Cancel();
                WaitCursor.DisplayWaitCursor();
                return;
            }
            CloseModal();
        }

        private void CloseModal()
        {
            // The cursor reset and the close are queued through AppRunner.BeginInvoke rather than
            // run inline on the caller's stack.
            AppRunner.BeginInvoke(() =>
            {
                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();
            });
        }

        private void SaveAs()
        {
            // Ignores clicks during a run, so a second run cannot replace the token source that
            // Cancel relies on.
            if (_viewModel.IsProcessing.Value)
            {
                return;
            }

            DateTime now = DateTime.UtcNow;
            // The UTC parts are not zero-padded. For example, month 3, day 7, hour 9, minute 5 and
            // second 2 give "_3_7_9_5_2" after the year.
            string filename = $"GartaTro_SupportBundle_{now.Year}_{now.Month}_{now.Day}_{now.Hour}_{now.Minute}_{now.Second}";
            string path = Path.GetDirectoryName(Application.ExecutablePath);

            // A null result means the prompt was dismissed, so nothing starts.
            var fileInfo = SaveAsPrompt.OpenPrompt("ZIP Files (*.zip)|*.zip", path, filename, ".zip");

            if (fileInfo != null)
            {
                // Started without awaiting. SaveBundle reports its own outcome through its catch
                // blocks and the result modal.
                SaveBundle(fileInfo);
            }
        }

        private async Task SaveBundle(FileInfo fileInfo)
        {
            _viewModel.IsProcessing.Value = true;
            _viewModel.CreateBundleButton.UpdatableText.Value = "Creating...";
            _cancellationTokenSource = new CancellationTokenSource();

            var supportBundleConfig = GetSupportBundleConfig();
            var zipConfig = new SaveToZipConfig();
            // The email choice is read here to build the mail message. It is read again after the
            // commit to decide whether a success modal is shown.
            var mailOptions = GetMailOptions(fileInfo.FullName);
            var zipOptions = GetZipOptions(fileInfo, mailOptions);

            Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
            // Progress<T> raises ProgressChanged on the synchronization context captured when it
            // is constructed, so view-model updates arrive there.
            progress.ProgressChanged += (s, e) => UpdateProgressCallBack(e);
            // The count 4 matches the four NextStepProgress calls below. Adding or removing a step
            // means changing it too.
            StepProgressHandler spHandler = new StepProgressHandler(progress, 4, AppRunner.Trace);

            SupportBundleResultModel supportBundleModel = new SupportBundleResultModel();
            supportBundleModel.FilePath = fileInfo.FullName;

            try
            {
                IAssetAdaptor collector = await AppRunner.CollectorSession.MakeAssetConnectionAsync(
                supportBundleConfig, spHandler.NextStepProgress());

                IManifestConsumer consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(
                    zipConfig, spHandler.NextStepProgress());

                // Only gathering and the commit receive the cancellation token. The two setup
                // calls above take none.
                await collector.GatherAsync(consumer, spHandler.NextStepProgress(), _cancellationTokenSource.Token);

                // zipOptions carries the chosen directory and file name. If the email option was
                // on, it also carries the mail message.
                await consumer.CommitAsync(zipOptions, spHandler.NextStepProgress(), _cancellationTokenSource.Token);

                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();

                // When email was selected, a successful run just closes. Only the no-email case
                // opens the result modal showing the file path.
                if (!_viewModel.CreateEmailSelected.Value)
                {
                    supportBundleModel.Status = SupportBundleStatus.SuccessNoEmail;
                    new SupportBundleResultController(supportBundleModel).OpenModal();
                }
            }
            catch (OperationCanceledException)
            {
                // A cancel puts the modal back in its idle state so the user can retry or close.
                // No result modal opens.
                _viewModel.IsProcessing.Value = false;
                _viewModel.CreateBundleButton.UpdatableText.Value = "Create Support Bundle";
                WaitCursor.DisplayDefaultCursor();

                return;
            }
            catch (MailToException)
            {
                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();
                // The FailEmail result still shows the bundle path, so the user can attach the
                // file by hand.
                supportBundleModel.Status = SupportBundleStatus.FailEmail;
                new SupportBundleResultController(supportBundleModel).OpenModal();
                return;
            }
            catch (Exception ex)
            {
                // When the failure is wrapped in an AggregateException, the first inner message is
                // shown instead of the wrapper's.
                var userEx = UserExceptionMessage(ex);
                supportBundleModel.ErrorMessage = userEx.Message;
                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();
                supportBundleModel.Status = SupportBundleStatus.FailBundleCreate;
                new SupportBundleResultController(supportBundleModel).OpenModal();
                return;
            }
        }

        /// <summary>
        /// Size limits come from settings in megabytes and are converted to bytes. The collection
        /// window is a whole number of days.
        /// </summary>
        private SupportBundleConfig GetSupportBundleConfig()
        {
            int maxTotalSize = AppSettings.SupportBundle_MaxTotalSizeMb;
            int maxTotalLogsSize = AppSettings.SupportBundle_MaxTotalLogsSizeMb;
            int maxTotalTempFilesSize = AppSettings.SupportBundle_MaxTotalTempFilesSizeMb;
            int maxTotalSiokitsSize = AppSettings.SupportBundle_MaxTotalSiokitsSizeMb;
            int collectionTimespan = AppSettings.SupportBundle_CollectionTimespanDays;
            int maxTotalWarningFiles = AppSettings.SupportBundle_MaxTotalWarningFilesMb;

            var supportBundleConfig = new SupportBundleConfig
            {
                CollectionTimespan = TimeSpan.FromDays(collectionTimespan),
                MaxTotalSize = (long)UnitConverter.ConvertStorageSizeUnit(
                    maxTotalSize, StorageSizeUnit.MB, StorageSizeUnit.B, 2),
                MaxTotalLogsSize = (long)UnitConverter.ConvertStorageSizeUnit(
                    maxTotalLogsSize, StorageSizeUnit.MB, StorageSizeUnit.B, 2),
                MaxTotalTempFilesSize = (long)UnitConverter.ConvertStorageSizeUnit(
                    maxTotalTempFilesSize, StorageSizeUnit.MB, StorageSizeUnit.B, 2),
                MaxTotalSiokitsSize = (long)UnitConverter.ConvertStorageSizeUnit(
                    maxTotalSiokitsSize, StorageSizeUnit.MB, StorageSizeUnit.B, 2),
                MaxTotalWarnFileSize = (long)UnitConverter.ConvertStorageSizeUnit(
                    maxTotalWarningFiles, StorageSizeUnit.MB, StorageSizeUnit.B, 2),
            };

            return supportBundleConfig;
        }

        /// <summary>
        /// Returns null when the email option is off, which leaves EmailOptions null in the commit
        /// options. The body always includes the collector ID and edition. The owner line is added
        /// only for registered users; unregistered users are labeled "PE".
        /// </summary>
        private MailToMessage GetMailOptions(string fullFilePath)
        {
            MailToMessage mailOptions = null;
            if (_viewModel.CreateEmailSelected.Value)
            {
                // The modal's window handle is passed as the mail message's owner.
                var hwnd = new System.Windows.Interop.WindowInteropHelper(_controller.GetModal()).Handle;
                string edition = MetaFileHelper.IsUnregisteredUser ? "PE" : "Standard";
                mailOptions = new MailToMessage
                {
                    ToRecipients = new[]
                    {
                        AppSettings.SupportEmail
                    },
                    Subject = "GartaTro Collector Support Bundle",
                    Body = $"GartaTro Support:" +
                    $"\nAttached is the collector support bundle." +
                    $"\n(Describe your problem here or leave blank if you were instructed by GartaTro Support to submit this bundle.)" +
                    $"\n\nCollector ID: {MetaFileHelper.CollectorId}" +
                    $"\nEdition: {edition}" +
                    $"{(MetaFileHelper.IsUnregisteredUser ? "" : $"\nCollector Owner: {MetaFileHelper.OwnerFirstName} {MetaFileHelper.OwnerLastName} of {MetaFileHelper.OwnerCompanyName}")}",
                    AttachFiles = new[] { fullFilePath },
                    OwnerHwnd = hwnd
                };
            }

            return mailOptions;
        }

        private SaveToZipCommitOptions GetZipOptions(FileInfo fileInfo, MailToMessage mailOptions)
        {
            var zipOptions = new SaveToZipCommitOptions
            {
                Path = fileInfo.DirectoryName,
                ZipFileName = fileInfo.Name,
                EmailOptions = mailOptions
            };

            return zipOptions;
        }

        private void UpdateProgressCallBack(GartaTro.Collector.Common.Interfaces.IProgressDetails progress)
        {
            // Rounds to two decimals with midpoints away from zero. For example, 50.125 becomes
            // 50.13, giving "50.13% has been completed...".
            _viewModel.ProcessingText.Value = $"{Math.Round(progress.ProgressPercentage, 2, MidpointRounding.AwayFromZero) + "%"} has been completed, it might take awhile please wait...";
        }

        private Exception UserExceptionMessage(Exception ex)
        {
            // Anything that is not an AggregateException, or one with no inner exceptions, falls
            // through to the original exception.
            var userException = (ex as AggregateException)?.InnerExceptions?.FirstOrDefault();
            return userException ?? ex;
        }
    }
}
