/*
 * A result row that also carries the server it lists.
 */
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.ADSearchResults.Impl
{
    public class ServerRowViewModel : BaseServerRowViewModel
    {
        public Server Server { get; set; }
    }
}
