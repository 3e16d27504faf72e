namespace GartaTro.ExcelGeneration.Models
{
    /// <summary>
    /// Values are cast straight to the Open XML CellValues enum, so each number must keep matching
    /// its member there.
    /// </summary>
    public enum DataType
    {
        Boolean,
        Number,
        //Text is used instead of String.
        Text = 4,
        Date = 6
    }
}
