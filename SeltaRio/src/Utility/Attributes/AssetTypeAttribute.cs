/*
 * Declares a class-level attribute that tags a controller with its collection type, category,
 * display mode and whether it can be disabled. Also declares a pair type that holds a tagged type
 * together with its attribute instance.
 */
using System;
using SeltaRio.Controllers.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AssetTypeAttribute : Attribute
    {
        public AssetTypeAttribute(CollectionType assetType, CollectionCategory categoryType, AssetTypeDisplayMode displayMode = AssetTypeDisplayMode.None, bool canBeDisabled = false, string MultiControllerToggle = "")
        {
            AssetType = assetType;
            CategoryType = categoryType;
            DisplayMode = displayMode;
            CanBeDisabled = canBeDisabled;
            // The flag stays null when no toggle name is given. Otherwise it holds the feature
            // toggle's state as read when the attribute instance is constructed, which happens
            // when it is retrieved through reflection.
            if (!string.IsNullOrWhiteSpace(MultiControllerToggle))
                MultiControllerToggledOn = AppRunner.IsFeatureToggleEnabled(MultiControllerToggle);
        }

        public CollectionType AssetType { get; private set; }
        public CollectionCategory CategoryType { get; private set; }
        public AssetTypeDisplayMode DisplayMode { get; private set; }
        public bool CanBeDisabled { get; private set; }
        public bool? MultiControllerToggledOn { get; private set; }
    }

    public sealed class AssetTypeValues
    {
        public Type AssetTypeType { get; set; }
        public AssetTypeAttribute AssetTypeAttribute { get; set; }
    }
}
