/*
 * Singleton helper that parses and validates CollectionCategory values; its label appears in
 * Parse's error message.
 */
namespace SeltaRio.Utility.Enums
{
    public sealed class CollectionCategoryHelper : EnumHelper<CollectionCategoryHelper, CollectionCategory>
    {
        private CollectionCategoryHelper() : base("Collection Category")
        {
        }
    }
}
