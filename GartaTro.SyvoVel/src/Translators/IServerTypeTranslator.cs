/*
 * Derives an array of ServerType values from one PLog of inventory data.
 */
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.DataContracts.Siokit;

namespace GartaTro.SyvoVel.Translators
{
    public interface IServerTypeTranslator
    {
        ServerType[] Translate(PLog inventoryData);
    }
}
