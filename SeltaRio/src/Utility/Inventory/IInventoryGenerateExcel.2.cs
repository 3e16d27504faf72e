/*
 * Declares two asynchronous jobs that turn a list of JSON files into either an Excel workbook or a
 * zip archive and report through callbacks. Both jobs take options and an optional cancellation
 * token; only the Excel job takes a cleanup flag. The file also lists virtual machine power
 * states.
 */
using DotNetPLog;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Utility.Inventory
{
    interface IInventoryGenerateExcel
    {
        Task BeginGeneratingExcel(
            List<string> jsonFilenames,
            string excelOutputFilename,
            IInventoryCallbacks callBacks,
            ITargetManagerOptions options,
            bool cleanupFiles,
            CancellationToken cancellationToken = default);
        Task BeginGeneratingZip(
            List<string> jsonFilenames,
            string outputFilename,
            IInventoryCallbacks callBacks,
            ITargetManagerOptions options,
            CancellationToken cancellationToken = default);
    }

    public enum VirtualMachinePowerStates
    {
        none,
        poweredOff,
        poweredOn,
        suspended
    }
}
