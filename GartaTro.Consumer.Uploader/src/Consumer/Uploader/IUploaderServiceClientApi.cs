using System.Threading;
using System.Threading.Tasks;
using GartaTro.Consumer.Uploader.Models;

namespace GartaTro.Consumer.Uploader
{
    /// <summary>
    /// The calls of the uploader web service.
    /// </summary>
    public interface IUploaderServiceClientApi
    {
        Task<NegotiateProtocolResponse> NegotiateProtocol(NegotiateProtocolRequest negotiateProtocolRequest, CancellationToken cancellationToken);
        Task<StartUploadSessionResponse> StartUploadSession(StartUploadSessionRequest startUploadSessionRequest, CancellationToken cancellationToken);
        Task<PrepareForFileUploadResponse> PrepareForFileUpload(PrepareForFileUploadRequest request, CancellationToken cancellationToken);
        Task UploadFileFragment(UploadFileFragmentRequest uploadFileFragmentRequest, CancellationToken cancellationToken);
        Task FileUploadComplete(FileUploadCompleteRequest fileUploadCompleteRequest, CancellationToken cancellationToken);
        Task PauseSession(PauseSessionRequest pauseSessionRequest, CancellationToken cancellationToken);
        Task EndUploadSession(EndUploadSessionRequest endUploadSessionRequest, CancellationToken cancellationToken);
    }
}
