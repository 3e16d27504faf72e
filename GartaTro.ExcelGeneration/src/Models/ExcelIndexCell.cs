/*
 * Index sheet entry holding the displayed sheet name and its quoted A1 link target.
 */
namespace GartaTro.ExcelGeneration.Models
{
    public class ExcelIndexCell
    {
        public string Value { get; set; }
        public string SheetReference { get; set; }
    }
}
