/*
 * Internal interface, not visible outside the assembly, that turns a list of JSON files into an
 * Excel workbook or a zip and reports through IInventoryCallbacks. Only the Excel path takes
 * cleanupFiles. Both accept an optional cancellation token that defaults to
 * CancellationToken.None.
 */
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;

namespace SeltaRio.Utility.Inventory {
    interface IInventoryGenerateExcel {
        Task BeginGeneratingExcel( List<string> jsonFilenames, string excelOutputFilename, IInventoryCallbacks callBacks, ITargetManagerOptions options, bool cleanupFiles, CancellationToken cancellationToken = default( CancellationToken ) );
        Task BeginGeneratingZip( List<string> jsonFilenames, string outputFilename, IInventoryCallbacks callBacks, ITargetManagerOptions options, CancellationToken cancellationToken = default( CancellationToken ) );
    }
}
