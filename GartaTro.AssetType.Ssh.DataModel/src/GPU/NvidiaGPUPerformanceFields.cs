/*
 * Numbers the Nvidia GPU performance fields from 1 to 10 in declared order, so zero, the default,
 * has no name.
 */
namespace GartaTro.AssetType.Ssh.DataModel.GPU
{
    public enum NvidiaGPUPerformanceFields
    {
        TotalMemory = 1,
        UsedMemory,
        GPUTemperature,
        MemoryTemperature,
        MaxPower,
        DrawPower,
        MaxGraphicsClocks,
        CurrentGraphicsClocks,
        MaxMemoryClocks,
        CurrentMemoryClocks,
    }
}
