/*
 * Plain data classes shaped for Newtonsoft.Json, where a root object holds a list of categories
 * and each category holds its own list of user flows. One JSON document can therefore describe the
 * whole tree. Each property carries [JsonProperty] with no name, so its JSON key is the property
 * name itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Collector.Models.Models
{
    /// <summary>
    /// This is the root of the document, and Categories stays null if the JSON has no such key
    /// because no default list is set.
    /// </summary>
    public class CategoriesModel
    {
        [JsonProperty]
        public List<CategoryModel> Categories { get; set; }
    }

    public class CategoryModel
    {
        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string CategoryId { get; set; }

        [JsonProperty]
        public string FeatureToggle { get; set; }

        [JsonProperty]
        public bool UserFlowDisplayOverride { get; set; }

        /// <summary>
        /// These are the nested flows for this category, and the property is also null when the key
        /// is absent.
        /// </summary>
        [JsonProperty]
        public List<UserFlowModel> UserFlows { get; set; }

        [JsonProperty]
        public string AutomationId { get; set; }
    }

    // ReSharper disable once ClassNeverInstantiated.Global
    public class UserFlowModel
    {
        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string UserFlowId { get; set; }

        [JsonProperty]
        public string FeatureToggle { get; set; }

        [JsonProperty]
        public string DeprecatedFeatureToggle { get; set; }

        [JsonProperty]
        public string ReleaseNote { get; set; }

        [JsonProperty]
        public string Summary { get; set; }

        /// <summary>
        /// A double, so the JSON may carry a fractional width; a missing key leaves it at 0.
        /// </summary>
        [JsonProperty]
        public double UserFlowButtonWidth { get; set; }

        [JsonProperty]
        public string ToolTip { get; set; }

        /// <summary>
        /// A missing key leaves this false, as for every bool here.
        /// </summary>
        [JsonProperty]
        public bool InPublicCollector { get; set; }

        [JsonProperty]
        public bool HasStartText { get; set; }

        [JsonProperty]
        public string CollectionType { get; set; }

        [JsonProperty]
        public string AutomationId { get; set; }
    }
}
