/*
 * Contract for scanning and serializing: TraverseLegacy walks the paths, reports progress and
 * warnings through callbacks, and returns a document. SerializeValdaFenDocument turns that
 * document into an XML string.
 */
using GartaTro.AssetType.Dossier.Models;


using GartaTro.Collector.Next.AssetType;

using System;
using System.Threading;
using System.Threading.Tasks;
using Resources = GartaTro.AssetType.Dossier.Orchestrator.Resources;

namespace GartaTro.AssetType.Dossier.Helpers
{
    public interface IDossierConnector
    {        
        Task<Resources::ValdafenFDocumentType> TraverseLegacy(
            Action<DossierCallbackAction> onTraversePathsUpdate,
            Action<AssetAdaptorCollectionWarning> onWarning, CancellationToken cancellationToken);
        string SerializeValdaFenDocument(Resources::ValdafenFDocumentType document);
    }
}
