/*
 * Names the built-in cell formats that a column can pick through ColumnAttribute.
 */
namespace GartaTro.ExcelGeneration.Generators
{
    /// <summary>
    /// Members have no explicit values, so each name's position is the style index ColumnAttribute
    /// casts it to: DefaultCellFormat is 0 and DateOnlyLeftAlignedCellFormat is 6. Reordering or
    /// inserting members shifts every later index.
    /// </summary>
    public enum DefaultStyleIndex
    {
        DefaultCellFormat,
        DefaultHeaderCellFormat,
        WrappedTextLeftAlignedCellFormat,
        WrappedTextRightAlignedCellFormat,
        DateAndTimeLeftAlignedCellFormat,
        DateAndTimeRightAlignedCellFormat,
        DateOnlyLeftAlignedCellFormat,
        DateOnlyRightAlignedCellFormat,
        DecimalLeftAlignedCellFormat,
        DecimalRightAlignedCellFormat,
        DecimalWithCommaSeparatorRightAlignedCellFormat,
        PercentageLeftAlignedCellFormat,
        PercentageRightAlignedCellFormat,
        IntegerLeftAlignedCellFormat,
        IntegerRightAlignedCellFormat,
        IntegerWithCommaSeparatorLeftAlignedCellFormat,
        IntegerWithCommaSeparatorRightAlignedCellFormat,
        BoldTextLeftAlignedCellFormat,
        BoldTextRightAlignedCellFormat,
        HyperLinkCellFormat,
        IndentedCellFormat
    }
}
