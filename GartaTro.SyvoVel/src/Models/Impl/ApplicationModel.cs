/*
 * Turns the installed-application entries of a WMI snapshot into Application objects with
 * sanitized names and versions, keeping input order and emitting each raw name once.
 */
using System.Collections.Generic;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class ApplicationModel : IApplicationModel
    {
        public List<Application> GetApplications(WmiInformation wmiInformation)
        {
            var applications = new List<Application>();
            var names = new HashSet<string>();

            foreach (var installedApp in wmiInformation.InstalledApps)
            {
                // Duplicates are detected on the raw name before sanitizing, so for a repeated
                // name the version of its first entry wins.
                if (names.Contains(installedApp.Name)) continue;
                names.Add(installedApp.Name);

                var app = new Application
                {
                    Name = installedApp.Name.Sanitize(),
                    Version = installedApp.Version
                };

                applications.Add(app);
            }

            return applications;
        }
    }
}
