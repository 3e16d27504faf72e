/*
 * Derives the Application list from a target's collected WmiInformation.
 */
using System.Collections.Generic;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models
{
    public interface IApplicationModel
    {
        List<Application> GetApplications(WmiInformation wmiInformation);
    }
}
