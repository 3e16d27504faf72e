/*
 * Runs Kubernetes collection when its step becomes active, then may write a .siokit file from the
 * uploaded manifest. StartCollecting runs on a pool thread. A true result advances, passing the
 * negation of ShouldBeUploaded to GoNext. Any exception clears the shared state and returns to the
 * first step. GenerateSiokit runs after either outcome, its exceptions are swallowed, and
 * ScanCleanup runs last in every case.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.Collector;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToSIOKIT;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public class ScanController : LinkedListBaseController<ScanView, ScanService>
    {
        private IStateManager _stateManager;

        public ScanController(IStateManager stateManager)
            : base(new ScanView())
        {
            _stateManager = stateManager;
            _service = new ScanService(this, stateManager);
            Panel.DataContext = _service.GetViewModel();
        }

        protected override async void OnActive()
        {
            // The cluster list is set on the calling thread before collection moves to the
            // background.
            _service.SetClusterList();

            try
            {
                // Task.Run keeps the collection off the UI thread, and the await resumes on the
                // captured context with the result.
                var scanJob = await Task.Run(async () => await _service.StartCollecting());
                // A false result neither advances nor resets, and execution falls through to
                // GenerateSiokit.
                if (scanJob)
                {
                    GoNext(!_service.ShouldBeUploaded());
                }
            }
            catch (OperationCanceledException)
            {
                _stateManager.Clear();
                GoInitialStep();
            }
            catch (Exception)
            {
                _stateManager.Clear();
                GoInitialStep();
            }

            try
            {
                // Runs after both successful and failed collection. The finally block makes sure
                // ScanCleanup runs even when this throws.
                await GenerateSiokit();
            }
            catch (Exception)
            {
            }
            finally
            {
                ScanCleanup();
            }
        }

        private void ScanCleanup()
        {
            WaitCursor.DisplayDefaultCursor();

            if (_service.CancelConfirmationController != null)
            {
                _service.CancelConfirmationController.CloseModal();
            }
        }

        public async Task GenerateSiokit()
        {
            // Stays empty when FilePath is absent, and in that case nothing is written.
            var filePath = "";
            if (_stateManager.Contains<string>("FilePath"))
            {
                filePath = _stateManager.Get<string>("FilePath");

                var fileName = _stateManager.Get<string>("FileName");
                var isBeingBackedUp = _stateManager.Get<bool>("IsBeingBackedUp");
                // A file is written only when UploadOption is UploadNow and IsBeingBackedUp is
                // true. For example, UploadNow with IsBeingBackedUp false writes nothing.
                if ((_stateManager.Get<CollectorRunOutputOptions>("UploadOption") == CollectorRunOutputOptions.UploadNow) && isBeingBackedUp)
                {
                    var fileExtension = ".siokit";

                    var consumerConfig = new SaveToSIOKITConfig();

                    // The stored file name goes through GuaranteeExtension with .siokit before it
                    // becomes the commit file name.
                    var consumerCommitOptions = new SaveToSIOKITCommitOptions
                    {
                        Path = filePath,
                        FileName = SiokitHelper.GuaranteeExtension(fileName, fileExtension)
                    };
                    // This progress sink has an empty handler and is created only to pass to
                    // CommitAsync.
                    var progress = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
                    progress.ProgressChanged += (s, p) =>
                    {
                    };
                    var consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(consumerConfig);

                    // Without a stored ManifestUploaded entry, the consumer is created but nothing
                    // is added or committed.
                    if (_stateManager.Contains<IManifest>("ManifestUploaded"))
                    {
                        var manifestUploaded = _stateManager.Get<IManifest>("ManifestUploaded");
                        // Add is awaited before CommitAsync so the commit includes the manifest.
                        await consumer.Add(manifestUploaded);
                        await consumer.CommitAsync(consumerCommitOptions, progress);
                    }
                }
            }
        }
    }
}
