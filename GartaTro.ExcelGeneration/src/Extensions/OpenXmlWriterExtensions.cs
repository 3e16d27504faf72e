/*
 * Writes placeholder rows of blank cells to an OpenXmlWriter while a SheetData element is open.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace GartaTro.ExcelGeneration.Extensions
{
    public static class OpenXmlWriterExtensions
    {
        public static void WriteEmptyRows(this OpenXmlWriter writer, uint rowsNumber, uint columnsNumber)
        {
            // For 2 rows and 3 columns this writes two rows of three empty cells; zero rows writes
            // nothing, and zero columns writes empty rows.
            for (uint rowIndex = 0; rowIndex < rowsNumber;  rowIndex++)
            {
                writer.WriteStartElement(new Row());
                for (int columnIndex = 0; columnIndex < columnsNumber;  columnIndex++)
                {
                    writer.WriteElement(new Cell());
                }
                writer.WriteEndElement();
            }
        }
    }
}
