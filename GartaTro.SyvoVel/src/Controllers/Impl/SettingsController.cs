/*
 * Answers whether targets exist only by testing for a configuration file.
 */
using System.IO;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    public class SettingsController : ISettingsController
    {
        public SettingsController()
        {

        }
        public bool HasTargets()
        {
            // The relative name is resolved against the current working directory.
            return File.Exists("GartaTro_Configuration.xml");
        }
    }

}
