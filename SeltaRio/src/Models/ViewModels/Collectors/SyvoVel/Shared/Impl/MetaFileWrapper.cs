/*
 * Passes the portal-launch request to the static MetaFileHelper, so callers depend only on
 * IMetaFile.
 */
using SeltaRio.Helper;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class MetaFileWrapper : IMetaFile
    {
        public void LaunchWebPortal()
        {
            MetaFileHelper.LaunchWebPortal();
        }
    }
}
