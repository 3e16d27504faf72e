/*
 * Column header text and width, with a header style index that defaults to 1.
 */
namespace GartaTro.ExcelGeneration.Models
{
    public class ExcelTableColumn
    {
        public string Text { get; set; }
        public double Width { get; set; }
        public uint HeaderStyleIndex { get; set; } = 1;
    }
}
