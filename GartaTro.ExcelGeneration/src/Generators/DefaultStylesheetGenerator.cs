/*
 * Builds one fixed SpreadsheetML stylesheet for a workbook's styles part, made of four fonts, one
 * fill, one border, seven custom number formats and twenty cell formats. Generate calls a separate
 * factory for each collection, attaches the results to a new Stylesheet and only then assigns it
 * to the part. Cell formats point at fonts by their position in the font list and at number
 * formats by their numeric ID. The order in which fonts are appended and the IDs declared must
 * therefore stay in step with the FontId and NumberFormatId values in the cell format factories.
 * Each cell format's position in its list is the style index that cells use to select it.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;

namespace GartaTro.ExcelGeneration.Generators
{
    public class DefaultStylesheetGenerator : IExcelStylesheetGenerator
    {
        public void Generate(WorkbookStylesPart styleSheetPart)
        {
            // The part goes through the null check before any style objects are built, so nothing
            // is created for a missing part.
            ValidationHelper.ValidateNullObject(styleSheetPart, nameof(styleSheetPart));

            // Each collection is built on its own, and none of the factories reads another's
            // output. Only the hard-coded indices inside the cell formats tie them together.
            var stylesheet = new Stylesheet();
            var fonts = CreateFonts();
            var fills = CreateFills();
            var borders = CreateBorders();
            var numberingFormats = CreateNumberingFormats();
            var cellFormats = CreateCellFormats();
            
            stylesheet.Append(fonts);
            stylesheet.Append(fills);
            stylesheet.Append(borders);
            // Number formats are set through the typed property, while the other collections are
            // appended as child elements.
            stylesheet.NumberingFormats = numberingFormats;
            stylesheet.Append(cellFormats);
            // The part only receives the stylesheet after every collection has been attached.
            styleSheetPart.Stylesheet = stylesheet;
        }

        /// <summary>
        /// Creates a Fonts collection containing fonts for the following categories:
        ///   Regular, Bold, HyperLink, Header
        /// </summary>
        private static Fonts CreateFonts()
        {
            var font1 = new Font();    // Default font size -> Index 0;
            var font2 = new Font { Bold = new Bold() };  // Bold Font -> FontIndex 1;            
            var font3 = CreateHyperLinkFont(); // hyper link font -> FontIndex 2;
            var font4 = new Font { Bold = new Bold(), FontSize = new FontSize { Val = 12 } }; // Table Header Font -> FontIndex = 3;           

            // Append order sets each font's FontId. Moving a font would silently change the look
            // of the header, bold and hyperlink cell formats, which use FontId 3, 1 and 2.
            var fonts = new Fonts();
            fonts.Append(font1);
            fonts.Append(font2);
            fonts.Append(font3);
            fonts.Append(font4);
            return fonts;
        }

        /// <summary>
        /// Creates a Fills Collection containing an empty Fill.
        /// </summary>
        private static Fills CreateFills()
        {
            // The single fill sits at index 0, and no cell format here names a FillId.
            var fill1 = new Fill();

            var fills = new Fills();
            fills.Append(fill1);
            return fills;
        }

        /// <summary>
        /// Creats a Borders Collection containing an empty Border
        /// </summary>
        private static Borders CreateBorders()
        {
            // The single border sits at index 0, and no cell format here names a BorderId.
            var border1 = new Border();

            var borders = new Borders();
            borders.Append(border1);
            return borders;
        }

        /// <summary>
        /// creates the NumberingFormats Collection, containing the formats for Date and time (with and without time), decimal, and percent
        /// </summary>
        private static NumberingFormats CreateNumberingFormats()
        {
            // Custom IDs start at 164 because SpreadsheetML reserves the lower IDs for built-in
            // formats. This ID is shared by both date-and-time cell formats, so changing it means
            // changing them too.
            var nf1 = new NumberingFormat { NumberFormatId = 164, FormatCode = "mm/dd/yyyy\\ hh:mm:ss;@" }; //mm[pad1 month here M[pad 1 month here unless the use puts an extra M... does not pad with zeros]]/rest not in Brackets
            var nf2 = new NumberingFormat { NumberFormatId = 165, FormatCode = "mm/dd/yyyy" };
            // Two fixed decimals with no grouping, so 1234.5 displays as 1234.50.
            var nf3 = new NumberingFormat { NumberFormatId = 166, FormatCode = "0.00" };
            // Groups thousands and keeps two decimals, so 1234.5 displays as 1,234.50.
            var nf4 = new NumberingFormat { NumberFormatId = 167, FormatCode = "#,##0.00" };
            // No decimal places are shown, so 3.7 displays as 4, since the value is rounded for
            // display only.
            var nf5 = new NumberingFormat { NumberFormatId = 168, FormatCode = "#0" };
            // Groups thousands with no decimals, so 1234567 displays as 1,234,567.
            var nf6 = new NumberingFormat { NumberFormatId = 169, FormatCode = "#,##0" };
            // The percent sign scales the value by 100 for display, so a stored 0.125 shows as
            // 12.50%.
            var nf7 = new NumberingFormat { NumberFormatId = 170, FormatCode = "0.00%" };

            var numberingFormats = new NumberingFormats();
            numberingFormats.Append(nf1);
            numberingFormats.Append(nf2);
            numberingFormats.Append(nf3);
            numberingFormats.Append(nf4);
            numberingFormats.Append(nf5);
            numberingFormats.Append(nf6);
            numberingFormats.Append(nf7);

            return numberingFormats;
        }

        /// <summary>
        /// List position becomes the style index: 0 default, 1 header, 2–3 text, 4–5 date-time, 6–7
        /// date, 8–10 decimal, 11–12 percent, 13–14 integer, 15–16 grouped integer, 17–18 bold, 19
        /// hyperlink. Inserting or reordering entries shifts every later index.
        /// </summary>
        private CellFormats CreateCellFormats()
        {
            var cellFormats = new CellFormats();
            cellFormats.Append(CreateDefaultCellFormat());
            cellFormats.Append(CreateTableHeaderCellFormat());
            cellFormats.Append(CreateTextLeftAlignedCellFormat());            
            cellFormats.Append(CreateTextRightAlignedCellFormat());            
            cellFormats.Append(CreateDateAndTimeLeftAlignedCellFormat());
            cellFormats.Append(CreateDateAndTimeRightAlignedCellFormat());
            cellFormats.Append(CreateDateOnlyLeftAlignedCellFormat());
            cellFormats.Append(CreateDateOnlyRightAlignedCellFormat());
            cellFormats.Append(CreateDecimalLeftAlignedCellFormat());
            cellFormats.Append(CreateDecimalRightAlignedCellFormat());
            cellFormats.Append(CreateDecimalWithCommaSeparatorRightAlignedCellFormat());
            cellFormats.Append(CreatePercentageLeftAlignedCellFormat());
            cellFormats.Append(CreatePercentageRightAlignedCellFormat());
            cellFormats.Append(CreateIntegerLeftAlignedCellFormat());
            cellFormats.Append(CreateIntegerRightAlignedCellFormat());
            cellFormats.Append(CreateIntegerWithCommaSeparatorLeftAlignedCellFormat());
            cellFormats.Append(CreateIntegerWithCommaSeparatorRightAlignedCellFormat());
            cellFormats.Append(CreateBoldTextLeftAlignedCellFormat());
            cellFormats.Append(CreateBoldTextRightAlignedCellFormat());
            cellFormats.Append(CreateHyperLinkCellFormat());

            return cellFormats;
        }

        /// <summary>
        /// Builds the font at FontId 2: underlined, size 11, with a theme color reference instead
        /// of an explicit RGB value.
        /// </summary>
        private static Font CreateHyperLinkFont()
        {
            var font = new Font();
            var underline = new Underline();
            var fontSize = new FontSize { Val = 11 };
            var fontColor = new Color { Theme = 10U };
            font.Append(underline);
            font.Append(fontSize);
            font.Append(fontColor);
            return font;
        }

        /// <summary>
        /// Index 0 leaves every attribute unset, so cells with no style index fall back to the
        /// stylesheet's first font, fill and border.
        /// </summary>
        private static CellFormat CreateDefaultCellFormat() => new CellFormat();

        /// <summary>
        /// FontId 3 selects the bold size-12 font from CreateFonts. No number format is set, so
        /// values keep the general display.
        /// </summary>
        private static CellFormat CreateTableHeaderCellFormat()
        {
            return new CellFormat
            {
                FontId = 3,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        /// <summary>
        /// WrapText breaks long text onto extra lines inside the cell instead of letting it spill
        /// into the next columns.
        /// </summary>
        private static CellFormat CreateTextLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                Alignment = new Alignment { WrapText = true, Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        /// <summary>
        /// Same as the left-aligned text format at index 2, but right-aligned, at index 3.
        /// </summary>
        private static CellFormat CreateTextRightAlignedCellFormat()
        {
            return new CellFormat
            {
                Alignment = new Alignment { WrapText = true, Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// ApplyNumberFormat tells the reader to use NumberFormatId 164, the date-and-time pattern
        /// declared in CreateNumberingFormats.
        /// </summary>
        private static CellFormat CreateDateAndTimeLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 164,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateDateAndTimeRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 164,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// NumberFormatId 165 shows only the date part, so a stored date-time value displays
        /// without its time.
        /// </summary>
        private static CellFormat CreateDateOnlyLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 165,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateDateOnlyRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 165,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// NumberFormatId 166 fixes two decimal places with no thousands separator.
        /// </summary>
        private static CellFormat CreateDecimalLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 166,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateDecimalRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 166,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }
        /// <summary>
        /// Only a right-aligned variant of the grouped decimal format (ID 167) exists, at index 10.
        /// This is why the decimal block spans three indices while the others span two.
        /// </summary>
        private static CellFormat CreateDecimalWithCommaSeparatorRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 167,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// NumberFormatId 170 displays the stored fraction times 100 with two decimals.
        /// </summary>
        private static CellFormat CreatePercentageLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 170,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreatePercentageRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 170,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// NumberFormatId 168 rounds for display only, and the cell keeps its full stored value.
        /// </summary>
        private static CellFormat CreateIntegerLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 168,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateIntegerRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 168,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// NumberFormatId 169 adds thousands separators with no decimals.
        /// </summary>
        private static CellFormat CreateIntegerWithCommaSeparatorLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 169,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateIntegerWithCommaSeparatorRightAlignedCellFormat()
        {
            return new CellFormat
            {
                NumberFormatId = 169,
                ApplyNumberFormat = true,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// FontId 1 selects the bold font. Unlike the plain text formats at indices 2 and 3, this
        /// one does not set WrapText.
        /// </summary>
        private static CellFormat CreateBoldTextLeftAlignedCellFormat()
        {
            return new CellFormat
            {
                FontId = 1,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left }
            };
        }

        private static CellFormat CreateBoldTextRightAlignedCellFormat()
        {
            return new CellFormat
            {
                FontId = 1,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };
        }

        /// <summary>
        /// The hyperlink format only swaps in FontId 2 and sets no alignment or number format. As
        /// the last entry it sits at index 19.
        /// </summary>
        private static CellFormat CreateHyperLinkCellFormat()
        {
            return new CellFormat { FontId = 2 };
        }
    }
}
