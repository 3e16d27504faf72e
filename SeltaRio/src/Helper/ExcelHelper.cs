/*
 * Builds SpreadsheetML workbook content with the Open XML SDK from lists of attributed records. A
 * caller first sets up the workbook root with GenerateWorkbookPart and then calls InsertWorksheet
 * once per list. Each call adds a worksheet part and a sheet entry, then fills it either as a
 * two-column details layout for ProjectDetails lists or as a styled table whose columns come from
 * ExcelCategory-marked properties. Header texts are collected into a caller-owned string-to-index
 * dictionary shared across sheets, so GenerateSharedStrings must run after the last
 * InsertWorksheet to write the strings those header cells point to. Column widths are estimated
 * with System.Drawing measurement helpers, and column letters are stepped by GetNextColumn.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using SeltaRio.Utility.Inventory.Tabs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SeltaRio.Helper
{
    public static class ExcelHelper
    {

        /// <summary>
        /// Creates the empty Workbook root and assigns it to the part; InsertWorksheet reads
        /// part.Workbook, so this must run first. Each prefix listed in Ignorable is bound to a
        /// namespace below, as markup compatibility requires for ignorable prefixes.
        /// </summary>
        public static void GenerateWorkbookPart(WorkbookPart part)
        {
            Workbook workbook = new Workbook { MCAttributes = new MarkupCompatibilityAttributes { Ignorable = "x15 xr xr6 xr10 xr2" } };
            workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            workbook.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            workbook.AddNamespaceDeclaration("x15", "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
            workbook.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
            workbook.AddNamespaceDeclaration("xr6", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision6");
            workbook.AddNamespaceDeclaration("xr10", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision10");
            workbook.AddNamespaceDeclaration("xr2", "http://schemas.microsoft.com/office/spreadsheetml/2015/revision2");
            part.Workbook = workbook;
        }

        /// <summary>
        /// Returns null for a null or empty list without touching the workbook. Otherwise it adds
        /// one worksheet part. The sheet entry and content are written only when the runtime type
        /// of the first record carries an ExcelTab attribute, whose Tab value becomes the sheet
        /// name. The returned Task is already completed, as no step awaits real work.
        /// </summary>
        public static async Task<WorksheetPart> InsertWorksheet<TData>(WorkbookPart workbookPart, List<TData> data, Dictionary<string, int> sharedStringDictionary, bool includeHeaders = true)
        {
            if (data == null || data.Count == 0) { return null; }

            // The relationship id comes from the count of worksheet parts before this one is
            // added, so the first sheet gets "rId0", the second "rId1", and so on. The same id
            // links the Sheet entry below to this part.
            string newWorksheetId = $"rId{workbookPart.WorksheetParts.Count()}";
            WorksheetPart part = workbookPart.AddNewPart<WorksheetPart>(newWorksheetId);

            var firstRecord = data.FirstOrDefault();
            if (firstRecord != null)
            {
                ExcelTab excelTab = (ExcelTab)firstRecord.GetType().GetCustomAttributes(typeof(ExcelTab), false).FirstOrDefault();
                if (excelTab != null)
                {
                    string worksheetName = excelTab.Tab;

                    Sheets sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
                    // The Sheets collection is created on the first inserted sheet and reused by
                    // later calls.
                    if (sheets == null)
                    {
                        sheets = new Sheets();
                        workbookPart.Workbook.Append(sheets);
                    }

                    // Sheet ids are 1-based and follow the current entry count; with two sheets
                    // already listed, the new one gets 3. The same number later becomes the id of
                    // this sheet's table.
                    uint sheetId = Convert.ToUInt32(sheets.Count() + 1);

                    Sheet sheet = new Sheet() { Name = worksheetName, SheetId = sheetId, Id = newWorksheetId };
                    sheets.Append(sheet);

                    // Compares exact runtime list types, so only a List<ProjectDetails> takes the
                    // details layout; every other list goes through the table layout.
                    if (data.GetType() == typeof(List<ProjectDetails>))
                    {
                        AddDetailsTabData<TData>(data, part);
                    }
                    else
                    {
                        AddData<TData>(data, part, sheetId, sharedStringDictionary, includeHeaders);
                    }
                }
            }
            return await Task.FromResult(part);
        }

        /// <summary>
        /// Writes a fixed two-column layout with inline strings, so it adds nothing to the shared
        /// string dictionary. Row 1 holds the first record's Name as a large title and row 2 the
        /// second record's Name as a subtitle. From row 3 on, column A gets Name and column B gets
        /// Detail; in the first two rows cell B stays empty.
        /// </summary>
        private static void AddDetailsTabData<TData>(IList<TData> data, WorksheetPart worksheetPart)
        {
            DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet = GetWorksheet();

            SheetData sheetData = new SheetData();
            // The cast succeeds because InsertWorksheet calls this method only when the list is
            // exactly a List<ProjectDetails>.
            List<ProjectDetails> spreadTable = (List<ProjectDetails>)(object)data;

            DocumentFormat.OpenXml.Spreadsheet.Columns columns = new DocumentFormat.OpenXml.Spreadsheet.Columns();
            DocumentFormat.OpenXml.Spreadsheet.Column c1 = new DocumentFormat.OpenXml.Spreadsheet.Column
            {
                Min = 1,
                Max = 1,
                Width = 33,
                CustomWidth = true
            };

            DocumentFormat.OpenXml.Spreadsheet.Column c2 = new DocumentFormat.OpenXml.Spreadsheet.Column
            {
                Min = 2,
                Max = 2,
                Width = 25,
                CustomWidth = true
            };

            columns.Append(c1);
            columns.Append(c2);

            // Columns is appended before SheetData because the worksheet schema fixes that element
            // order.
            worksheet.Append(columns);

            for (int i = 0; i < spreadTable.Count; i++)
            {
                // Cell references are 1-based, so record i lands in row i + 1 (record 0 in A1 and
                // B1).
                Cell a = new Cell() { CellReference = "A" + (i + 1).ToString(), DataType = CellValues.InlineString };
                Cell b = new Cell() { CellReference = "B" + (i + 1).ToString(), DataType = CellValues.InlineString };

                Run r = new Run();
                r.Append(new Text(spreadTable[i].Name));

                if (i == 0)
                {
                    // The font settings sit on the run inside the inline string, so this styling
                    // needs no stylesheet entry.
                    r.RunProperties = new RunProperties(new OpenXmlElement[]
                    {
                        new DocumentFormat.OpenXml.Spreadsheet.Color{ Rgb = "157DBA" }, //blue
                        new FontSize{ Val = 36 }
                    });
                }
                else if (i == 1)
                {
                    r.RunProperties = new RunProperties(new OpenXmlElement[]
                    {
                        new DocumentFormat.OpenXml.Spreadsheet.Color{ Rgb = "4694CE" }, //blue
                        new FontSize{ Val = 18 }
                    });
                }
                else
                {
                    Run run = new Run();
                    run.Append(new Text(spreadTable[i].Detail));
                    b.Append(new InlineString(run));
                }

                InlineString inlineString = new InlineString();
                inlineString.Append(r);

                a.Append(inlineString);

                Row row = new Row();
                row.Append(a);
                row.Append(b);

                sheetData.Append(row);
            }
            worksheet.Append(sheetData);

            worksheetPart.Worksheet = worksheet;
        }

        /// <summary>
        /// Builds a header row plus one row per record from those properties of the first record's
        /// runtime type that carry ExcelCategory. It drops HideIfEmpty columns that have no text,
        /// sizes each column and wraps the range in a table part. Nothing is written when the type
        /// has no such property.
        /// </summary>
        private static void AddData<TData>(List<TData> data, WorksheetPart worksheetPart, uint id, Dictionary<string, int> sharedStringDictionary, bool includeHeaders)
        {
            var firstRecord = data.FirstOrDefault();
            if (firstRecord != null)
            {
                var allProps = firstRecord.GetType().GetProperties()
                    .Where(w => w.GetCustomAttributes(typeof(ExcelCategory), false)
                    .FirstOrDefault() != null);
                
                // Maps each selected property to its attribute; the attribute then serves as the
                // key that groups that column's cells and widths.
                Dictionary<PropertyInfo, ExcelCategory> propDictionary = new Dictionary<PropertyInfo, ExcelCategory>();
                foreach (PropertyInfo p in allProps)
                {
                    ExcelCategory excelCategory = (ExcelCategory)p.GetCustomAttributes(typeof(ExcelCategory), false).FirstOrDefault();
                    propDictionary.Add(p, excelCategory);
                }

                if (propDictionary.Count() > 0)
                {
                    DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet = GetWorksheet();

                    DocumentFormat.OpenXml.Spreadsheet.SheetViews sheetViews = new DocumentFormat.OpenXml.Spreadsheet.SheetViews();
                    DocumentFormat.OpenXml.Spreadsheet.SheetView sheetView = new DocumentFormat.OpenXml.Spreadsheet.SheetView() { TabSelected = true, WorkbookViewId = 0 };
                    // Every table sheet opens with its tab marked selected and a fixed selection
                    // at M16, whatever the number of columns.
                    sheetView.Append(new Selection { ActiveCell = "M16", SequenceOfReferences = new ListValue<StringValue> { InnerText = "L16:M16" } });
                    sheetViews.Append(sheetView);
                    worksheet.Append(sheetViews);

                    SheetFormatProperties sheetFormatProperties = new SheetFormatProperties { DefaultRowHeight = 15, DyDescent = 0.25 };
                    worksheet.Append(sheetFormatProperties);

                    Dictionary<ExcelCategory, double> widthList = new Dictionary<ExcelCategory, double>();
                    Dictionary<ExcelCategory, List<Cell>> columns = new Dictionary<ExcelCategory, List<Cell>>();

                    // One empty cell list per column is created up front, so each record adds
                    // exactly one cell to every list and index i in any list refers to record i.
                    for (int i = 0; i < propDictionary.Count(); i++)
                    {
                        ExcelCategory excelCategory = propDictionary.ElementAt(i).Value;
                        columns.Add(excelCategory, new List<Cell>());
                    }

                    foreach (TData record in data)
                    {
                        foreach (PropertyInfo prop in allProps)
                        {
                            // The value is read by property name from each record's own runtime
                            // type. Null becomes an empty string, so every cell gets text and the
                            // emptiness test below works. Cells get no reference yet, because the
                            // visible column letters are only known after filtering.
                            object text = record.GetType().GetProperty(prop.Name).GetValue(record);
                            if (text == null) { text = string.Empty; }

                            ExcelCategory excelCategory = propDictionary[prop];
                            Cell cell = new Cell { DataType = excelCategory.Datatype };
                            cell.CellValue = new CellValue(text.ToString());
                            columns[excelCategory].Add(cell);
                        }
                    }

                    // A HideIfEmpty column is kept only if at least one of its cells has non-empty
                    // text; columns without that flag are always kept.
                    var columnsV2 = columns.Where(w => !w.Key.HideIfEmpty || (w.Key.HideIfEmpty && w.Value.Where(wv => wv.CellValue.Text != string.Empty).Count() > 0)).ToDictionary(k => k.Key, v => v.Value);

                    // constructing header
                    SheetData sheetData = new SheetData();

                    string currCol = "A";
                    // The header row is written even when includeHeaders is false and is only
                    // hidden then, because the table defined below still spans row 1 as its header
                    // row.
                    Row titleRow = new Row { RowIndex = 1, Spans = new ListValue<StringValue> { InnerText = "1:2" }, DyDescent = 0.25, Hidden = !includeHeaders };

                    for (int i = 0; i < columnsV2.Count(); i++)
                    {
                        int headerIndex = 0;
                        ExcelCategory excelCategory = columnsV2.ElementAt(i).Key;

                        // Header texts are stored as shared strings. A text already in the
                        // dictionary, possibly from an earlier sheet, reuses its index, while a
                        // new one gets the next index; with {"Name":0, "Qty":1}, a "Price" header
                        // gets 2.
                        if (!sharedStringDictionary.TryGetValue(excelCategory.Column, out headerIndex))
                        {
                            headerIndex = sharedStringDictionary.Count();
                            sharedStringDictionary.Add(excelCategory.Column, headerIndex);
                        }

                        Cell cell = new Cell { CellReference = $"{ currCol }1", DataType = CellValues.SharedString };
                        cell.Append(new CellValue { Text = headerIndex.ToString() });
                        titleRow.Append(cell);

                        // The letter advances only while more columns follow, so after the loop
                        // currCol names the last header column, e.g. "C" for three columns, which
                        // the table range needs.
                        if (i + 1 < columnsV2.Count()) { currCol = GetNextColumn(currCol, true); }

                        // The header width seeds the width entry. Entries are added in column
                        // order, so entry i later sizes column i + 1.
                        double width = GetWidth("Calibri", 11, excelCategory.Column);
                        widthList.Add(excelCategory, width);
                    }

                    sheetData.Append(titleRow);

                    // constructing columns
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Data starts at row 2 because row 1 holds the header.
                        int curRow = i + 2;
                        Row row = new Row { RowIndex = Convert.ToUInt32(curRow), Spans = new ListValue<StringValue> { InnerText = "1:2" }, DyDescent = 0.25 };

                        string curCol2 = "A";
                        foreach (KeyValuePair<ExcelCategory, List<Cell>> keyValue in columnsV2)
                        {
                            // Reuses the cell built for record i in this column and only now
                            // assigns its reference.
                            Cell cell = keyValue.Value[i];
                            cell.CellReference = $"{curCol2}{curRow}";
                            row.Append(cell);

                            curCol2 = GetNextColumn(curCol2, true);

                            double width = GetWidth("Calibri", 11, cell.CellValue.Text);
                            double savedWidth = 0;
                            // Keeps the larger of the stored width and this cell's width, so each
                            // column ends up sized to its longest text, header included.
                            if (widthList.TryGetValue(keyValue.Key, out savedWidth))
                            {
                                if (width > savedWidth) { widthList[keyValue.Key] = width; }
                            }
                        }

                        sheetData.Append(row);
                    }

                    //column width
                    Columns cols = new Columns();
                    // Each Column element covers a single column, with Min equal to Max.
                    for (int i = 0; i < widthList.Count(); i++)
                    {
                        uint min = Convert.ToUInt32(i + 1);
                        DocumentFormat.OpenXml.Spreadsheet.Column cl = new DocumentFormat.OpenXml.Spreadsheet.Column
                        {
                            Min = min,
                            Max = min,
                            Width = widthList.ElementAt(i).Value,
                            CustomWidth = true
                        };

                        cols.Append(cl);
                    }

                    PageMargins pageMargin = new PageMargins { Left = 0.7, Right = 0.7, Top = 0.75D, Bottom = 0.75D, Header = 0.3, Footer = 0.3 };

                    TableParts tableParts1 = new TableParts { Count = (UInt32Value)1U };
                    // "rId1" must equal the relationship id used when the table part is added
                    // below. Relationship ids are scoped to this worksheet part, so every sheet
                    // can reuse it.
                    TablePart tablePart1 = new TablePart { Id = "rId1" };
                    tableParts1.Append(tablePart1);

                    // Elements go in the order the worksheet schema requires: views, format
                    // properties, columns, data, margins, table parts.
                    worksheet.Append(cols);
                    worksheet.Append(sheetData);
                    worksheet.Append(pageMargin);
                    worksheet.Append(tableParts1);

                    worksheetPart.Worksheet = worksheet;

                    // The table range runs from A1 to the last header column on the last data row;
                    // three columns and 10 records give "A1:C11". The header names passed in match
                    // the header cell texts.
                    GenerateTable(worksheetPart.AddNewPart<TableDefinitionPart>("rId1"), columnsV2.Select(p => p.Key.Column).ToList(), $"A1:{currCol}{data.Count + 1}", id);
                }
            }
        }

        private static DocumentFormat.OpenXml.Spreadsheet.Worksheet GetWorksheet()
        {
            DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
            worksheet.MCAttributes = new MarkupCompatibilityAttributes { Ignorable = "x14ac xr xr2 xr3" };
            worksheet.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            worksheet.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            worksheet.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");
            worksheet.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
            worksheet.AddNamespaceDeclaration("xr2", "http://schemas.microsoft.com/office/spreadsheetml/2015/revision2");
            worksheet.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");
            return worksheet;
        }

        /// <summary>
        /// Creates the font only to pass it on and disposes it afterwards; the returned value comes
        /// from the single-argument overload.
        /// </summary>
        private static double GetWidth(string font, int fontSize, string text)
        {
            using (System.Drawing.Font stringFont = new System.Drawing.Font(font, fontSize))
            {
                return GetWidth(stringFont, text);
            }
        }

        private static double GetWidth(System.Drawing.Font stringFont, string text)
        {
            System.Windows.Forms.TextRenderer.MeasureText(text, stringFont);
            return GetWidth(text);
        }

        /// <summary>
        /// Estimates an Excel column width in character units from the text length alone. It finds
        /// the widest digit glyph of Calibri 11 in pixels and computes Truncate((length *
        /// digitWidth + 95) / digitWidth * 256) / 256, which is length plus 95 / digitWidth, cut to
        /// a multiple of 1/256. With a widest digit of 8 pixels, a 4-character text gives (32 + 95)
        /// / 8 = 15.875.
        /// </summary>
        private static double GetWidth(string text)
        {
            double fixedWidth = 0;
            double width = 0;
            double Truncate = 0;

            // A 1x1 bitmap is enough to obtain a Graphics object for measuring; the font, bitmap
            // and graphics are all disposed after the block.
            using (var fontSize = new System.Drawing.Font("Calibri", 11))
            using (var image = new System.Drawing.Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(image))
            {
                fixedWidth = graphics.MeasureString("0", fontSize).Width;
                var textWidth = graphics.MeasureString(text, fontSize).Width;
                var Total = textWidth / fixedWidth;

                for (int i = 0; i < 10; i++)
                {
                    width = graphics.MeasureString(i.ToString(), fontSize).Width;

                    if (width > Truncate)
                    {
                        Truncate = width;
                    }
                }

            }
            return Math.Truncate(((text.ToCharArray().Count()) * Truncate + 95) / Truncate * 256) / 256;
        }

        /// <summary>
        /// Returns 0 for an empty string. Otherwise it measures the whole character range inside a
        /// 1000 by 1000 layout box, counting trailing spaces, and returns the right edge of its
        /// bounds truncated to an int.
        /// </summary>
        private static int MeasureDisplayStringWidth(Graphics graphics, string text, System.Drawing.Font font)
        {
            if (text == "") { return 0; }

            System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault);
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);
            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };
            Region[] regions = new Region[1];

            format.SetMeasurableCharacterRanges(ranges);
            format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

            rect = graphics.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(graphics);

            return (int)rect.Right;
        }

        /// <summary>
        /// Returns the column letter after the given one: "A" becomes "B", "AZ" becomes "BA" and
        /// "ZZ" becomes "AAA". Null or empty input comes back unchanged. Callers pass firstLayer as
        /// true, while recursive calls leave it false.
        /// </summary>
        private static string GetNextColumn(string column, bool firstLayer = false)
        {
            if (string.IsNullOrEmpty(column)) { return column; }

            bool isFull = false;
            if (firstLayer) { isFull = column.Where(z => z == 'Z').Count() == column.Length; }

            string nextColumn = "";
            // A trailing 'Z' wraps to 'A' and carries into the prefix through recursion. For "Z"
            // the prefix is empty, which yields "A"; the top-level call then adds one more "A"
            // because every letter was 'Z', giving "AA".
            if (column[column.Length - 1] == 'Z')
            {
                nextColumn = GetNextColumn(column.Substring(0, column.Length - 1));
                nextColumn += "A";

                if (firstLayer & isFull)
                {
                    nextColumn += "A";
                }
            }
            else
            {
                // Otherwise only the last letter is incremented by its character code, e.g. "AB"
                // becomes "AC".
                nextColumn = $"{ column.Substring(0, column.Length - 1) }{ ((char)(column[column.Length - 1] + 1)) }";
            }

            return nextColumn;
        }

        /// <summary>
        /// Writes the table definition for one sheet. The id and both names are derived from the
        /// sheet id, which keeps them distinct between sheets, and the autofilter covers the same
        /// range as the table. Column ids are 1-based and follow header order.
        /// </summary>
        private static void GenerateTable(TableDefinitionPart tableDefinitionPart, List<string> headers, string excelRange, uint id)
        {
            DocumentFormat.OpenXml.Spreadsheet.Table table = new DocumentFormat.OpenXml.Spreadsheet.Table()
            {
                Id = id,
                Name = $"Table_{id}",
                DisplayName = $"Table1_{id}",
                Reference = excelRange,
                TotalsRowShown = false
            };
            table.MCAttributes = new MarkupCompatibilityAttributes { Ignorable = "xr xr3" };
            table.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            table.AddNamespaceDeclaration("xr", "http://schemas.microsoft.com/office/spreadsheetml/2014/revision");
            table.AddNamespaceDeclaration("xr3", "http://schemas.microsoft.com/office/spreadsheetml/2016/revision3");

            AutoFilter autoFilter = new AutoFilter() { Reference = excelRange };
            TableColumns tableColumns = new TableColumns() { Count = Convert.ToUInt32(headers.Count) };

            for (int i = 0; i < headers.Count; i++)
            {
                TableColumn seq1 = new TableColumn() { Id = Convert.ToUInt32(i + 1), Name = headers[i] };
                tableColumns.Append(seq1);
            }

            TableStyleInfo tableStyleInfo = new TableStyleInfo()
            {
                Name = "TableStyleMedium2",
                ShowFirstColumn = false,
                ShowLastColumn = false,
                ShowRowStripes = true,
                ShowColumnStripes = false
            };

            table.Append(autoFilter);
            table.Append(tableColumns);
            table.Append(tableStyleInfo);

            tableDefinitionPart.Table = table;
        }

        /// <summary>
        /// Writes each dictionary key as a shared string item in enumeration order. Item positions
        /// must match the indices stored in header cells, which holds while the dictionary
        /// enumerates in insertion order with no removals. Call this after all sheets are inserted
        /// so headers from every sheet are included. Count and UniqueCount both equal the number of
        /// keys.
        /// </summary>
        public static void GenerateSharedStrings(SharedStringTablePart sharedStringTablePart1, Dictionary<string, int> sharedStringDictionary)
        {
            SharedStringTable sharedStringTable = new SharedStringTable { Count = Convert.ToUInt32(sharedStringDictionary.Count()), UniqueCount = Convert.ToUInt32(sharedStringDictionary.Count()) };
            sharedStringTable.AddNamespaceDeclaration("x", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");

            foreach (var headerName in sharedStringDictionary)
            {
                SharedStringItem item = new SharedStringItem();
                Text text = new Text { Text = headerName.Key };
                item.Append(text);
                sharedStringTable.Append(item);
            }

            sharedStringTablePart1.SharedStringTable = sharedStringTable;
        }
    }
}
