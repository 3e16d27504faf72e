/*
 * Maps WMI processor entries to Cpu objects and aggregates a list of them into a total core count
 * and a clock-speed-times-cores figure.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class CpuModel : ICpuModel
    {
        public List<Cpu> GetCpuList(WmiInformation wmiInformation)
        {
            var cpuList = new List<Cpu>();

            foreach (var item in wmiInformation.Processor)
            {
                cpuList.Add(new Cpu
                {
                    Description = item.Name,
                    ClockSpeedMhz = item.MaxClockSpeed,
                    CoresCount = item.NumberOfCores
                });
            }

            return cpuList;
        }

        public double GetNetClockSpeedMhz(List<Cpu> cpuList)
        {
            // Each CPU contributes its clock speed times its cores, e.g. 3000 MHz × 4 plus 2000
            // MHz × 2 gives 16000; an empty list gives 0.
            return cpuList.Sum(cpu => cpu.ClockSpeedMhz * cpu.CoresCount);
        }

        public int GetCoresCount(List<Cpu> cpuList)
        {
            return cpuList.Sum(cpu => cpu.CoresCount);
        }
    }
}
