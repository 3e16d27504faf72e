/*
 * Names of the wizard state entries the connection steps write and the shared steps read
 * (GatheringRunProgressService, UploadInformationService, PackagingService), and the gather types
 * stored under CollectionType.
 */
namespace SeltaRio.Services.Collectors.State
{
    public static class StateKeys
    {
        public const string AssetAdaptor = "AssetAdaptor";
        public const string CollectionType = "CollectionType";
        public const string Targets = "Targets";
    }

    public static class CollectionTypes
    {
        public const string Config = "config";
        public const string Files = "files";
    }
}
