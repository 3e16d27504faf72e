/*
 * One power meter counter row: its name, power reading and power budget.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiPerfformattedDataPowermeterCounter
    {
        public string Name { get; set; }
        public long Power { get; set; }
        public int PowerBudget { get; set; }
    }
}
