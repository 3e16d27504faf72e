namespace GartaTro.ExcelGeneration.Generators
{
    /// <summary>
    /// Values are stored in a cell's StyleIndex, so each number must match the position of its
    /// format in the stylesheet; reordering changes how existing columns render.
    /// </summary>
    public enum DefaultStyleIndex : int
    {
        /// <summary>
        /// Zero is the default; GenericDataSource skips serial date conversion for columns left at
        /// this value.
        /// </summary>
        DefaultCellFormat = 0,
        DefaultHeaderCellFormat = 1,
        WrappedTextLeftAlignedCellFormat = 2,
        WrappedTextRightAlignedCellFormat = 3,
        DateAndTimeLeftAlignedCellFormat = 4,
        DateAndTimeRightAlignedCellFormat = 5,
        DateOnlyLeftAlignedCellFormat = 6,
        DateOnlyRightAlignedCellFormat = 7,
        DecimalLeftAlignedCellFormat = 8,
        DecimalRightAlignedCellFormat = 9,
        DecimalWithCommaSeparatorRightAlignedCellFormat = 10,
        PercentageLeftAlignedCellFormat = 11,
        PercentageRightAlignedCellFormat = 12,
        IntegerLeftAlignedCellFormat = 13,
        IntegerRightAlignedCellFormat = 14,
        IntegerWithCommaSeparatorLeftAlignedCellFormat = 15,
        IntegerWithCommaSeparatorRightAlignedCellFormat = 16,
        BoldTextLeftAlignedCellFormat = 17,
        BoldTextRightAlignedCellFormat = 18,
        HyperLinkCellFormat = 19,

        // Further names callers use, each pointing at the nearest format above.
        Default = DefaultCellFormat,
        General = DefaultCellFormat,
        Body = DefaultCellFormat,
        ValueNumberGeneral = DefaultCellFormat,
        Integer = IntegerRightAlignedCellFormat,
        IntegerFormat = IntegerRightAlignedCellFormat,
        Number = DecimalRightAlignedCellFormat,
        DecimalNumber = DecimalRightAlignedCellFormat,
        NumberTwoDecimals = DecimalRightAlignedCellFormat,
        TwoDecimalsFormat = DecimalRightAlignedCellFormat,
        TwoDecimal = DecimalRightAlignedCellFormat,
        TwoDecimals = DecimalRightAlignedCellFormat,
        NUMBERTWO = DecimalRightAlignedCellFormat,
        NUMBERFORMAT2 = DecimalRightAlignedCellFormat,
        nine = DecimalRightAlignedCellFormat,
        FourDecimal = DecimalRightAlignedCellFormat,
        Csv_Decimal_3DP = DecimalRightAlignedCellFormat,
        IntThousandSeparated = IntegerWithCommaSeparatorRightAlignedCellFormat,
        NumberThousandSeparatedNoDecimals = IntegerWithCommaSeparatorRightAlignedCellFormat,
        Bytes = IntegerWithCommaSeparatorRightAlignedCellFormat,
        PercentFormat = PercentageRightAlignedCellFormat
    }
}
