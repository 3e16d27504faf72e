/*
 * Owns the one GenAIConfig that every wizard step reads and updates, wrapped in a NotifyObject.
 * Steps read Value, change fields and assign it back. Dispose disposes the wrapper.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.GenAI.Config.Impl
{
    public class GenAIConfigModel : IGenAIConfigModel
    {
        public GenAIConfigModel()
        {
            // Starts with UploadNow as the upload option; every other field keeps its default
            // value.
            Configuration = new NotifyObject<GenAIConfig>
            {
                Value = new GenAIConfig
                {
                    UploadOption = CollectorRunOutputOptions.UploadNow
                }
            };
        }

        public NotifyObject<GenAIConfig> Configuration { get; set; }

        public void Dispose()
        {
            Configuration?.Dispose();
        }
    }
}
