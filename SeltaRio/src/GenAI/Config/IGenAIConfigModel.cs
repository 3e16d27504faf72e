/*
 * Holds the current GenAI configuration wrapped in a NotifyObject.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.GenAI.Config
{
    public interface IGenAIConfigModel
    {
        /// <summary>
        /// Current GenAI configuration selection state
        /// </summary>
        public NotifyObject<GenAIConfig> Configuration { get; set; }
    }
}
