using SeltaRio.Models.Settings;
using SeltaRio.Resources.Enums;
using SeltaRio.Services.Shared;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using Newtonsoft.Json;
using SeltaRio.Services.Settings.Sql;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    /// <summary>
    /// Configuration wrapped in a NotifyObject so listeners see when it changes.
    /// </summary>
    public interface ISyvoVelConfigModel
    {
        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        NotifyObject<SyvoVelConfig> Configuration { get; set; }
    }
}
