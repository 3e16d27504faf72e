/*
 * Exposes the static MetaFileHelper's web-portal launch through an instance interface.
 */
using SeltaRio.Helper;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class MetaFileWrapper : IMetaFile
    {
        public void LaunchWebPortal()
        {
            MetaFileHelper.LaunchWebPortal();
        }
    }
}
