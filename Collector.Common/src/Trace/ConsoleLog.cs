/*
 * An async logger that writes each queued line to standard output. It runs Console.WriteLine in a
 * thread-pool task that the base class waits on.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Collector.Common.Trace
{
    public class ConsoleLog : AsyncTraceBase
    {
        public ConsoleLog( JObject config ) : base( config )
        {
        }

        protected override async Task WriteOutput( string line ) =>
            await Task.Run( () =>
                            {
                                System.Console.WriteLine( line );
                            } );
    }
}
