using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;

namespace GartaTro.ExcelGeneration.Extensions
{
    public static class OpenXmlWriterExtensions
    {
        /// <summary>
        /// Writes empty rows to a stream
        /// </summary>
        /// <param name="writer">Represents a writer object used for writing data into an OpenXmlPart</param>
        /// <param name="rowsNumber">The number of empty rows to be written</param>
        /// <param name="columnsNumber">The number of empty cells in each row</param>
        public static void WriteEmptyRows(this OpenXmlWriter writer, uint rowsNumber, uint columnsNumber)
        {
            // If rowsNumber is zero, nothing is written. If columnsNumber is zero, each row is
            // still written, with no cells.
            for (uint i = 0; i < rowsNumber; i++)
            {
                // Write the row start element (each row is opened even if it stays empty)
                writer.WriteStartElement(new Row());

                // Write the empty cells
                for (int j = 0; j < columnsNumber; j++)
                {
                    // Cells are written without a reference or value. Readers place them by their
                    // order within the row, so this must run in sequence with the surrounding
                    // rows.
                    writer.WriteElement(new Cell());
                }

                // Write the row end element
                writer.WriteEndElement();
            }
        }
    }
}
